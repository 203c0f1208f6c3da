/*
 * Parses a detail page of one property site into a HouseData, for both sale and rent ads. The
 * browser overrides build a UTF-8 CollectContext and call the static GetData with this object as
 * the target. The static method can also be called with any context and any data. Most fields are
 * cut by their label text from one HTML block between the house_intro and house_detail markers,
 * while the breadcrumb is read from the whole page. Rent type, fitment, orientation, age,
 * facilities, description and images are read only when the context comes from a browser.
 */
using HouseClient;
using System;
using System.Text;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 房地网微信抓取器，包含：二手房、租房抓取。
    /// </summary>
    public class FdcSpiderForBrowser : HouseData
    {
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
            // Pages from this site are read as UTF-8.
            CollectContext context = new CollectContext(browser,System.Text.Encoding.UTF8);

            // Passing this makes the instance both the parser and the record that gets filled.
            GetData(context, this);   
        }

        /// <summary>
        /// 获取详情页中所有信息
        /// </summary>
        public static void GetData(CollectContext context,HouseData data)
        {
            //租售类型
            if (context.PageUrl.Contains("zufang"))
            {
                // A URL containing the rent path segment marks a rent ad, and every other URL is
                // treated as a sale.
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            //数据整体界定
            string strHtml =string.Empty;
            // If either marker is missing, strHtml stays empty and every lookup in it below fails.
            // Only the breadcrumb fields, which read context.Html, can still be set.
            CrawlHelper.TrySubString1(context.Html,"\"house_intro\"", "\"house_detail\"",ref strHtml);

            //01标题
            string strTitle = string.Empty;
            if (CrawlHelper.TrySubString1(strHtml, "\"title\"", "</h1>", ref strTitle))
            {
                // The title block is narrowed to what follows the h1 tag before its HTML is
                // stripped.
                if (CrawlHelper.TrySubString1(strTitle, "<h1>", "", ref strTitle))
                {
                    data.Title = CrawlHelper.ClearHTML(strTitle);
                }
            }

            //02价格
            string strPrice = string.Empty;
            // The rent label is tried before the sale label, and only the first hit is parsed.
            if (CrawlHelper.TrySubString1(strHtml, "金：", "</em>", ref strPrice))
            {
                PerDataExtracter.TryParsePrice(strPrice, ref data);
            }
            else if (CrawlHelper.TrySubString1(strHtml, "价：", "</em>", ref strPrice))
            {
                PerDataExtracter.TryParsePrice(strPrice, ref data);
            }

            //03面积
            string strBuildArea = string.Empty;
            // The area text ends at the first "m", so "89.5m²" passes "89.5" to the parser.
            if (CrawlHelper.TrySubString1(strHtml, "积：", "m", ref strBuildArea))
            {
                PerDataExtracter.TryParseBuildArea(strBuildArea, ref data);
            }

            //04户型
            string strHouseType = string.Empty;
            if (CrawlHelper.TrySubString1(strHtml, "型：", "</li>", ref strHouseType))
            {
                PerDataExtracter.TryParseHouseType1(strHouseType, ref data);
            }

            //05楼层
            string strHouseFloor = string.Empty;
            if (CrawlHelper.TrySubString1(strHtml, "层：", "</li>", ref strHouseFloor))
            {
                // Everything from a full-width opening parenthesis onward is dropped before
                // parsing, so "5/18（…）" becomes "5/18".
                if (CrawlHelper.ContainsString(strHouseFloor,"（"))
                    CrawlHelper.TrySubString1(strHouseFloor, "", "（", ref strHouseFloor);
                PerDataExtracter.TryParseHouseFloor(strHouseFloor, ref data);
            }
            //06 区域，城区
            string strArea = string.Empty;
            if (CrawlHelper.TrySubString1(context.Html, "当前位置：", "</div>", ref strArea))
            {
                // Each link end becomes ";", so once tags are stripped the breadcrumb splits into
                // its link texts. For "A;B;C;D;E", Wymc is C and AreaName is D. A shorter trail
                // leaves those fields unset.
                strArea = strArea.Replace("</a>", ";");
                strArea = CrawlHelper.ClearHTML(strArea);
                string[] ss = strArea.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (ss.Length > 2)
                {
                    data.Wymc = ss[2];
                }
                if (ss.Length > 3)
                {
                    data.AreaName = ss[3];//业务区域
                }
            }

            //07 物业描述
            if (CrawlHelper.TrySubString1(strHtml, "区：", "</li>", ref strArea)
                || CrawlHelper.TrySubString1(strHtml, "小区名称：", "</li>", ref strArea))
            {
                // CommName is the text inside the full-width parentheses on the matched line, with
                // the Wymc value and the district and zone words removed. If there are no
                // parentheses, CommName stays unset.
                if (CrawlHelper.TrySubString1(strArea, "（", "）", ref strArea))
                    data.CommName = CrawlHelper.ClearHtmlAndStrings(strArea, data.Wymc, "区", "片");
            }

            //08 地址    
            if (CrawlHelper.TrySubString1(strHtml, "置：", "</li>", ref strArea)
                || CrawlHelper.TrySubString1(strHtml, "址：", "</li>", ref strArea))
            {
                // When a community name exists, the address becomes "community-address", for
                // example "X-Y", and its HTML is stripped again.
                data.Address = CrawlHelper.ClearHTML(strArea);
                if (!string.IsNullOrEmpty(data.CommName))
                    data.Address = data.CommName + "-" + strArea;

                data.Address = CrawlHelper.ClearHTML(data.Address);
            }

            // An empty title falls back to AreaName from the breadcrumb, which may itself be
            // empty.
            if (string.IsNullOrEmpty(data.Title))
            {
                data.Title = data.AreaName;
            }

            ///09 经纪人
            string strCustomer = string.Empty;
            // The agent name is the contact text before the first "<i>". The phone number is read
            // separately from the same label, up to "</span>" and after its inner "<span>".
            if (CrawlHelper.TrySubString1(strHtml, "联系方式：", "<i>", ref strCustomer))
            {
                data.CustomerData.Customer = CrawlHelper.ClearHTML(strCustomer);
            }
            //10 方式
            if (CrawlHelper.TrySubString1(strHtml, "联系方式：", "</span>", ref strCustomer))
            {
                if (CrawlHelper.TrySubString1(strCustomer, "<span>", "", ref strCustomer))
                {
                    data.CustomerData.CustomerTel = CrawlHelper.ClearHTML(strCustomer);
                }
            }

            ///以下的是体现差异的部分
            if (context.IsBrowser)
            {
                //租赁方式
                if (CrawlHelper.ContainsString(strHtml, "整租"))
                {
                    // Rent type depends only on whether the whole-rent word appears anywhere in
                    // the block. Sale pages therefore get a RentType too, which is Share when the
                    // word is absent.
                    data.RentData.RentType = RentType.Whole;
                }
                else
                {
                    data.RentData.RentType = RentType.Share;
                }

                // 装修 + 朝向             
                string strRoom = string.Empty;
                if (CrawlHelper.TrySubString1(strHtml, "况：", "<cite>", ref strRoom))
                {
                    if (CrawlHelper.TrySubString1(strRoom, "</span>", "", ref strRoom))
                    {
                        // After the label's closing span, the status text splits on spaces into
                        // fitment and then orientation. "A B" gives FitmentType A and HouseOri B,
                        // while a single token leaves HouseOri unset.
                        string[] ss = strRoom.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                        if (ss.Length > 0)
                            data.FitmentType = ss[0];
                        if (ss.Length > 1)
                            data.HouseOri = ss[1];
                    }
                }

                //房龄
                string strHouseAge = string.Empty;
                // The age text stops before the year character, so only the number reaches
                // ParseHouseYear.
                if (CrawlHelper.TrySubString1(strHtml, "建成时间：", "年", ref strHouseAge))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(strHouseAge);
                }

                //配套设施
                HtmlElement elementRoom = null;
                // The old-house facility box is tried first, then the rental one. Inside it, both
                // dd and div elements with class "yes" add their text to HouseHave.
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.属性,"div", "oldhouse_basic", ref elementRoom) 
                    || OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.属性,"div", "zufang_basic", ref elementRoom) )
                {
                    foreach (HtmlElement item in elementRoom.GetElementsByTagName("dd"))
                    {
                        if (CrawlHelper.EqualsString(item.CssClass, "yes"))
                        {
                            data.RentData.HouseHave.Add(item.Text);
                        }
                    }

                    foreach (HtmlElement item in elementRoom.GetElementsByTagName("div"))
                    {
                        if (CrawlHelper.EqualsString(item.CssClass, "yes"))
                        {
                            data.RentData.HouseHave.Add(item.Text);
                        }
                    }

                }
                
                //房屋描述、看房日期
                HtmlElement elementContent = null;
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.属性, "div", "detail_01", ref elementContent))
                {
                    // elementContent is reused as the ref target, so on success it moves from the
                    // outer box to its inner detail_box. That inner box's raw HTML, tags included,
                    // becomes Content.
                    if (OpenlabHtmlHelper.TryGetHtmlElement(elementContent, TryGetHEByTagEnum.属性, "div", "detail_box", ref elementContent))
                    {
                        data.Content = elementContent.HTML;
                    }
                }

                //图片的获取
                HtmlElement elementImage = null;
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.属性, "div", "detail_02", ref elementImage))
                {
                    // Pictures are parsed from the detail_02 box as a whole.
                    PerDataExtracter.ParseHouseImageByMainHtmlElement(elementImage, ref data);
                }
                
            }
        }
    }
}
