/*
 * Fills a HouseData from a listing's detail page read as UTF-8. GetSellData and GetRentData both
 * build a CollectContext from the WebBrowser and pass it, with this instance, to the static
 * GetData. That method takes rent or sell from a "/rent/" path and cuts the block between the
 * quoted fyxx and fyms markers. It then reads each labelled value up to the next </li>. A missing
 * label leaves its field unchanged. Fitment, orientation, age, facilities, rent type, the fyms
 * description and the fytp pictures are read only when the context comes from a browser.
 */
using System;
using System.Text;
using HouseClient;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// Fills HouseData from an inhe.net listing page; pages are read as UTF-8.
    /// </summary>
    public class InheSpiderForBrowser : HouseData
    {
        /// <summary>
        /// Both overrides run the same extraction; the URL, not the caller, decides DataType.
        /// </summary>
        public override void GetSellData(System.Windows.Forms.WebBrowser browser)
        {
            GetData(browser);
        }

        public override void GetRentData(System.Windows.Forms.WebBrowser browser)
        {
            GetData(browser);
        }

        public void GetData(System.Windows.Forms.WebBrowser browser)
        {
            // The stream is decoded as UTF-8. Without a stream, the browser's own DocumentText is
            // parsed instead.
            CollectContext context = new CollectContext(browser, Encoding.UTF8);

            GetData(context, this);
        }

        /// <summary>
        /// 获取详情页中所有信息
        /// </summary>
        public static void GetData(CollectContext context, HouseData data)
        {
            //租售类型：出租信息在 /rent/ 下
            data.DataType = CrawlHelper.ContainsString(context.PageUrl, "/rent/") ? HouseDataType.Rent : HouseDataType.Sell;

            //数据整体界定：标题和各个标注行都在 fyxx 与 fyms 之间
            string strHtml = string.Empty;
            // If fyxx or fyms is absent, strHtml stays empty and no label below can be found.
            CrawlHelper.TrySubString1(context.Html, "\"fyxx\"", "\"fyms\"", ref strHtml);

            // Shared buffer for every label, read only after a successful lookup.
            string strItem = string.Empty;
            if (CrawlHelper.TrySubString1(strHtml, "<h1>", "</h1>", ref strItem))
            {
                data.Title = CrawlHelper.ClearHTML(strItem);
            }
            // "价格：<i>75</i>万</li>" gives "<i>75</i>万", and TryParsePrice stores 75.
            if (CrawlHelper.TrySubString1(strHtml, "价格：", "</li>", ref strItem))
            {
                PerDataExtracter.TryParsePrice(strItem, ref data);
            }
            if (CrawlHelper.TrySubString1(strHtml, "面积：", "</li>", ref strItem))
            {
                // "120平方米" gives a BuildArea of 120.
                PerDataExtracter.TryParseBuildArea(strItem, ref data);
            }
            if (CrawlHelper.TrySubString1(strHtml, "户型：", "</li>", ref strItem))
            {
                // Digit layouts only, e.g. "3室2厅2卫" gives Room 3, Hall 2 and Toilet 2.
                PerDataExtracter.TryParseHouseType1(strItem, ref data);
            }
            if (CrawlHelper.TrySubString1(strHtml, "楼层：", "</li>", ref strItem))
            {
                // "12/30" gives floor 12 of 30, and a bare "12层" sets only the flat's floor.
                PerDataExtracter.TryParseHouseFloor(strItem, ref data);
            }
            // The district label here is "城区：", stored in Wymc.
            if (CrawlHelper.TrySubString1(strHtml, "城区：", "</li>", ref strItem))
            {
                data.Wymc = CrawlHelper.ClearHTML(strItem);
            }
            if (CrawlHelper.TrySubString1(strHtml, "小区：", "</li>", ref strItem))
            {
                data.CommName = CrawlHelper.ClearHTML(strItem);
            }
            if (CrawlHelper.TrySubString1(strHtml, "地址：", "</li>", ref strItem))
            {
                data.Address = CrawlHelper.ClearHTML(strItem);
            }
            // The owner's name from "业主：" goes into CustomerData.Customer.
            if (CrawlHelper.TrySubString1(strHtml, "业主：", "</li>", ref strItem))
            {
                data.CustomerData.Customer = CrawlHelper.ClearHTML(strItem);
            }
            // The number under "手机：" is stored as text after tags are stripped.
            if (CrawlHelper.TrySubString1(strHtml, "手机：", "</li>", ref strItem))
            {
                data.CustomerData.CustomerTel = CrawlHelper.ClearHTML(strItem);
            }

            ///以下的是浏览器特有的部分
            if (context.IsBrowser)
            {
                // Whole if "整租" appears anywhere in the block; otherwise Share, including for sell
                // pages.
                data.RentData.RentType = CrawlHelper.ContainsString(strHtml, "整租") ? RentType.Whole : RentType.Share;

                if (CrawlHelper.TrySubString1(strHtml, "装修：", "</li>", ref strItem))
                {
                    data.FitmentType = CrawlHelper.ClearHTML(strItem);
                }
                if (CrawlHelper.TrySubString1(strHtml, "朝向：", "</li>", ref strItem))
                {
                    data.HouseOri = CrawlHelper.ClearHTML(strItem);
                }
                if (CrawlHelper.TrySubString1(strHtml, "房龄：", "</li>", ref strItem))
                {
                    // ParseHouseYear keeps the first number, so "8年" stores 8.
                    data.HouseAge = PerDataExtracter.ParseHouseYear(strItem);
                }
                //配套设施以空格分开
                if (CrawlHelper.TrySubString1(strHtml, "配套：", "</li>", ref strItem))
                {
                    // Facilities are appended to HouseHave, and consecutive spaces add no empty
                    // entries.
                    data.RentData.HouseHave.AddRange(CrawlHelper.ClearHTML(strItem).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                }

                //房屋描述
                HtmlElement element = null;
                // The fyms div that ends the text block is looked up again by class in the parsed
                // document, and its trimmed text becomes Content.
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.ClassAtt, "div", "fyms", ref element))
                {
                    data.Content = element.Text.Trim();
                }

                //图片
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.ClassAtt, "div", "fytp", ref element))
                {
                    // Each img under the fytp div adds a HouseImage holding its src as written.
                    PerDataExtracter.ParseHouseImageByMainHtmlElement(element, ref data);
                }
            }
        }
    }
}
