/*
 * Extracts one post's details from a detail page into a HouseData. The instance methods read a
 * live WebBrowser and fill this object; the static GetData takes any CollectContext and target.
 * The data type is chosen from the URL. Most fields are found by a label such as "积：" up to the
 * next "</td>", then cleaned or handed to PerDataExtracter parsers. Decoration, orientation,
 * building age, description and pictures are read only when the context reports IsBrowser.
 */
using System;
using System.Text;
using HouseClient;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    public class NhaiduSpiderForBrowser : HouseClient.HouseData
    {
        /// <summary>
        /// Sell and rent pages share one parser; the type comes from the URL inside GetData, not
        /// from which override was called.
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
            // Browser pages are read as UTF-8, while the spider's GetInfo supplies its own
            // _encode.
            CollectContext context = new CollectContext(browser, Encoding.UTF8);
            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            // A URL containing "rent" marks rent data; any other URL is treated as sale data.
            if (CrawlHelper.ContainsString(context.PageUrl, "rent"))
            {
                data.DataType = HouseDataType.RentData;
            }
            else
            {
                data.DataType = HouseDataType.SellData;
            }


            string html = context.Html;

            //关掉大表格，为了能从表格的一些方式截取数据
            CrawlHelper.TrySubString1(context.Html, "span-11 last", "</table>", ref html);

            #region 标题、区域、小区、类型、朝向、地址、楼层、面积、价格
            string strPart = string.Empty;
            string strSubPart = string.Empty;

            //<h1 class="houseT">[唐家岭]精达中。。。</h1>
            if (CrawlHelper.TrySubString1(html, "<h1", "</h1>", ref strPart))
            {
                //数据区域标签有分号
                if (CrawlHelper.TrySubString1(strPart, "[", "]", ref strSubPart))
                {
                    // The bracketed part of the h1 becomes Wymc and the text after "]" becomes the
                    // title, so "[唐家岭]精达中" splits into those two.
                    data.Wymc = CrawlHelper.ClearHTML(strSubPart);
                }

                //标题
                if (CrawlHelper.TrySubString1(strPart, "]", "", ref strPart))
                {
                    data.Title = CrawlHelper.ClearHTML(strPart);
                }
            }


            //租金：1500(元/月)
            if (CrawlHelper.TrySubString1(html, "金：", "</td>", ref strPart))
            {
                //房价.
                PerDataExtracter.TryParsePrice(strPart, ref data);
            }
            // Both the rent label "金：" and the price label "价：" are tried whatever the data type,
            // so a page carrying both runs TryParsePrice twice on the same data.
            if (CrawlHelper.TrySubString1(html, "价：", "</td>", ref strPart))
            {
                //房价.
                PerDataExtracter.TryParsePrice(strPart, ref data);
            }

            //建　　筑
            if (CrawlHelper.TrySubString1(html, "积：", "</td>", ref strPart))
            {
                PerDataExtracter.TryParseBuildArea(strPart, ref data);
            }

            if (CrawlHelper.TrySubString1(html, "型：", "</td>", ref strPart))
            {
                PerDataExtracter.TryParseHouseType1(strPart, ref data);
            }

            //住宅楼层 ：第7层 /共7层
            if (CrawlHelper.TrySubString1(html, "楼层：", "</td>", ref strPart))
            {
                string strFloor = string.Empty;
                if (CrawlHelper.TrySubString1(strPart, "第", "层", ref strFloor))
                {
                    // For "第7层 /共7层" this yields ProFloor 7 and FloorNum 7. A slice that is not a
                    // whole number makes int.TryParse store 0.
                    int.TryParse(strFloor, out data.HouseFloor.ProFloor);
                }
                if (CrawlHelper.TrySubString1(strPart, "共", "层", ref strFloor))
                {
                    int.TryParse(strFloor, out data.HouseFloor.FloorNum);
                }

            }

            string strAdds = string.Empty;
            string strCommunity = string.Empty;
            if (CrawlHelper.TrySubString1(html, "小区：", "</td>", ref strCommunity))
            {
                strCommunity = CrawlHelper.ClearHTML(strCommunity);
                // A bracketed suffix in the cleaned community name is cut by re-slicing up to "[";
                // that call's result is not checked.
                if (strCommunity.Contains("["))
                {
                    CrawlHelper.TrySubString1(strCommunity, "", "[", ref strCommunity);

                }
                data.AreaName = strCommunity;

            }

            if (CrawlHelper.TrySubString1(html, "址：", "</td>", ref strAdds))
            {
                strAdds = CrawlHelper.ClearHTML(strAdds);
                data.Address = strAdds;
            }




            #endregion


            //联系人
            string strInfo = string.Empty;
            if (CrawlHelper.TrySubString1(context.Html, "authorName", "<", ref strInfo))
            {
                // The text after the authorName marker is cleared of HTML and of the quote, ">",
                // the parentheses and "房东" ("landlord").
                data.CustomerData.Customer = CrawlHelper.ClearHtmlAndStrings(strInfo, "\"", ">", "(", "房东", ")");
            }

            string strTel = string.Empty;
            if (CrawlHelper.TrySubString1(context.Html, "联系电话：", "</td>", ref strTel))
            {
                data.CustomerData.CustomerTel = CrawlHelper.ClearHTML(strTel);
            }


            // These fields are filled only when the context reports IsBrowser; otherwise they keep
            // whatever the HouseData already held.
            if (context.IsBrowser)
            {
                //装修程度
                string strFitmentType = string.Empty;
                if (CrawlHelper.TrySubString1(html, "装修：", "</td>", ref strFitmentType))
                {
                    data.FitmentType = CrawlHelper.ClearHTML(strFitmentType);
                }
                //朝向
                string strOri = string.Empty;
                if (CrawlHelper.TrySubString1(html, "朝向：", "</td>", ref strOri))
                {
                    data.HouseOri = CrawlHelper.ClearHTML(strOri);
                }
                //建筑年代
                string strAge = string.Empty;
                if (CrawlHelper.TrySubString1(html, "建筑年代：", "</td>", ref strAge))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(strAge);
                }

                //说明
                string strContent = null;
                if (CrawlHelper.TrySubString1(context.Html, ">房源介绍<", "<script", ref strContent))
                {
                    // The description starts after the closing ">" of the first "<div" following
                    // the "房源介绍" ("property introduction") heading and runs to the next "<script".
                    // Unlike the other fields, it is stored without ClearHTML.
                    if (CrawlHelper.TrySubString1(strContent, "<div", "", ref strContent))
                    {
                        if (CrawlHelper.TrySubString1(strContent, ">", "", ref strContent))
                        {
                            data.Content = strContent;
                        }
                    }
                }


                HtmlElement ele = context.HtmlDocument.GetElementById("oldhousePic");

                // Pictures come from the "oldhousePic" element, or from "renthousePic" when the
                // first is missing. Every img inside is converted and added.
                if (ele == null)
                {
                    ele = context.HtmlDocument.GetElementById("renthousePic");
                }

                if (ele != null)
                {

                    foreach (HtmlElement imgHE in ele.GetElementsByTagName("img"))
                    {
                        data.AddPictureByHouseImage(PerDataExtracter.ParseHouseImageByImageHtmlElement(imgHE));

                    }
                }
            }
        }

    }
}
