/*
 * Crawls a second listings site for rent and sale ads. NextpageInit picks the start URL by spider
 * type, and GetNextPageUrl follows the anchor whose text holds the next-page label. One row parser
 * serves both list types and keeps only rows that have a title link and a parseable time. GetInfo
 * fills the details through F0731fdcSpiderForBrowser.GetData and RemindHouseInfo.Adapter, using
 * the base class encoding because this constructor sets none.
 */
using System.Collections.Generic;
using HouseClient;
using System;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    public class F0731fdcSpider : Spider
    {
        public F0731fdcSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
        }
        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);

            // RootUrl is used both to make row hrefs absolute and to resolve the next-page link.
            listpager.RootUrl = "http://esf.0731fdc.com/"; 

           switch (listpager.Key.SpiderType)
            {
            case SpiderType.租房:
                listpager.ListPageStartUrl = "http://esf.0731fdc.com/rent/s/3________/o/___";
                break;
            case SpiderType.二手房:
                listpager.ListPageStartUrl = "http://esf.0731fdc.com/sale/s/3________/o/___";
                break;
            }
        }

        /// <summary>
        /// 获取分页中的下一页的地址
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        protected override string GetNextPageUrl(Listpager listpager)
        {
            // If no anchor carries the next-page label, the method returns an empty string rather
            // than null.
            string nextPageUrl = string.Empty;
            foreach (HtmlElement item in listpager.CurrPageHtmlDoc.GetElementsByTagName("a"))
            {
                // The match is a contains test on the anchor text, so an anchor with extra
                // characters around the label still counts. The first match wins and the loop
                // stops.
                if (CrawlHelper.ContainsString(item.Text, "下一页"))
                {
                    // A relative href is resolved against the RootUrl set in NextpageInit.
                    nextPageUrl = ToolSet.GetAbsoluteUrl(item.GetAttributeString("href", ""), listpager.RootUrl);
                    break;
                }
            }
            return nextPageUrl;
        }
        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.租房:
                    return GetRentResults(listpager);
                case SpiderType.二手房:
                    return GetSellResults(listpager);
                default:
                    // Only rent and sell are supported.
                    throw new ArgumentException(string.Format("Unsupport type {0}", listpager.Key.SpiderType));
            }
        }

        /// <summary>
        /// 租房列表分析
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> result = new List<RemindHouseInfo>(175);

            // The row container's class differs by list type. The sale class is tried first and
            // the rent class only if that fails, which lets one method serve both lists.
            HtmlElement RootEle=null;

            if (!OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.属性, "div", "list-cont list-sale-cont", ref RootEle))
            {
                OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.属性, "div", "list-cont list-rent-cont", ref RootEle);
            }

            // If neither container is found, the page yields an empty list rather than an error.
            if (RootEle != null)
            {
                foreach (HtmlElement item in RootEle.GetElementsByTagName("div"))
                {
                    // Only divs whose class is exactly "item" are rows, which skips the nested
                    // layout divs inside each row.
                    if (!CrawlHelper.EqualsString(item.CssClass, "item"))
                    {
                        continue;
                    }

                    HtmlElement titleLink  = null;
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(item, "a", ref titleLink))
                    {
                        RemindHouseInfo info = new RemindHouseInfo(listpager.Key);

                        info.PageURL = ToolSet.GetAbsoluteUrl(titleLink.GetAttributeString("href", string.Empty).Trim(), listpager.RootUrl);
                        // The pinned marker is stripped from titles so that pinned ads carry the
                        // same title text as the rest.
                        info.Title = CrawlHelper.ClearStrings(titleLink.Text, "[置顶]");

                        //时间 <div class="time"><i class="icon_refresh_s"></i>今天 10:27</div>
                        HtmlElement timeArea = null;
                        // A row without a time div is never added, even when it has a title link.
                        if (OpenlabHtmlHelper.TryGetHtmlElement(item, TryGetHEByTagEnum.属性, "div", "time", ref timeArea))
                        {
                            string strTime = string.Empty;
                            // The time text is taken from the time div's HTML, after the first
                            // "/>" and up to the next "<". A row is added only when both this cut
                            // and TryParseTime succeed.
                            if (CrawlHelper.TrySubString3(timeArea.HTML, "/>", "<", ref strTime))
                            {
                                if (PerDataExtracter.TryParseTime(strTime, ref info))
                                {
                                    result.Add(info);
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 二手房列表分析
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sale lists share the rent layout, and the container lookup already tries both class
            // names.
            return GetRentResults(listpager);
        }

        /// <summary>
        /// 获取信息的detail
        /// </summary>
        /// <param name="info"></param>
        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            CollectContext context = new CollectContext(info, _encode);

            HouseData data = new HouseData();

            // A fresh HouseData receives the detail fields, and Adapter then applies them to info.
            F0731fdcSpiderForBrowser.GetData(context, data);

            RemindHouseInfo.Adapter(data, ref info);

            return info;
        }

    }
   
}
