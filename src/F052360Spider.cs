/*
 * Crawls one listings site for rent and sale ads, reading its pages as GB2312. NextpageInit sets
 * the root URL and a start URL for each spider type. GetInfoList sends every list page to one row
 * parser for both types, and that parser keeps only rows whose posting time parses. GetInfo then
 * fills each kept item from its detail page through F052360SpiderForBrowser.GetData and
 * RemindHouseInfo.Adapter.
 */
using System.Collections.Generic;
using HouseClient;
using System;
using System.Text;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    public class F052360Spider : Spider
    {
        public F052360Spider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            // GetInfo passes this encoding into CollectContext, so it must match the site's pages
            // or the Chinese text will not decode.
            _encode = System.Text.Encoding.GetEncoding("gb2312");
        }

        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);

            // RootUrl is the base that GetRentResults resolves each row's relative href against.
            listpager.RootUrl = "http://www.052360.com/";
                
            // Spider types other than rent and sale keep whatever start URL the base init set, and
            // GetInfoList then rejects them with an ArgumentException.
            switch (listpager.Key.SpiderType)
            {
            case SpiderType.租房:
                    listpager.ListPageStartUrl = "http://www.052360.com/post/fangwu/chuzu/gr/";
                break;
            case SpiderType.二手房:
                    listpager.ListPageStartUrl = "http://www.052360.com/post/fangwu/chushou/gr/";
                break;
            }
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
            // 175 is only the starting capacity, and the list grows if a page holds more rows.
            List<RemindHouseInfo> result = new List<RemindHouseInfo>(175);

            HtmlElement item = listpager.CurrPageHtmlDoc.GetElementById("newscontent");

            List<HtmlElement> rootNodes = item.GetElementsByTagName("div");


            foreach (HtmlElement node in rootNodes)
            {
                // Only divs with exactly this class count as listing rows, so every other div the
                // tag search returns is skipped.
                if (!CrawlHelper.EqualsString(node.CssClass, "infor_listcont"))
                    continue;

                    HtmlElement titleLink = null;
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(node, "a", ref titleLink))
                    {
                        RemindHouseInfo info = new RemindHouseInfo(listpager.Key);

                        // The first anchor in a row supplies both the detail URL, made absolute
                        // against RootUrl, and the trimmed title.
                        info.PageURL = ToolSet.GetAbsoluteUrl(titleLink.GetAttributeString("href", "").Trim(), listpager.RootUrl);
                        info.Title = titleLink.Text.Trim();

                        List<HtmlElement> liNodes = node.GetElementsByTagName("li");
                                                
                        // The last li of a row holds the posting time, and TryParseTime writes it
                        // into info. A row whose time is rejected is dropped, so the result holds
                        // only dated items.
                        string strTime = liNodes[liNodes.Count - 1].Text;

                        if (PerDataExtracter.TryParseTime(strTime, ref info))
                        {
                            result.Add(info);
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
            // Sale list pages use the same layout as rent pages, so the rent parser is reused
            // unchanged.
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

            // The detail parser fills a fresh HouseData, and Adapter then carries those fields
            // into info.
            F052360SpiderForBrowser.GetData(context, data);

            RemindHouseInfo.Adapter(data, ref info);

            return info;
        }

    }
}
