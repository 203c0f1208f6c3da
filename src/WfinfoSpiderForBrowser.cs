/*
 * Fills a shared house-listing record from the detail pages of several property sites, plus one
 * list-page crawler. Each page class derives from HouseData. Its GetSellData and GetRentData
 * overrides both run GetData(browser), which wraps the browser in a CollectContext with the site's
 * text encoding and hands it to a static GetData(context, data) that does the parsing. The static
 * method cuts a section out of the raw HTML using marker strings, then labelled values inside it.
 * It passes them to PerDataExtracter parsers or CrawlHelper.ClearHTML and sets most fields only
 * when a lookup succeeds. FfwSpider pages through search results and fills each listing through a
 * detail parser with a non-browser context.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;

using Openlab.Utils.Html;

using OpenlabHtmlElement = Openlab.Utils.Html.HtmlElement;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// Parses a listing page read as UTF-8. Whether it is rent or sale comes from the page URL, not
    /// from which override the caller used.
    /// </summary>
    public class WfinfoSpiderForBrowser:HouseData
    {
        /// <summary>
        /// Fills this listing from a sale page shown in the browser.
        /// </summary>
        /// <param name="browser"></param>
        public override void GetSellData(WebBrowser browser)
        {
            // Sale and rent overrides share one path; DataType is set later from the URL, so
            // calling the "wrong" override still gives the right type.
            GetData(browser);
        }
        /// <summary>
        /// Fills this listing from a rent page shown in the browser.
        /// </summary>
        /// <param name="browser"></param>
        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }

        public void GetData(WebBrowser browser)
        {
            // The context supplies everything the static parser reads: Html, PageUrl, HtmlDocument
            // and IsBrowser.
            CollectContext context = new CollectContext(browser,Encoding.UTF8);

            // The instance passes itself as the target, so the parsed fields land on this object.
            GetData(context, this);
        }
        
        /// <summary>
        /// Static so it can fill any HouseData from any context, not only this browser-backed
        /// instance.
        /// </summary>
        public static void GetData(CollectContext context, HouseData data)
        {
            #region WfinfoSpider

            // string.Contains here is ordinal and case-sensitive, so a URL with "chuzhu" gives
            // Rent and every other URL, including an empty one, gives Sell.
            if (context.PageUrl.Contains("chuzhu"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            string positionString = string.Empty;
            // The return value is ignored. Price, area, house type, places, phone and the
            // browser-only label fields are searched only inside this cut, so values outside it
            // are not picked up.
            CrawlHelper.TrySubString1(context.Html, "\"position\"", "\"bh\"", ref positionString);

            // 价格
            string priceString = string.Empty;
            // The rent label is tried only when the sale price label is missing, so a page with
            // both is parsed by its sale price.
            if (CrawlHelper.TrySubString1(positionString, "价格：", "</span>", ref priceString))
            {
                PerDataExtracter.TryParsePrice(priceString, ref data);
            }
            else if (CrawlHelper.TrySubString1(positionString, "租金：", "</span>", ref priceString))
            {
                PerDataExtracter.TryParsePrice(priceString, ref data);
            }

            // BuildArea
            string areaString = string.Empty;
            // The label text up to the cell end is passed raw; stripping tags and reading the
            // number is left to TryParseBuildArea.
            if (CrawlHelper.TrySubString1(positionString, "面积：", "</td>", ref areaString))
            {
                PerDataExtracter.TryParseBuildArea(areaString, ref data);
            }

            // 格局
            string houseTypeString = string.Empty;
            // House-type text is handed to TryParseHouseType1 as cut, tags included.
            if (CrawlHelper.TrySubString1(positionString, "房型：", "</td>", ref houseTypeString))
            {
                PerDataExtracter.TryParseHouseType1(houseTypeString, ref data);
            }

            // other
            string floorString = string.Empty;
            string houseAgeString = string.Empty;
            string houseOriString = string.Empty;
            string fitmentString = string.Empty;
            string placeString = string.Empty;
            // These three lookups all cut up to the cell end and strip tags. The names go to
            // AreaName, Wymc and Address in that order.
            if (CrawlHelper.TrySubString1(positionString, "小区：", "</td>", ref placeString))
            {
                data.AreaName = CrawlHelper.ClearHTML(placeString);
            }
            // placeString is reused by each lookup. Every assignment sits inside its own if, so
            // a failed lookup never writes a value left from an earlier one.
            if (CrawlHelper.TrySubString1(positionString, "区域：", "</td>", ref placeString))
            {
                data.Wymc = CrawlHelper.ClearHTML(placeString);
            }
            if (CrawlHelper.TrySubString1(positionString, "地段：", "</td>", ref placeString))
            {
                data.Address = CrawlHelper.ClearHTML(placeString);
            }

            string nameString = string.Empty;
            // The seller name is searched in the whole page, not only in the position section, and
            // cut at the first '<' after the marker.
            if (CrawlHelper.TrySubString1(context.Html, "\"name\"", "<", ref nameString))
            {

                // Narrows the fragment to what follows the tag's '>', so attributes between the
                // marker and the text are dropped before ClearHTML.
                if (CrawlHelper.TrySubString1(nameString, ">", "", ref nameString))
                {
                    data.CustomerData.Customer = CrawlHelper.ClearHTML(nameString);
                }
            }

            string telString = string.Empty;
            // Unlike the name, the phone is looked for inside the position section only, using the
            // same two-step cut as the name.
            if (CrawlHelper.TrySubString1(positionString, "\"tel\"", "<", ref telString))
            {

                if (CrawlHelper.TrySubString1(telString, ">", "", ref telString))
                {
                    data.CustomerData.CustomerTel = CrawlHelper.ClearHTML(telString);
                }

            }

            // TitleDescription、PicList
            if (context.IsBrowser)
            {
                // TitleDescription
                OpenlabHtmlElement div = null;
                // Finds the first div whose class contains "right", then reuses the same variable
                // for its top-level h3.
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.TagNameContainClass, "div", "right", ref div))
                {
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(div, "h3", ref div))
                    {
                        // Text, not markup, so the title carries no tags.
                        data.Title = div.Text;
                    }
                }

                // other
                if (CrawlHelper.TrySubString1(positionString, "楼层：", "</td>", ref floorString))
                {
                    PerDataExtracter.TryParseHouseFloor(floorString, ref data);
                }

                if (CrawlHelper.TrySubString1(positionString, "装修：", "</td>", ref fitmentString))
                {
                    data.FitmentType = CrawlHelper.ClearHTML(fitmentString);
                }

                if (CrawlHelper.TrySubString1(positionString, "房龄：", "</td>", ref houseAgeString))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(houseAgeString);
                }

                if (CrawlHelper.TrySubString1(positionString, "朝向：", "</td>", ref houseOriString))
                {
                    data.HouseOri = CrawlHelper.ClearHTML(houseOriString);
                }

                
                // BuildingDescription
                OpenlabHtmlElement container = null;

                // The variable is first the outer div and then overwritten by the inner div found
                // within it. Content is set only when both levels are found.
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.TagNameContainClass, "div", "bh", ref container))
                {
                    if (OpenlabHtmlHelper.TryGetHtmlElement(container, TryGetHEByTagEnum.TagNameContainClass, "div", "bd", ref container))
                    {
                        // HTML keeps the inner markup, so Content holds formatted HTML rather than
                        // plain text.
                        data.Content = container.HTML;
                    }
                }
                
                // PicList
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.TagNameContainClass, "div", "bd picZS", ref container))
                {
                    // The picture lookup starts again from the whole document, so what container
                    // held from the content lookup does not affect it. Each img inside becomes one
                    // picture, in document order.
                    foreach (var img in container.GetElementsByTagName("img"))
                    {
                        HouseImage houseImage = new HouseImage();
                        // A missing src gives the empty string, which is still made absolute and
                        // added.
                        houseImage.Image = img.GetAttributeString("src", "");
                        // Resolves relative addresses against the page URL so stored pictures can
                        // be fetched without the page.
                        houseImage.Image = ToolSet.GetAbsoluteUrl(houseImage.Image,context.PageUrl);
                        data.AddPictureByHouseImage(houseImage);
                    }
                }
            }
            #endregion
        }
    }

    /// <summary>
    /// Fills HouseData from a wf777.com listing page; pages are read as UTF-8.
    /// </summary>
    public class Wf777SpiderForBrowser : HouseData
    {
        /// <summary>
        /// Fills this listing from a rent page shown in the browser.
        /// </summary>
        /// <param name="browser"></param>
        public override void GetRentData(WebBrowser browser)
        {
            // Both overrides share one path; DataType comes from the URL inside the static parser.
            GetData(browser);
        }
        /// <summary>
        /// Fills this listing from a sale page shown in the browser.
        /// </summary>
        /// <param name="browser"></param>
        public override void GetSellData(WebBrowser browser)
        {
            GetData(browser);
        }

        public void GetData(WebBrowser browser)
        {
            // The page is decoded as UTF-8 before any marker is searched.
            CollectContext context = new CollectContext(browser,Encoding.UTF8);

            GetData(context, this);
        }
        
        /// <summary>
        /// Shares the pattern of the other parsers, but most fields here come from the section
        /// between the "wrap_main" and "col_sub" markers.
        /// </summary>
        public static void GetData(CollectContext context, HouseData data)
        {

            // DataType
            if (CrawlHelper.ContainsString(context.PageUrl,"chuzhu"))
            {
                // The URL test uses ContainsString rather than string.Contains; any URL without
                // the marker counts as a sale.
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            // Title
            string htmlTitle = string.Empty;
            // The title is the text after <title> up to the first '-', stored without ClearHTML or
            // trimming.
            if (CrawlHelper.TrySubString1(context.Html, "<title>", "-", ref htmlTitle))
            {
                data.Title = htmlTitle;
            }

            string posString = string.Empty;
            // Return ignored. The price, area, type, floor, place, phone and age lookups below
            // search only this cut.
            CrawlHelper.TrySubString1(context.Html, "wrap_main", "col_sub", ref posString);

            // 价格
            string priceString = string.Empty;
            // The short label matches the tail of a longer rent label, so one marker covers label
            // variants.
            if (CrawlHelper.TrySubString1(posString, "金：", "</span>", ref priceString))
            {
                PerDataExtracter.TryParsePrice(priceString, ref data);
            }
            // Not an else: both price labels are tried. When both are found, the second parse runs
            // last and its values win where it sets them.
            if (CrawlHelper.TrySubString1(posString, "格：", "</span>", ref priceString))
            {
                PerDataExtracter.TryParsePrice(priceString, ref data);
            }

            // BuildArea
            string areaString = string.Empty;
            // Here the area ends at the next '<' rather than at a cell end, so only the text
            // directly after the label is parsed.
            if (CrawlHelper.TrySubString1(posString, "积：", "<", ref areaString))
            {
                PerDataExtracter.TryParseBuildArea(areaString, ref data);
            }

            // 格局
            string houseTypeString = string.Empty;
            if (CrawlHelper.TrySubString1(posString, "房型：", "<", ref houseTypeString))
            {
                PerDataExtracter.TryParseHouseType1(houseTypeString, ref data);
            }

            // 楼层
            string floorString = string.Empty;
            if (CrawlHelper.TrySubString1(posString, "楼层：", "</td>", ref floorString))
            {
                PerDataExtracter.TryParseHouseFloor(floorString, ref data);
            }

            // other
            string houseAgeString = string.Empty;
            string houseOriString = string.Empty;
            string fitmentString = string.Empty;
            string areaName = string.Empty;

            // areaName is reused for four lookups. Each assignment sits inside its own if, so a
            // miss leaves that field as it was. Wymc, CommName, AreaName and Address are filled in
            // that order.
            if (CrawlHelper.TrySubString1(posString, "区域：", "<", ref areaName))
            {
                data.Wymc = CrawlHelper.ClearHTML(areaName);
            }
            if (CrawlHelper.TrySubString1(posString, "地段：", "<", ref areaName))
            {
                data.CommName = CrawlHelper.ClearHTML(areaName);
            }
            if (CrawlHelper.TrySubString1(posString, "小区：", "<", ref areaName))
            {
                data.AreaName = CrawlHelper.ClearHTML(areaName);
            }
            if (CrawlHelper.TrySubString1(posString, "地址：", "<", ref areaName))
            {
                data.Address = CrawlHelper.ClearHTML(areaName);
            }

            // The customer name is always set to a fixed "not disclosed" text, since this parser
            // reads no name from the page.
            data.CustomerData.Customer = "未公开";

            string telString = string.Empty;
            // Same two-step cut as the other parsers: marker up to '<', then the part after '>'.
            if (CrawlHelper.TrySubString1(posString, "\"tel\"", "<", ref telString))
            {

                if (CrawlHelper.TrySubString1(telString, ">", "", ref telString))
                {
                    data.CustomerData.CustomerTel = CrawlHelper.ClearHTML(telString);
                }

            }

            // The fields below are set only when a browser is behind the context.
            if (context.IsBrowser)
            {

                // The age label is matched by its last character and read from the section.
                // Orientation and fitment below are read from the whole page instead.
                if (CrawlHelper.TrySubString1(posString, "龄：", "</td>", ref houseAgeString))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(houseAgeString);
                }

                if (CrawlHelper.TrySubString1(context.Html, "朝向：", "</td>", ref houseOriString))
                {
                    data.HouseOri = CrawlHelper.ClearHTML(houseOriString);
                }

                if (CrawlHelper.TrySubString1(context.Html, "装修：", "</td>", ref fitmentString))
                {
                    data.FitmentType = CrawlHelper.ClearHTML(fitmentString);
                }

                OpenlabHtmlElement container = null;

                // Same nested bh then bd lookup as the first parser; Content keeps the markup.
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.TagNameContainClass, "div", "bh", ref container))
                {
                    if (OpenlabHtmlHelper.TryGetHtmlElement(container, TryGetHEByTagEnum.TagNameContainClass, "div", "bd", ref container))
                    {
                        data.Content = container.HTML;
                    }
                }


                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.TagNameContainClass, "div", "bd picZS", ref container))
                {
                    foreach (OpenlabHtmlElement item in container.GetElementsByTagName("img"))
                    {
                        // The image record is built by the shared helper rather than from src
                        // directly, then its Image is made absolute against the page URL.
                        HouseImage imageItem = PerDataExtracter.ParseHouseImageByImageHtmlElement(item);

                        imageItem.Image = ToolSet.GetAbsoluteUrl(imageItem.Image, context.PageUrl);

                        data.AddPictureByHouseImage(imageItem);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Fills HouseData from a guilinlife.com listing page; pages are read as gb2312.
    /// </summary>
    public class GuilinlifeSpiderForBrowser : HouseData
    {
        /// <summary>
        /// Fills this listing from a rent page shown in the browser.
        /// </summary>
        /// <param name="browser"></param>
        public override void GetRentData(WebBrowser browser)
        {
            // Both overrides go through the same gb2312 path; DataType is taken from the
            // breadcrumb, not the URL.
            GetData(browser);
        }
        /// <summary>
        /// Fills this listing from a sale page shown in the browser.
        /// </summary>
        /// <param name="browser"></param>
        public override void GetSellData(WebBrowser browser)
        {
            GetData(browser);
        }

        public void GetData(WebBrowser browser)
        {
            // gb2312 decoding is needed before the Chinese labels below can match the page text.
            CollectContext context = new CollectContext(browser, Encoding.GetEncoding("gb2312"));

            GetData(context,this);
        }
        
        public static void GetData(CollectContext context, HouseData data)
        {
            // Used only for the breadcrumb cut.
            string tmpString = string.Empty;

            #region GuilinlifeSpider

            // DataType
            if (CrawlHelper.TrySubString1(context.Html, "\"crumb\"", "</div>", ref tmpString))
            {
                // DataType is set only when the breadcrumb block is found. A page without it keeps
                // whatever DataType the object already had.
                if (CrawlHelper.ContainsString(tmpString, "出租"))
                {
                    data.DataType = HouseDataType.Rent;
                }
                else
                {
                    data.DataType = HouseDataType.Sell;
                }
            }

            // Title
            string htmlTitle = string.Empty;
            // Two steps: cut from the content block up to the first link, then keep what follows
            // the first closing em tag, stripped of tags.
            if (CrawlHelper.TrySubString1(context.Html, "\"contentL\"", "<a", ref htmlTitle))
            {
                if (CrawlHelper.TrySubString1(htmlTitle, "</em>", "", ref htmlTitle))
                {
                    data.Title = CrawlHelper.ClearHTML(htmlTitle);
                }
            }

            string posString = string.Empty;
            // Return ignored. Price, area, house type, place, address and age are read from this
            // item-info cut, up to the first closing div.
            CrawlHelper.TrySubString1(context.Html, "\"itemInfo\"", "</div>", ref posString);

            // 价格
            string priceString = string.Empty;
            if (CrawlHelper.TrySubString1(posString, "金：", "</em>", ref priceString))
            {
                PerDataExtracter.TryParsePrice(priceString, ref data);
            }
            // Not an else: if both price labels are present, the second parse runs last.
            if (CrawlHelper.TrySubString1(posString, "价：", "</em>", ref priceString))
            {
                PerDataExtracter.TryParsePrice(priceString, ref data);
            }

            // BuildArea
            string areaString = string.Empty;
            if (CrawlHelper.TrySubString1(posString, "积：", "</dd>", ref areaString))
            {
                PerDataExtracter.TryParseBuildArea(areaString, ref data);
            }

            // 格局
            string houseTypeString = string.Empty;

            // Two labels can carry the house type and both are tried. The later match runs last.
            if (CrawlHelper.TrySubString1(posString, "况：", "</dd>", ref houseTypeString))
            {
                string[] houseTypeParts = houseTypeString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                // Example: the cut "A B" splits into two parts and B, stripped of tags, is parsed.
                // "A" alone is parsed as A. With three or more parts the whole untouched cut is
                // parsed, tags included.
                if (houseTypeParts.Length == 1)
                {
                    houseTypeString = CrawlHelper.ClearHTML(houseTypeParts[0]);
                }
                else if (houseTypeParts.Length == 2)
                {
                    houseTypeString = CrawlHelper.ClearHTML(houseTypeParts[1]);
                }

                PerDataExtracter.TryParseHouseType1(houseTypeString, ref data);

            }

            // Same splitting as the block above, for the other house-type label. When both labels
            // are present this one is parsed last.
            if (CrawlHelper.TrySubString1(posString, "型：", "</dd>", ref houseTypeString))
            {
                string[] houseTypeParts = houseTypeString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                if (houseTypeParts.Length == 1)
                {
                    houseTypeString = CrawlHelper.ClearHTML(houseTypeParts[0]);
                }
                else if (houseTypeParts.Length == 2)
                {
                    houseTypeString = CrawlHelper.ClearHTML(houseTypeParts[1]);
                }

                PerDataExtracter.TryParseHouseType1(houseTypeString, ref data);

            }

            // 楼层
            string floorString = string.Empty;
            // The floor is searched in the whole page, not the item section, up to the first
            // closing dd after the label.
            if (CrawlHelper.TrySubString1(context.Html, "层：", "</dd>", ref floorString))
            {
                // "F" is cleared from the text before the floor parser sees it.
                floorString = CrawlHelper.ClearStrings(floorString, "F");
                PerDataExtracter.TryParseHouseFloor(floorString, ref data);
            }

            // other
            string houseAgeString = string.Empty;
            string houseOriString = string.Empty;
            string fitmentString = string.Empty;
            string placeString = string.Empty;

            if (CrawlHelper.TrySubString1(posString, "小区：", "</dd>", ref placeString))
            {
                // The &nbsp; between the two names becomes ';' before tags are stripped, so the
                // split below still finds it. The first part goes to Wymc and the second to
                // AreaName. Any further parts are ignored.
                placeString = placeString.Replace("&nbsp;", ";");

                placeString = CrawlHelper.ClearHTML(placeString);

                string[] tmpStrings = placeString.Split(new char[]{';'},StringSplitOptions.RemoveEmptyEntries);
                
                if (tmpStrings.Length > 0)
                {
                    data.Wymc = tmpStrings[0];
                }
                if (tmpStrings.Length > 1)
                {
                    data.AreaName = tmpStrings[1];
                }
            }

            // placeString is reused here; Address is written only when this lookup succeeds.
            if (CrawlHelper.TrySubString1(posString, "址：", "</dd>", ref placeString))
            {
                data.Address = CrawlHelper.ClearHTML(placeString);
            }

            string contactString = string.Empty;

            // The contact block is cut from the whole page; a miss leaves the name and phone
            // lookups searching an empty string.
            CrawlHelper.TrySubString1(context.Html, "\"wrapers\"", "</div>", ref contactString);

            // CustomerName
            string nameString = string.Empty;

            if (CrawlHelper.TrySubString1(contactString, "联系人：", "</dd>", ref nameString))
            {

                // Only the text inside the first parentheses after the label is kept, for example
                // "(Seller)" gives "Seller". Without parentheses no name is set.
                if (CrawlHelper.TrySubString1(nameString, "(", ")", ref nameString))
                {
                    data.CustomerData.Customer = nameString;
                }
            }

            // CustomerTel
            string telString = string.Empty;
            if (CrawlHelper.TrySubString1(contactString, "电话：", "</dd>", ref telString))
            {
                // A phone shown as an image is stored as a picture address in CustomerTelImgUrl
                // instead of CustomerTel; plain text goes to CustomerTel after tag stripping.
                if (telString.Contains("src"))
                {
                    if (CrawlHelper.TrySubString1(telString, "src=\"", "\"", ref telString))
                    {
                        // The image source is made absolute against the page URL so it can be
                        // fetched apart from the page.
                        data.CustomerData.CustomerTelImgUrl = ToolSet.GetAbsoluteUrl(telString, context.PageUrl);
                    }
                }
                else
                {
                    data.CustomerData.CustomerTel = CrawlHelper.ClearHTML(telString);
                }
            }


            if (context.IsBrowser)
            {

                // Age is read from the item section and needs a browser, like the rest of this
                // block.
                if (CrawlHelper.TrySubString1(posString, "龄：", "</dd>", ref houseAgeString))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(houseAgeString);
                }

                string houseStr = string.Empty;

                // The text after 朝向： holds fitment and orientation separated by &nbsp;, which
                // becomes '-' so it survives tag stripping and can be split. Two parts go to
                // fitment, then orientation. One part counts as orientation only if it has a
                // compass character (东, 南, 西 or 北), otherwise as fitment. Three or more parts
                // leave both unset.
                if (CrawlHelper.TrySubString1(context.Html, "朝向：", "</dd>", ref houseStr))
                {
                    houseStr = houseStr.Replace("&nbsp;", "-");

                    houseStr = CrawlHelper.ClearHTML(houseStr);

                    string[] tmpStrings = houseStr.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                    if (tmpStrings.Length == 1)
                    {
                        // Example: a single part "南北" holds a compass character and becomes
                        // HouseOri. A single part with none, such as a fitment word, becomes
                        // FitmentType.
                        if (tmpStrings[0].Contains("东") || tmpStrings[0].Contains("南") || tmpStrings[0].Contains("西") || tmpStrings[0].Contains("北"))
                        {
                            data.HouseOri = tmpStrings[0];
                        }
                        else
                        {
                            data.FitmentType = tmpStrings[0];
                        }
                    }
                    else if (tmpStrings.Length == 2)
                    {
                        // Two parts are taken positionally: first fitment, then orientation, with
                        // no compass check.
                        data.FitmentType = tmpStrings[0];
                        data.HouseOri = tmpStrings[1];
                    }


                }


                OpenlabHtmlElement bigDiv = null;
                // The first div whose class contains "active" supplies both the description, as
                // plain text, and the pictures.
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument,TryGetHEByTagEnum.TagNameContainClass,"div", "active", ref bigDiv))
                {
                    data.Content = bigDiv.Text;

                    foreach (OpenlabHtmlElement item in bigDiv.GetElementsByTagName("img"))
                    {
                        HouseImage imageItem = PerDataExtracter.ParseHouseImageByImageHtmlElement(item);

                        // Pictures whose Image value lacks the checked text are skipped, and the
                        // kept ones are stored as the helper returned them, without making them
                        // absolute.
                        if (CrawlHelper.ContainsString(imageItem.Image, "guilinlife"))
                        {
                            data.AddPictureByHouseImage(imageItem);
                        }

                    }
                }

            }
            #endregion
        }
    }

    /// <summary>
    /// List spider for 2s.ffw.com.cn, decoded as gb2312. Detail pages go to FfwSpiderForBrowser.GetData.
    /// </summary>
    public class FfwSpider : Spider
    {
        /// <summary>
        /// The spider key from the caller is passed to the base Spider, which this class extends
        /// only with site-specific URLs and parsing.
        /// </summary>
        public FfwSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            // GetInfo reuses this encoding when it builds the context for each detail page.
            _encode = Encoding.GetEncoding("gb2312");
        }

        protected override void NextpageInit(Listpager listpager)
        {
            // The base setup runs first; the root and start URL are then set here.
            base.NextpageInit(listpager);

            // The root is used to make relative link addresses absolute in both list and next-page
            // parsing.
            listpager.RootUrl = "http://2s.ffw.com.cn";

            // ListPageStartUrl
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    // Rent and sale start URLs differ only in the t1/t2 segment. An empty keyword
                    // adds nothing. A keyword k adds "-w" followed by k URL-encoded, before the
                    // closing slash. Types other than Rent and Sell leave the start URL unchanged
                    // here.
                    listpager.ListPageStartUrl = string.Format("http://2s.ffw.com.cn/s/d193-t1-i1{0}/", string.IsNullOrEmpty(listpager.Key.Keyword) ? "" : "-w" + System.Web.HttpUtility.UrlEncode(listpager.Key.Keyword));
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = string.Format("http://2s.ffw.com.cn/s/d193-t2-i1{0}/", string.IsNullOrEmpty(listpager.Key.Keyword) ? "" : "-w" + System.Web.HttpUtility.UrlEncode(listpager.Key.Keyword));
                    break;
            }
        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            string url = string.Empty;

            // Scans every anchor on the current list page in document order and stops at the first
            // whose text contains "next page".
            foreach (OpenlabHtmlElement item in listpager.CurrPageHtmlDoc.GetElementsByTagName("a"))
            {
                if (CrawlHelper.ContainsString(item.Text, "下一页"))
                {
                    // A missing href yields the empty string, which is then resolved against the
                    // root.
                    url = item.GetAttributeString("href", "").GetAbsoluteUrl(listpager.RootUrl);
                    break;
                }
            }

            // Empty when no next-page link exists.
            return url;
        }

        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            // Rent and Sell go to their readers; any other type throws, so a spider key must carry
            // one of these two.
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    return GetRentResults(listpager);
                case SpiderType.Sell:
                    return GetSellResults(listpager);
                default:
                    // The message names the type that was not handled.
                    throw new ArgumentException(string.Format("Unsupport type {0}", listpager.Key.SpiderType));
            }
        }

        /// <summary>
        /// Reads the listings of a rent list page.
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            // The number sets only the list's starting capacity; the list grows past it if a page
            // holds more rows.
            List<RemindHouseInfo> remindHouseInfos = new List<RemindHouseInfo>(175);

            // A page showing the "no matching listings found" text returns the empty list at once.
            if (listpager.CurrPageHtmlDoc.HTML.Contains("未找到符合的房源"))
            {
                return remindHouseInfos;
            }

            OpenlabHtmlElement bigDiv = null;
            // Only the first div whose class contains "item_content" is read; without it the list
            // comes back empty.
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.TagNameContainClass, "div", "item_content", ref bigDiv))
            {
                foreach (OpenlabHtmlElement item in bigDiv.GetElementsByTagName("li"))
                {
                    OpenlabHtmlElement linkElement = null;
                    // A row counts only if it has a link whose class contains "blue2"; other li
                    // elements are skipped.
                    if (OpenlabHtmlHelper.TryGetHtmlElement(item, TryGetHEByTagEnum.TagNameContainClass, "a", "blue2", ref linkElement))
                    {
                        RemindHouseInfo houseInfo = new RemindHouseInfo(listpager.Key);

                        // The href is trimmed and then made absolute against the root.
                        houseInfo.PageURL = linkElement.GetAttributeString("href", string.Empty).Trim().GetAbsoluteUrl(listpager.RootUrl);
                        houseInfo.Title = linkElement.Text.Trim();
                        
                        OpenlabHtmlElement timeElement = null;
                        if (OpenlabHtmlHelper.TryGetHtmlElement(item, TryGetHEByTagEnum.TagNameContainClass, "div", "time", ref timeElement))
                        {
                            // A row is added only when its time div exists and TryParseTime
                            // succeeds, so rows without a readable time are dropped.
                            if(PerDataExtracter.TryParseTime(timeElement.Text,ref houseInfo))
                            {
                                remindHouseInfos.Add(houseInfo);
                            }
                        }
                    }
                }
            }

            return remindHouseInfos;
        }
        /// <summary>
        /// Reads the listings of a sale list page.
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sale list pages use the same layout, so the rent reader is reused as is.
            return GetRentResults(listpager);
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // The context is built from the listing info rather than a browser, so IsBrowser-gated
            // fields may stay empty in the detail parser.
            CollectContext context = new CollectContext(info, _encode);

            HouseData data = new HouseData();

            // A fresh HouseData receives the parsed fields, so nothing carries over between
            // listings.
            FfwSpiderForBrowser.GetData(context,data);

            // Copies the parsed fields back into the same info object, which is then returned.
            RemindHouseInfo.Adapter(data,ref info);

            return info;
        }
    }

    /// <summary>
    /// Fills HouseData from a zzfcw.com listing page; pages are read as UTF-8.
    /// </summary>
    public class ZzfcwSpiderForBrowser : HouseData
    {
        /// <summary>
        /// Fills this listing from a sale page shown in the browser.
        /// </summary>
        /// <param name="browser"></param>
        public override void GetSellData(WebBrowser browser)
        {
            // Both overrides share one UTF-8 path; DataType comes from "rent" in the URL.
            GetData(browser);
        }
        /// <summary>
        /// Fills this listing from a rent page shown in the browser.
        /// </summary>
        /// <param name="browser"></param>
        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }
        
        public void GetData(WebBrowser browser)
        {
            // Unlike the other page classes, the static parser here has no IsBrowser block, so a
            // context without a browser gets every field it reads.
            CollectContext context = new CollectContext(browser, Encoding.UTF8);

            GetData(context, this);
        }
        
        public static void GetData(CollectContext context, HouseData data)
        {
            // Any URL without "rent" is treated as a sale.
            if (CrawlHelper.ContainsString(context.PageUrl, "rent"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            // Title
            string htmlTitle = string.Empty;
            // The title is the text after <title> up to the first underscore, stored without
            // ClearHTML.
            if (CrawlHelper.TrySubString1(context.Html, "<title>", "_", ref htmlTitle))
            {
                data.Title = htmlTitle;
            }

            string posString = string.Empty;
            // Return ignored. Every field below except the title is read from this cut between the
            // house_info and a_fangyuan markers.
            CrawlHelper.TrySubString1(context.Html, "\"house_info\"", "\"a_fangyuan\"", ref posString);

            // 价格
            string priceString = string.Empty;
            // The || short-circuits: the second label is tried only when the first is missing, so
            // at most one price is parsed.
            if (CrawlHelper.TrySubString1(posString, "金：", "</em>", ref priceString) || CrawlHelper.TrySubString1(posString, "价：", "</em>", ref priceString))
            {
                PerDataExtracter.TryParsePrice(priceString, ref data);
            }

            // BuildArea
            string areaString = string.Empty;
            if (CrawlHelper.TrySubString1(posString, "积：", "</td>", ref areaString))
            {
                PerDataExtracter.TryParseBuildArea(areaString, ref data);
            }

            // 格局
            string houseTypeString = string.Empty;
            if (CrawlHelper.TrySubString1(posString, "型：", "</td>", ref houseTypeString))
            {
                PerDataExtracter.TryParseHouseType1(houseTypeString, ref data);
            }

            // other
            string placeString = string.Empty;
            // The Wymc cut ends at the next "类型" label text rather than at a tag, then tags are
            // stripped.
            if (CrawlHelper.TrySubString1(posString, "域：", "类型", ref placeString))
            {
                data.Wymc = CrawlHelper.ClearHTML(placeString);
            }
            // Both this lookup and the address end at the row's closing tag, so a row's cells are
            // joined into one value after tags are stripped.
            if (CrawlHelper.TrySubString1(posString, "区：", "</tr>", ref placeString))
            {
                data.AreaName = CrawlHelper.ClearHTML(placeString);
            }
            if (CrawlHelper.TrySubString1(posString, "址：", "</tr>", ref placeString))
            {
                // Besides stripping tags, the parenthesis characters and the "地图" (map) text are
                // removed from the address.
                data.Address = CrawlHelper.ClearHtmlAndStrings(placeString, "(", "地图", ")");
            }

            // Customer
            string customerName = string.Empty;
            // Name and phone each end at the first <br> after their label.
            if (CrawlHelper.TrySubString1(posString, "姓名：", "<br>", ref customerName))
            {
                data.CustomerData.Customer = CrawlHelper.ClearHTML(customerName);
            }

            // CustomerTel
            string customerTel = string.Empty;
            if (CrawlHelper.TrySubString1(posString, "电话：", "<br>", ref customerTel))
            {
                data.CustomerData.CustomerTel = CrawlHelper.ClearHTML(customerTel);
            }
        }
    }
}
