/*
 * Extracts one classified post's details into a HouseData. It reads either a live WebBrowser page
 * decoded as GB2312, filling this object, or a CollectContext passed in with a target. Each field
 * is found by its label, such as "面积:", through the rest of that row up to "</tr>", sometimes
 * narrowed further. The value is then cleaned or passed to a PerDataExtracter parser. Building
 * age, orientation, decoration, facilities, remarks and photos are read only when the context
 * reports IsBrowser.
 */
using System;
using System.Collections.Generic;
using System.Text;
using HouseClient;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    public class QingdaonewsSpiderForBrowser : HouseClient.HouseData
    {
        /// <summary>
        /// Rent and sell overrides share one parser; the type is decided from the URL inside
        /// GetData.
        /// </summary>
        public override void GetRentData(System.Windows.Forms.WebBrowser browser)
        {
            GetData(browser);
        }

        public override void GetSellData(System.Windows.Forms.WebBrowser browser)
        {
            GetData(browser);
        }

        public void GetData(System.Windows.Forms.WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser, Encoding.GetEncoding("gb2312"));
            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            // URLs containing "chuzu" mark rent posts and any other URL a sale post; the choice
            // also decides which contact label is searched below.
            if (CrawlHelper.ContainsString(context.PageUrl, "chuzu"))
            {
                data.DataType = HouseDataType.RentData;
            }
            else
            {
                data.DataType = HouseDataType.SellData;
            }

            // html is never reassigned, so it and context.Html are interchangeable in every lookup
            // below.
            string html = context.Html;

            string strItem = string.Empty;

            //标题
            if (CrawlHelper.TrySubString1(html, "题:", "</tr>", ref strItem))
            {
                data.Title = CrawlHelper.ClearHTML(strItem);
            }

            string strPrice = string.Empty;

            if (CrawlHelper.TrySubString1(html, "价:", "</tr>", ref strPrice))
            {
                //价格
                if (CrawlHelper.TrySubString1(strPrice, "</td>", "</td>", ref strPrice))
                {
                    PerDataExtracter.TryParsePrice(strPrice, ref data);
                }
            }

            //面积
            string strBuildArea = string.Empty;

            if (CrawlHelper.TrySubString1(html, "面积:", "</tr>", ref strBuildArea))
            {
                if (CrawlHelper.TrySubString1(strBuildArea, "</td>", "</td>", ref strBuildArea))
                {
                    PerDataExtracter.TryParseBuildArea(strBuildArea, ref data);
                }
            }

            //户型

            string strHouseType = string.Empty;

            // The label contains two full-width spaces, so it matches only pages padded the same
            // way; house type and floor are parsed from the whole rest of the row.
            if (CrawlHelper.TrySubString1(html, "房　　型:", "</tr>", ref strHouseType))
            {
                PerDataExtracter.TryParseHouseType2(strHouseType, ref data);
            }


            //楼层
            string strHouseFloor = string.Empty;

            if (CrawlHelper.TrySubString1(html, "所在楼层:", "</tr>", ref strHouseFloor))
            {
                PerDataExtracter.TryParseHouseFloor(strHouseFloor, ref data);
            }

            //区域
            string strArea = string.Empty;

            if (CrawlHelper.TrySubString1(context.Html, "所在区市:", "</tr>", ref strArea))
            {
                data.Wymc = CrawlHelper.ClearHTML(strArea);
            }
            // strArea is reused for several labels, but each field is assigned only inside its own
            // successful lookup, so a missing label leaves that field unset rather than copying an
            // earlier value.
            if (CrawlHelper.TrySubString1(context.Html, "所属商圈:", "</tr>", ref strArea))
            {
                data.CommName = CrawlHelper.ClearHTML(strArea);
            }

            //小区名称
            if (CrawlHelper.TrySubString1(context.Html, "小区名称:", "</tr>", ref strArea))
            {
                if (CrawlHelper.TrySubString1(strArea, "</td>", "</td>", ref strArea))
                {
                    data.AreaName = CrawlHelper.ClearHTML(strArea);
                }
            }

            //地址
            if (CrawlHelper.TrySubString1(context.Html, "物业地址:", "</tr>", ref strArea))
            {
                // The address is stripped of HTML and of "[", "查看地图" ("view map") and "]".
                data.Address = CrawlHelper.ClearHtmlAndStrings(strArea, "[", "查看地图", "]");
            }

            //联系人
            string strInfo = string.Empty;

            // Rent pages are matched on "联 系 人:" including the colon; sale pages are matched
            // without it, and the colon is stripped afterwards.
            if (data.DataType == HouseDataType.RentData)
            {
                if (CrawlHelper.TrySubString1(html, "联 系 人:", "</tr>", ref strInfo))
                {
                    data.CustomerData.Customer = CrawlHelper.ClearHTML(strInfo);
                }
            }
            else
            {
                if (CrawlHelper.TrySubString1(html, "联 系 人", "</tr>", ref strInfo))
                {
                    data.CustomerData.Customer = CrawlHelper.ClearHtmlAndStrings(strInfo, ":");
                }
            }


            #region 联系电话

            string strTelImage = string.Empty;

            if (CrawlHelper.TrySubString1(html, "联系电话:", "</tr>", ref strTelImage))
            {
                // The phone number is kept as an image reference. The text after "src=" up to the
                // next ">" is stored unchanged, so any quotes or later attributes in that span
                // remain in CustomerTelImgUrl.
                if (CrawlHelper.TrySubString1(strTelImage, "src=", ">", ref strTelImage))
                {
                    data.CustomerData.CustomerTelImgUrl = strTelImage;
                }
            }



            #endregion



            #region 需要WebBrowser加载源码才有如下数据


            if (context.IsBrowser)
            {
                //建筑年代
                string strAge = string.Empty;
                if (CrawlHelper.TrySubString1(html, "建筑年代:", "</tr>", ref strAge))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(strAge);
                }

                //朝向
                string strOri = string.Empty;
                if (CrawlHelper.TrySubString1(context.Html, "房屋朝向:", "</tr>", ref strOri))
                {
                    data.HouseOri = CrawlHelper.ClearHTML(strOri);
                }

                //装修程度
                string strFitmentType = string.Empty;
                if (CrawlHelper.TrySubString1(context.Html, "装修程度:", "</tr>", ref strFitmentType))
                {
                    data.FitmentType = CrawlHelper.ClearHTML(strFitmentType);
                }

                //房屋设施、周边设施
                string strHaves = string.Empty;

                if (CrawlHelper.TrySubString1(html, "房屋设施:", "</tr>", ref strHaves))
                {
                    strHaves = CrawlHelper.ClearHTML(strHaves);
                    // Facilities and surroundings both go into RentData.HouseHave whatever the
                    // data type. Split(',') keeps empty entries, so "A,B," adds "A", "B" and "".
                    data.RentData.HouseHave.AddRange(strHaves.Split(','));
                }
                if (CrawlHelper.TrySubString1(html, "周边设施:", "</tr>", ref strHaves))
                {
                    strHaves = CrawlHelper.ClearHTML(strHaves);
                    data.RentData.HouseHave.AddRange(strHaves.Split(','));
                }

                //备注
                string strContent = null;

                // Remarks run from the "备注" cell to the end of its table and are cleaned of HTML.
                if (CrawlHelper.TrySubString1(html, "备注</td>", "</table>", ref strContent))
                {
                    data.Content = CrawlHelper.ClearHTML(strContent);
                }


                //图片

                string strImgList = null;

                if (CrawlHelper.TrySubString1(html, "房源照片</td>", "</table>", ref strImgList))
                {
                    // Starting after the first "</tr>" skips the header row, and the remainder is
                    // parsed as its own HTML document.
                    if(CrawlHelper.TrySubString1(strImgList, "</tr>", "", ref strImgList))
                    {
                        // Any exception while parsing or adding pictures is swallowed; pictures
                        // added before it stay in data.
                        try
                        {
                            HtmlDocument htmlDoc = HtmlDocument.Create(strImgList);

                            foreach (HtmlElement imgHE in htmlDoc.GetElementsByTagName("img"))
                            {
                                HouseImage houseImage = PerDataExtracter.ParseHouseImageByImageHtmlElement(imgHE);
                                data.AddPictureByHouseImage(houseImage);
                            }
                        }
                        catch
                        {
                            //ignore it please
                        }
                    }
                }



            }


            #endregion

        }



    }
}
