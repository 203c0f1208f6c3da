/*
 * Pulls house details out of a zp365 detail page, mostly by cutting text between fixed marker
 * strings and passing the pieces to PerDataExtracter parsers. The browser overrides wrap the
 * WebBrowser in a UTF-8 CollectContext and fill the current instance. The static GetData takes any
 * context and target, so other callers can reuse it. Most fields are read from the fyxqjs block,
 * and some are read from the whole page. Age, orientation, fitment, description and images are
 * extracted only when the context comes from a browser.
 */
using System;
using System.Linq;
using System.Text;
using HouseClient;
using System.Windows.Forms;
using Openlab.Utils.Html;
using HtmlElement = Openlab.Utils.Html.HtmlElement;

namespace HouseClient.WebInfoExtracter.Website
{
    public class Zp365SpiderForBrowser : HouseData
    {
        /// <summary>
        /// Rent and sale pages go through the same extraction, and DataType is set from the page
        /// content rather than from which override ran.
        /// </summary>
        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }
        public override void GetSellData(WebBrowser browser)
        {
            GetData(browser);
        }
        public void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser, Encoding.UTF8);
            GetData(context, this);
        }

        /// <summary>
        /// A field whose markers are not found keeps whatever value data already had. The steps
        /// below run in a fixed sequence over the same data instance.
        /// </summary>
        public static void GetData(CollectContext context, HouseData data)
        {
            //基本信息
            string htmlDiv = string.Empty;
            // The segment after the hover-marked tab decides the type: if it contains the rent
            // word the type is Rent, otherwise Sell. Without that tab, DataType is not touched.
            if (CrawlHelper.TrySubString1(context.Html, "'hover'", "</li>", ref htmlDiv))
            {
                if (CrawlHelper.ContainsString(htmlDiv, "租房"))
                {
                    data.DataType = HouseDataType.Rent;
                }
                else
                {
                    data.DataType = HouseDataType.Sell;
                }
            }

            //标题
            string title = string.Empty;
            if (CrawlHelper.TrySubString1(context.Html, "<title>", "|", ref title))
            {
                data.Title = title;
            }

            //房型
            string div = string.Empty;
            // The result is not checked, and the lookups below that search div depend on this
            // block having been found.
            CrawlHelper.TrySubString1(context.Html, "\"fyxqjs\"", "</div>", ref div);

            string priceValue = string.Empty;
            // Two price labels are tried in turn through the shared priceValue. If both are found,
            // the second parse runs after the first on the same data.
            if (CrawlHelper.TrySubString1(div, "金：", "</span>", ref priceValue))
            {
                PerDataExtracter.TryParsePrice(priceValue, ref data);
            }
            if (CrawlHelper.TrySubString1(div, "价：", "</span>", ref priceValue))
            {
                PerDataExtracter.TryParsePrice(priceValue, ref data);
            }

            string buildArea = string.Empty;
            if (CrawlHelper.TrySubString1(div, "积：", "</td>", ref buildArea))
            {
                PerDataExtracter.TryParseBuildArea(buildArea, ref data);
            }
            string roomStr = string.Empty;
            if (CrawlHelper.TrySubString1(div, "型：", "</td>", ref roomStr))
            {
                PerDataExtracter.TryParseHouseType1(roomStr, ref data);
            }
            //楼层

            string floor = string.Empty;

            // Unlike the neighbouring fields, floor is searched across the whole page rather than
            // within div.
            if (CrawlHelper.TrySubString1(context.Html, "楼层：", "</td>", ref floor))
            {
                PerDataExtracter.TryParseHouseFloor(floor, ref data);
            }

            //小区
            {
                string communityText = string.Empty;
                // When full-width parentheses are present, the cleaned text is split around them
                // into AreaName and CommName. Otherwise the whole cleaned text becomes AreaName.
                if (CrawlHelper.TrySubString1(div, "小区名称：", "</td>", ref communityText))
                {
                    communityText = CrawlHelper.ClearHTML(communityText);
                    if (communityText.Contains("（"))
                    {
                        CrawlHelper.TrySubString1(communityText, "", "（", ref data.AreaName);
                        CrawlHelper.TrySubString1(communityText, "（", "）", ref data.CommName);
                    }
                    else
                    {
                        data.AreaName = communityText;
                    }
                }
                // communityText is reused for the address, which is stored with its markup
                // cleared.
                if (CrawlHelper.TrySubString1(div, "小区地址：", "</td>", ref communityText))
                {
                    communityText = CrawlHelper.ClearHTML(communityText);
                    data.Address = communityText;
                }
            }

            //联系电话
            {
                string contact = string.Empty;
                // The contact text follows the phone icon image and starts after its tag's ">".
                // Each &nbsp; becomes a separator. The first piece is the phone and the second is
                // the name; missing pieces leave those fields unchanged.
                if (CrawlHelper.TrySubString1(div, "fyxxy_r9_c10.jpg", "</p>", ref contact))
                {
                    if (CrawlHelper.TrySubString1(contact, ">", "", ref contact))
                    {
                        contact = contact.Replace("&nbsp;", ";");
                        contact = CrawlHelper.ClearHTML(contact);
                        string[] contactInfos = contact.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        if (contactInfos.Length > 0)
                        {
                            data.CustomerData.CustomerTel = contactInfos[0];
                        }
                        if (contactInfos.Length > 1)
                        {
                            data.CustomerData.Customer = contactInfos[1];
                        }
                    }
                }
            }

            // The remaining fields are filled only for browser contexts, and context.HtmlDocument
            // is read only inside this branch.
            if (context.IsBrowser)
            {

                //房龄
                {
                    string houseYear = string.Empty;
                    // House age is looked up inside div, while orientation and fitment below are
                    // searched across the whole page.
                    if (CrawlHelper.TrySubString1(div, "龄：", "</p>", ref houseYear))
                    {
                        data.HouseAge = PerDataExtracter.ParseHouseYear(houseYear);
                    }
                }
                //朝向
                {
                    string orientation = string.Empty;
                    if (CrawlHelper.TrySubString1(context.Html, "朝向：", "</p>", ref orientation))
                    {
                        data.HouseOri= CrawlHelper.ClearHTML(orientation);
                    }
                }


                //装修
                {
                    string fitment = string.Empty;
                    if (CrawlHelper.TrySubString1(context.Html, "装修：", "</p>", ref fitment))
                    {
                        data.FitmentType = CrawlHelper.ClearHTML(fitment);
                    }
                }

                //描述
                HtmlElement container = null;
                HtmlElement imgsContainer = null;
                // container is reused through ref. Once the shop_nav div is found, it is replaced
                // by its top child div, whose text becomes Content.
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.ClassAtt, "div", "shop_nav", ref container))
                {
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(container, "div", ref container))
                    {
                        data.Content = container.Text;
                    }
                }

                //图片
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.ClassAtt, "div", "shop_nav", ref imgsContainer))
                {
                    foreach (HtmlElement element in imgsContainer.GetElementsByTagName("img"))
                    {
                        HouseImage image = PerDataExtracter.ParseHouseImageByImageHtmlElement(element);
                        data.AddPictureByHouseImage(image);
                    }
                }

            }
        }
    }
}
