/*
 * Crawls a listing site for individual rent and sale posts through the Spider base class.
 * NextpageInit sets start and root URLs per SpiderType, and GetNextPageUrl follows the pager's
 * next-page link. GetInfoList reads the list table, and GetInfo fills an item from its detail page
 * through InheSpiderForBrowser.GetData. Relative day words in list timestamps are turned into
 * calendar dates before parsing.
 */
using System;
using System.Collections.Generic;
using HouseClient;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    public class InheHouseSpider : Spider
    {
         
        public InheHouseSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
        }

        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.RentSpider:
                    listpager.ListPageStartUrl = "http://esf.house.inhe.net/rent/list-r1-s1.html";
                    listpager.RootUrl = "http://esf.house.inhe.net/rent/";
                    break;
                case SpiderType.SellSpider:
                    listpager.ListPageStartUrl = "http://esf.house.inhe.net/list-r1.html";
                    listpager.RootUrl = "http://esf.house.inhe.net/";
                    break;
            }
        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            string url = string.Empty;
            HtmlElement pagerDiv = null;

            // The result is the href of the first anchor in the "pagination" div whose text
            // contains "下一页" ("next page"). It is returned unchanged, so a relative link stays
            // relative. With no such div or link the result is string.Empty.
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.IdEquals, "div", "pagination", ref pagerDiv))
            {
                foreach (HtmlElement aItem in pagerDiv.GetElementsByTagName("a"))
                {
                    if (CrawlHelper.ContainsString(aItem.Text, "下一页"))
                    {
                        url = aItem.GetAttributeString("href", "");
                        break;
                    }
                }
            }
            return url;
        }

        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {

            switch (listpager.Key.SpiderType)
            {
                case SpiderType.RentSpider:
                    return this.GetRentResults(listpager);
                case SpiderType.SellSpider:
                    return this.GetSellResults(listpager);
                default:
                    throw new Exception(string.Format("Unsupport type {0}", listpager.Key.SpiderType));
            }

        }

        /// <summary>
        /// 获取租房信息列表
        /// </summary>
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> results = new List<RemindHouseInfo>();

            // If the page has no "FyList" element, an empty list is returned. Otherwise each of
            // its rows is tried, and the first anchor in a row gives the item's link and title.
            HtmlElement tableEle = listpager.CurrPageHtmlDoc.GetElementById("FyList");

            if (tableEle != null)
            {
                foreach (HtmlElement trItem in tableEle.GetElementsByTagName("tr"))
                {
                    HtmlElement aItem = null;

                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(trItem, "a", ref aItem))
                    {
                        RemindHouseInfo house = new RemindHouseInfo(listpager.Key);
                        // Unlike the other list parsers here, the href is stored as is, without
                        // resolving it against RootUrl.
                        house.PageURL = aItem.GetAttributeString("href", "");
                        house.Title = aItem.Text;
                        string timeStr = string.Empty;
                        // Only rows with "(个人)" ("individual") before the "更新" ("update") marker
                        // yield a time string, so other posts are never collected.
                        if (CrawlHelper.TrySubString1(trItem.HTML, "(个人)", "更新", ref timeStr))
                        {
                            // Only the first relative day word found is replaced, using the local
                            // clock at crawl time. "昨天 10:30" becomes yesterday's date as
                            // yyyy-MM-dd followed by " 10:30", so TryParseTime sees an absolute
                            // date.
                            if (timeStr.Contains("今天"))
                            {
                                timeStr = timeStr.Replace("今天", DateTime.Now.ToString("yyyy-MM-dd"));
                            }
                            else if (timeStr.Contains("昨天"))
                            {
                                timeStr = timeStr.Replace("昨天", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
                            }
                            else if (timeStr.Contains("前天"))
                            {
                                timeStr = timeStr.Replace("前天", DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd"));
                            }
                            // A row is kept only when its time parses; otherwise it is dropped
                            // without error.
                            if (PerDataExtracter.TryParseTime(timeStr, ref house))
                            {
                                results.Add(house);
                            }
                        }


                    }
                }
            }
            return results;
        }



        /// <summary>
        /// 获取二手房信息列表
        /// </summary>
        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sale pages share the rent table layout; each item's type comes from listpager.Key.
            return this.GetRentResults(listpager);
        }


        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            CollectContext context = new CollectContext(info, this._encode);

            HouseData data = new HouseData();

            InheSpiderForBrowser.GetData(context, data);

            // Adapter takes info by ref, so the instance it leaves in info is the one returned.
            RemindHouseInfo.Adapter(data, ref info);

            return info;
        }




    }
}
