/*
 * Crawls a site whose list pages come from a search query. NextpageInit builds a landlord-only
 * search URL with the key's optional keyword, and GetNextPageUrl follows the anchor labelled "下一页"
 * ("next page"). GetInfoList reads entries from a tab table, and GetInfo passes detail parsing to
 * NhaiduSpiderForBrowser.GetData. Query values and detail contexts both use the spider's _encode
 * field.
 */
using System;
using System.Collections.Generic;
using Openlab.Utils.Html;
using System.Web;

namespace HouseClient.WebInfoExtracter.Website
{
    public class NhaiduSpider : Spider
    {

        public NhaiduSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {

        }

        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);
            // RootUrl is set before the switch, so both spider types resolve relative links
            // against the same root.
            listpager.RootUrl = "http://house.nhaidu.com/";
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.RentSpider:
                    // Each query value is URL-encoded with _encode. mo_identity is "房东"
                    // ("landlord"), searchbtn is "搜索" ("search"), and mo_subject is the keyword,
                    // or empty when the keyword is null or empty.
                    listpager.ListPageStartUrl = string.Format("http://house.nhaidu.com/m.php?name=renthouse&mo_identity={0}&searchbtn={1}&mo_subject={2}"
                        , HttpUtility.UrlEncode("房东", this._encode)
                        , HttpUtility.UrlEncode("搜索", this._encode)
                        , string.IsNullOrEmpty(listpager.Key.Keyword) ? "" : HttpUtility.UrlEncode(listpager.Key.Keyword,this._encode));
                    break;
                case SpiderType.SellSpider:
                    listpager.ListPageStartUrl = string.Format("http://house.nhaidu.com/m.php?name=oldhouse&mo_identity={0}&searchbtn={1}&mo_subject={2}"
                        , HttpUtility.UrlEncode("房东", this._encode)
                        , HttpUtility.UrlEncode("搜索", this._encode)
                        , string.IsNullOrEmpty(listpager.Key.Keyword) ? "" : HttpUtility.UrlEncode(listpager.Key.Keyword,this._encode));
                    break;
            }

        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            string url = string.Empty;

            // Every anchor in the document is scanned, not just a pager container. The first whose
            // text equals "下一页" exactly wins, and its link is made absolute against RootUrl.
            // string.Empty means no link was found.
            foreach (HtmlElement aItem in listpager.CurrPageHtmlDoc.GetElementsByTagName("a"))
            {
                if (CrawlHelper.EqualsString(aItem.Text, "下一页"))
                {
                    url = ToolSet.GetAbsoluteUrl(aItem.GetAttributeString("href", ""), listpager.RootUrl);
                    break;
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
                    // Unlike the sibling spiders, an unsupported type raises ArgumentException
                    // here.
                    throw new ArgumentException(string.Format("Unsupport type {0}", listpager.Key.SpiderType));
            }

        }

        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            // The 175 only presizes the list; it does not cap how many items are returned.
            List<RemindHouseInfo> results = new List<RemindHouseInfo>(175);
            HtmlElement div = null;

            // The container is the table matched by AttributeContains on "categoryTabs-1", even
            // though the variable is named div. Without it the result is an empty list.
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.AttributeContains, "table", "categoryTabs-1", ref div))
            {
                RemindHouseInfo house = null;

                foreach (HtmlElement item in div.GetElementsByTagName("div"))
                {
                    // Entries are nested divs whose class contains "renthouse" or "oldhouse",
                    // which lets GetSellResults reuse this method for both types.
                    if (!CrawlHelper.ContainsString(item.GetAttributeString("class", ""), "renthouse") &&
                          !CrawlHelper.ContainsString(item.GetAttributeString("class", ""), "oldhouse"))
                    {
                        continue;
                    }

                    HtmlElement h3 = null;

                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(item, "h3", ref h3))
                    {
                        HtmlElement a = null;

                        if (OpenlabHtmlHelper.TryGetTopHtmlElement(h3, "a", ref a))
                        {
                            house = new RemindHouseInfo(listpager.Key);
                            // Link and title are trimmed, and the link is made absolute against
                            // RootUrl.
                            house.PageURL = ToolSet.GetAbsoluteUrl(a.GetAttributeString("href", string.Empty).Trim(), listpager.RootUrl);
                            house.Title = a.Text.Trim();

                            HtmlElement dateEle = null;

                            // The first nested div whose class contains "dateline" holds the post
                            // time. An entry with no such div, or whose text TryParseTime rejects,
                            // is dropped.
                            foreach (HtmlElement ele in item.GetElementsByTagName("div"))
                            {
                                if (CrawlHelper.ContainsString(ele.GetAttributeString("class", ""), "dateline"))
                                {
                                    dateEle = ele;
                                    break;
                                }
                            }

                            if (dateEle != null)
                            {
                                if (PerDataExtracter.TryParseTime(dateEle.Text, ref house))
                                {
                                    results.Add(house);
                                }
                            }
                        }
                    }
                }

            }

            return results;
        }

        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            return this.GetRentResults(listpager);
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            CollectContext context = new CollectContext(info, this._encode);

            HouseData data = new HouseData();

            NhaiduSpiderForBrowser.GetData(context, data);

            // Adapter takes info by ref, so the instance it leaves in info is the one returned.
            RemindHouseInfo.Adapter(data, ref info);

            return info;
        }

    }
}
