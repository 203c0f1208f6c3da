/*
 * Crawls a listing site for rent and sale posts through the Spider base class. NextpageInit picks
 * the start and root URLs by SpiderType, and GetNextPageUrl adjusts the base class's next-page
 * link. GetInfoList turns each list page into RemindHouseInfo items, and GetInfo fills one item
 * from its detail page through FdcSpiderForBrowser.GetData.
 */
using System;
using System.Collections.Generic;
using HouseClient;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    public class FdcHouseSpider : Spider
    {
        public FdcHouseSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
        }

        protected override void NextpageInit(Listpager listpager)
        {
            // The base initialisation runs first so the assignments below override what it set;
            // for any other SpiderType the base values stay.
            base.NextpageInit(listpager);
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.RentSpider:
                    listpager.RootUrl = "http://zufang.fdc.com.cn/zufang/";
                    listpager.ListPageStartUrl = "http://zufang.fdc.com.cn/rentlist_0_0_0_0_0_0_1_0_0_2_1_20_1.html";
                    break;
                case SpiderType.SellSpider:
                    listpager.RootUrl = "http://oldhouse.fdc.com.cn/esf/";
                    listpager.ListPageStartUrl = "http://oldhouse.fdc.com.cn/esflist_1_0_0_0_1_1_2_0_0_0_0_0_0_0_1.html";
                    break;
            }

        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            string nextUrl = base.GetNextPageUrl(listpager);
            //原始Url：http://zufang.fdc.com.cn/zufang/datalist_esf/a1524e742e0f46d6918e327ca6c3e87d.html
            //http://zufang.fdc.com.cn/zufang/Datalist_esf/558d4dcc95fc4be6bb52e02d054c29a7.html?pulloutPageNum=126
            nextUrl = nextUrl.Replace("datalist_esf", "Datalist_esf");
            return nextUrl;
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
                    // A SpiderType other than rent or sell ends the call with an exception instead
                    // of an empty list.
                    throw new Exception(string.Format("Unsupport type {0}", listpager.Key.SpiderType));
            }

        }

        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> results = new List<RemindHouseInfo>();

            HtmlElement div = null;

            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.IdEquals, "div", "sList_2", ref div))
            {
                foreach (HtmlElement item in div.GetElementsByTagName("div"))
                {
                    // Only nested divs whose CssClass matches "sList" are treated as entries; all
                    // other divs are skipped.
                    if (!CrawlHelper.EqualsString(item.CssClass, "sList"))
                    {
                        continue;
                    }

                    HtmlElement divItem = null;

                    // Inside an entry, the div matched by IdEquals "fl" supplies the link and the
                    // time; an entry without it, or without an anchor in it, is skipped.
                    if (OpenlabHtmlHelper.TryGetHtmlElement(item, TryGetHEByTagEnum.IdEquals, "div", "fl", ref divItem))
                    {
                        HtmlElement aItem = null;

                        if (OpenlabHtmlHelper.TryGetTopHtmlElement(divItem, "a", ref aItem))
                        {
                            RemindHouseInfo house = new RemindHouseInfo(listpager.Key);
                            house.PageURL = ToolSet.GetAbsoluteUrl(aItem.GetAttributeString("href", ""), listpager.RootUrl);
                            house.Title = aItem.Text;
                            string timeStr = string.Empty;
                            // The update time is the text between "[" and "更新" ("update"). An
                            // entry is added only when that text is found and TryParseTime accepts
                            // it, so undated entries drop out silently.
                            if (CrawlHelper.TrySubString3(divItem.HTML, "[", "更新", ref timeStr))
                            {
                                if (PerDataExtracter.TryParseTime(timeStr, ref house))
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
            // Sale pages reuse the rent parser, and each item's type still comes from
            // listpager.Key.
            return this.GetRentResults(listpager);
        }


        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            CollectContext context = new CollectContext(info, this._encode);

            HouseData data = new HouseData();

            FdcSpiderForBrowser.GetData(context, data);

            // Adapter takes info by ref, so whatever instance it leaves in info is the one
            // returned.
            RemindHouseInfo.Adapter(data, ref info);

            return info;
        }

    }
}
