/*
 * Fills a HouseData from a listing's detail page. GetSellData and GetRentData both go through
 * GetData(browser), which reads the shown document as gb2312 into a CollectContext and passes it
 * with this instance to the static GetData. That method sets rent or sell from the URL and cuts
 * the block between the quoted infor_detail and infor_content markers. It then reads each labelled
 * value up to the next </li>, handing it to PerDataExtracter or ClearHTML. Fields whose label is
 * not found keep their values. Rent type, fitment, orientation, age, facilities, description and
 * pictures are read only when the context comes from a browser.
 */
using System;
using System.Text;
using HouseClient;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// Fills HouseData from a 052360.com listing page; pages are read as gb2312.
    /// </summary>
    public class F052360SpiderForBrowser : HouseData
    {
        /// <summary>
        /// Sell and rent take the same path, because DataType is decided from the page URL rather
        /// than from which override was called.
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
            // The document stream's bytes are decoded as gb2312. When the browser offers no
            // stream, its own DocumentText is used and this encoding plays no part.
            CollectContext context = new CollectContext(browser, Encoding.GetEncoding("gb2312"));

            GetData(context, this);
        }

        /// <summary>
        /// 获取详情页中所有信息
        /// </summary>
        public static void GetData(CollectContext context, HouseData data)
        {
            //租售类型：出租信息在 /chuzu/ 下
            data.DataType = CrawlHelper.ContainsString(context.PageUrl, "chuzu") ? HouseDataType.Rent : HouseDataType.Sell;

            //数据整体界定：标题和各个标注行都在 infor_detail 与 infor_content 之间
            string strHtml = string.Empty;
            // If either marker is missing, strHtml stays empty. Every later TrySubString1 on it
            // then returns false, so only the DOM lookups in the browser part can still fill
            // fields.
            CrawlHelper.TrySubString1(context.Html, "\"infor_detail\"", "\"infor_content\"", ref strHtml);

            // strItem is reused for every label. A failed lookup leaves the previous value in it,
            // but that value is never read because each use sits behind the lookup's result.
            string strItem = string.Empty;
            if (CrawlHelper.TrySubString1(strHtml, "<h1>", "</h1>", ref strItem))
            {
                data.Title = CrawlHelper.ClearHTML(strItem);
            }
            // The value runs from the first "价格：" in the block to the next </li>. For example
            // "价格：<em>85</em>万</li>" gives "<em>85</em>万", and TryParsePrice stores 85 without the
            // unit.
            if (CrawlHelper.TrySubString1(strHtml, "价格：", "</li>", ref strItem))
            {
                PerDataExtracter.TryParsePrice(strItem, ref data);
            }
            if (CrawlHelper.TrySubString1(strHtml, "面积：", "</li>", ref strItem))
            {
                // For example "89.5平米" gives a BuildArea of 89.5.
                PerDataExtracter.TryParseBuildArea(strItem, ref data);
            }
            if (CrawlHelper.TrySubString1(strHtml, "户型：", "</li>", ref strItem))
            {
                // Digits only: "3室2厅1卫" gives Room 3, Hall 2 and Toilet 1.
                PerDataExtracter.TryParseHouseType1(strItem, ref data);
            }
            if (CrawlHelper.TrySubString1(strHtml, "楼层：", "</li>", ref strItem))
            {
                // "5/18" sets the flat's floor to 5 and the building's floors to 18.
                PerDataExtracter.TryParseHouseFloor(strItem, ref data);
            }
            if (CrawlHelper.TrySubString1(strHtml, "区域：", "</li>", ref strItem))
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
            if (CrawlHelper.TrySubString1(strHtml, "联系人：", "</li>", ref strItem))
            {
                data.CustomerData.Customer = CrawlHelper.ClearHTML(strItem);
            }
            if (CrawlHelper.TrySubString1(strHtml, "电话：", "</li>", ref strItem))
            {
                data.CustomerData.CustomerTel = CrawlHelper.ClearHTML(strItem);
            }

            ///以下的是浏览器特有的部分
            if (context.IsBrowser)
            {
                // "整租" anywhere in the block gives Whole and anything else gives Share. This also
                // applies to sell pages and to an empty block.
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
                    data.HouseAge = PerDataExtracter.ParseHouseYear(strItem);
                }
                //配套设施以空格分开
                if (CrawlHelper.TrySubString1(strHtml, "配套：", "</li>", ref strItem))
                {
                    // Facilities are appended, not replaced, so running this twice on one instance
                    // lists them twice. "床 空调  热水器" gives three entries, since empty pieces are
                    // dropped.
                    data.RentData.HouseHave.AddRange(CrawlHelper.ClearHTML(strItem).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                }

                //房屋描述
                HtmlElement element = null;
                // The description comes from the parsed document's div with class infor_content.
                // Its text is trimmed, not its HTML.
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.ClassAtt, "div", "infor_content", ref element))
                {
                    data.Content = element.Text.Trim();
                }

                //图片
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.ClassAtt, "div", "infor_pics", ref element))
                {
                    // Each img in the pictures div adds one HouseImage whose URL is the src
                    // exactly as written in the page.
                    PerDataExtracter.ParseHouseImageByMainHtmlElement(element, ref data);
                }
            }
        }
    }
}
