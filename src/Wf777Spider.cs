/*
 * Scrapes rent and sale listings from the wf777.com house section and turns each list entry into a
 * RemindHouseInfo. NextpageInit sets the root and first list page URL. GetNextPageUrl then follows
 * the next-page link from page to page. GetInfoList parses each page through GetRentResults, which
 * sale listings also use. GetInfo fetches the details for one entry by handing a collect context
 * to Wf777SpiderForBrowser.GetData and copying the resulting HouseData back into the entry.
 */
using System;
using System.Collections.Generic;
using HouseClient;
using Openlab.Utils.Html;
using System.Text.RegularExpressions;
using System.Web;

namespace HouseClient.WebInfoExtracter.Website
{
    public class Wf777Spider : Spider
    {
        public Wf777Spider(SpiderKey spiderKey) : base(spiderKey) { }

        /// <summary>
        /// Sets RootUrl, which GetNextPageUrl and GetRentResults resolve relative links against,
        /// and picks the first list page by spider type. A non-empty Keyword is URL-encoded and
        /// appended as a keyword parameter. Other spider types leave ListPageStartUrl as the base
        /// call set it.
        /// </summary>
        protected override void NextpageInit(Listpager listpager)
        {
            //http://www.wf777.com/house/chuzhu.html?tt=2&keyword=
            base.NextpageInit(listpager);
            listpager.RootUrl = @"http://www.wf777.com/house/";
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = string.Format("http://www.wf777.com/house/chuzhu.html?tt=2{0}"
                        , string.IsNullOrEmpty(listpager.Key.Keyword) ? "" : "&keyword=" + HttpUtility.UrlEncode(listpager.Key.Keyword));
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = string.Format("http://www.wf777.com/house/chushou.html?tt2=2{0}"
                        , string.IsNullOrEmpty(listpager.Key.Keyword) ? "" : "&keyword=" + HttpUtility.UrlEncode(listpager.Key.Keyword));
                    break;
            }

        }
        /// <summary>
        /// Scans every anchor on the current page and stops at the first whose text contains the
        /// next-page label. Its href is appended to the rent or sale page file name and resolved
        /// against RootUrl. An empty string comes back when no such anchor exists, and for other
        /// spider types the href comes back unchanged.
        /// </summary>
        protected override string GetNextPageUrl(Listpager listpager)
        {
            string url = string.Empty;
            foreach (HtmlElement element in listpager.CurrPageHtmlDoc.GetElementsByTagName("a"))
            {
                if (element.Text.ContainsString("下一页"))
                {
                    url = element.GetAttributeString("href", "");
                    switch (listpager.Key.SpiderType)
                    {
                        case SpiderType.Rent:
                            url = ToolSet.GetAbsoluteUrl(string.Format("chuzhu.html{0}", url), listpager.RootUrl);
                            break;
                        case SpiderType.Sell:
                            url = ToolSet.GetAbsoluteUrl(string.Format("chushou.html{0}", url), listpager.RootUrl);
                            break;
                    }
                    break;
                }
            }
            return url;
        }

        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    return GetRentResults(listpager);
                case SpiderType.Sell:
                    return GetSellResults(listpager);
                default:
                    throw new ArgumentException(string.Format("Unsupport type {0}", listpager.Key.SpiderType));
            }
        }

        /// <summary>
        /// Collects one entry per li whose class is item inside the listzone div, taking the link
        /// and title from the anchor at the top of its h3. An li without such an anchor or without
        /// a date is skipped. When the listzone div is missing, the result is an empty list.
        /// </summary>
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> results = new List<RemindHouseInfo>(175);
            HtmlElement container = null;
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.ClassAtt, "div", "listzone", ref container))
            {
                foreach (HtmlElement li in container.GetElementsByTagName("li"))
                {
                    if (!li.GetAttributeString("class", string.Empty).EqualsString("item"))
                        continue;
                    HtmlElement h3 = null;
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(li, "h3", ref h3))
                    {
                        HtmlElement a = null;
                        if (OpenlabHtmlHelper.TryGetTopHtmlElement(h3, "a", ref a))
                        {
                            RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                            info.PageURL = ToolSet.GetAbsoluteUrl(a.GetAttributeString("href", string.Empty).Trim(), listpager.RootUrl);
                            info.Title = a.Text.Trim();

                            // Matches a publish-date or update-time label followed by
                            // hyphen-separated digits (one to four, then one to two, then one to
                            // two), captured in the data group.
                            const string regStr = @"<p>(?<1>发布日期|更新时间)：<em>(?<data>\d{1,4}-\d{1,2}-\d{1,2})</em>";
                            Regex regex = new Regex(regStr, RegexOptions.Singleline | RegexOptions.Compiled);
                            Match match = regex.Match(li.HTML);

                            if (match.Success)
                            {
                                // The entry is added whether or not the time parses, so the regex
                                // match alone decides inclusion.
                                PerDataExtracter.TryParseTime(match.Groups["data"].Value, ref info);
                                results.Add(info);
                            }
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Sale list pages are parsed with the rent parser, so both rely on the same
        /// listzone/item/h3 layout.
        /// </summary>
        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            return GetRentResults(listpager);
        }

        /// <summary>
        /// Builds a collect context from the listing with the spider's _encode encoding and lets
        /// the detail extractor fill a fresh HouseData. RemindHouseInfo.Adapter then copies that
        /// data into info.
        /// </summary>
        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();
            Wf777SpiderForBrowser.GetData(context, data);   //详细信息提取
            RemindHouseInfo.Adapter(data, ref info);
            return info;
        }
    }
}
