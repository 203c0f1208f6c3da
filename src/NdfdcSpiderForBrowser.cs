/*
 * Parses a detail page of a third property site, read as GB2312, into a HouseData for sale and
 * rent ads. The browser overrides wrap the page in a CollectContext and call the static GetData
 * with this object as the target. Ad type comes from a rent logo image name anywhere in the page.
 * Listing fields come from the block between house_info and de_pople, and location and contacts
 * from the whole page. Rent type, fitment, orientation, facilities, description and images are
 * read only for browser contexts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using HouseClient;
using System.Web;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 温岭南德房地网，
    /// </summary>
    public class NdfdcSpiderForBrowser : HouseData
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

            CollectContext context = new CollectContext(browser, Encoding.GetEncoding("gb2312"));

            GetData(context, this);
        }

        /// <summary>
        /// 获取详情页中所有信息
        /// </summary>
        public static void GetData(CollectContext context, HouseData data)
        {
            // 租售类型
            if (context.Html.Contains("zflogo.jpg"))
            {
                // A page that shows the rent logo image anywhere is a rent ad, and any other page
                // is taken as a sale.
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            //房源标题
            string strTitle = string.Empty;
            if (CrawlHelper.TrySubString1(context.Html, "\"pLR10\"", "</h1>", ref strTitle))
            {
                if (CrawlHelper.TrySubString1(strTitle, "<h1>", "", ref strTitle))
                {
                    data.Title = CrawlHelper.ClearHTML(strTitle);
                }
            }

            /////添加出租信息的基本整体数据界定
            string strOtherInfo = string.Empty;
            // If the markers are missing, strOtherInfo stays empty and the price, area, type,
            // floor, fitment, orientation and facility lookups all fail.
            CrawlHelper.TrySubString1(context.Html, "\"house_info\"", "\"de_pople\"", ref strOtherInfo);

            //租金、面积、户型、楼层
            string strPrice = string.Empty;
            // The rent price label is tried first and the sale price label only if it is absent.
            if (CrawlHelper.TrySubString1(strOtherInfo, "租金：", "</span>", ref strPrice))
            {
                PerDataExtracter.TryParsePrice(strPrice, ref data);
            }
            else if (CrawlHelper.TrySubString1(strOtherInfo, "售价：", "</span>", ref strPrice))
            {
                PerDataExtracter.TryParsePrice(strPrice, ref data);
            }

            string strBuildArea = string.Empty;
            // The area value runs up to the house-type label, so any markup between the two cells
            // reaches TryParseBuildArea with it.
            if (CrawlHelper.TrySubString1(strOtherInfo, "面积：", "户型", ref strBuildArea))
            {
                PerDataExtracter.TryParseBuildArea(strBuildArea, ref data);
            }

            ///户型
            string strHouseType = string.Empty;
            if (CrawlHelper.TrySubString1(strOtherInfo, "户型：", "</tr>", ref strHouseType))
            {
                PerDataExtracter.TryParseHouseType1(strHouseType, ref data);
            }

            //楼层
            string strHouseFloor = string.Empty;
            if (CrawlHelper.TrySubString1(strOtherInfo, "楼层：", "</tr>", ref strHouseFloor))
            {
                PerDataExtracter.TryParseHouseFloor(strHouseFloor, ref data);

            }

            //区域信息
            string strWymc = string.Empty;
            // The district text is cut before the type label and stripped of HTML.
            if (CrawlHelper.TrySubString1(context.Html, "区域：", "类型", ref strWymc))
            {
                data.Wymc = CrawlHelper.ClearHTML(strWymc);  
            }

            string strCommunity = string.Empty;
            if (CrawlHelper.TrySubString1(context.Html, "小区：", "</tr>", ref strCommunity))
            {
                // Everything from the first ASCII "(" onward is dropped. Note that the community
                // name is stored in AreaName, not CommName.
                if (strCommunity.Contains("("))
                {
                    CrawlHelper.TrySubString1(strCommunity, "", "(", ref strCommunity);
                }
                data.AreaName = CrawlHelper.ClearHTML(strCommunity);  
            }

            string strAddress = string.Empty;
            if (CrawlHelper.TrySubString1(context.Html, "地址：", "</tr>", ref strAddress))
            {
                // The map link label is removed along with the HTML.
                strAddress = CrawlHelper.ClearHtmlAndStrings(strAddress, "(地图)");

                data.Address = strAddress;
            }


            // 经纪人 联系方式
            string strAgent = string.Empty;
            // Name and phone are searched only inside the agent block, which ends at the clearfix
            // class, so matching labels elsewhere on the page are ignored.
            if (CrawlHelper.TrySubString1(context.Html, "\"de_pople\"", "\"clearfix", ref strAgent))
            {
                string strAgentName = string.Empty;
                if (CrawlHelper.TrySubString1(strAgent, "姓名：", "</li>", ref strAgentName))
                {
                    data.CustomerData.Customer = CrawlHelper.ClearHTML(strAgentName);  
                }

                 string strAgentTel = string.Empty;
                if (CrawlHelper.TrySubString1(strAgent, "电话：", "</li>", ref strAgentTel))
                {
                    data.CustomerData.CustomerTel = CrawlHelper.ClearHTML(strAgentTel);  
                }
            }



            //浏览器特有解析
            if (context.IsBrowser)
            {
                //租赁方式
                if (strOtherInfo.Contains("整租"))
                    data.RentData.RentType = RentType.Whole;

                //装修程度
                string strRoom = string.Empty;
                // Fitment text runs up to the floor label. RentType above is set to Whole only
                // when the whole-rent word appears, and otherwise keeps its prior value.
                if (CrawlHelper.TrySubString1(strOtherInfo, "装修：", "楼层", ref strRoom))
                {
                    data.FitmentType = CrawlHelper.ClearHTML(strRoom);  
                }

                //房屋朝向
                string strHouseOri = string.Empty;
                if (CrawlHelper.TrySubString1(strOtherInfo, "朝向：", "</tr>", ref strHouseOri))
                {
                    data.HouseOri = CrawlHelper.ClearHTML(strHouseOri);  
                   
                }

                //配套设施
                string strHouseHave = string.Empty;
                if (CrawlHelper.TrySubString1(strOtherInfo, "配套：", "</tr>", ref strHouseHave))
                {
                    // Facilities are space-separated words, and each word becomes its own
                    // HouseHave entry with empty entries dropped.
                    data.RentData.HouseHave.AddRange(strHouseHave.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                }

                
                //房屋描述、看房日期
                string strContent = null;
                // Content is the text after the description div's opening tag up to its first
                // "</div>", with HTML stripped, so a nested div ends it there.
                if (CrawlHelper.TrySubString1(context.Html, "\"FangyuanCon imageauto\"", "</div>", ref strContent))
                {
                    if(CrawlHelper.TrySubString1(strContent, ">", "", ref strContent))
                        data.Content = CrawlHelper.ClearHTML(strContent);
                }

                //图片的获取
                HtmlElement elementImage = null;
                // Pictures come from the same description div, with each img element converted and
                // added in document order.
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.属性, "div", "FangyuanCon imageauto", ref elementImage))
                {
                    foreach (HtmlElement imageNode in elementImage.GetElementsByTagName("img"))
                    {
                        data.AddPictureByHouseImage(PerDataExtracter.ParseHouseImageByImageHtmlElement(imageNode));
                    }
                }
            }
        }
    }
}
