/*
 * Parses a detail page of another property site, read as GB2312, into a HouseData for both sale
 * and rent ads. The browser overrides wrap the page in a CollectContext and call the static
 * GetData with this object as the target. Ad type and location come from the breadcrumb block
 * marked "loc", listing fields from the block between show_list and show_r, and contacts from the
 * whole page. Fitment, orientation, age, description and images, the images taken from a script
 * snippet, are read only for browser contexts.
 */
using System;
using System.Text;
using HouseClient;
using System.Web;
using System.IO;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 温州房产网(同在房地网)
    /// 其余里岳新房产网浏览器解析
    /// </summary>
    public class FfwSpiderForBrowser : HouseData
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
            CollectContext context = new CollectContext(browser,
                System.Text.Encoding.GetEncoding("gb2312"));

            GetData(context, this);
        }

        /// <summary>
        /// 获取详情页中所有信息
        /// </summary>
        public static void GetData(CollectContext context,HouseData data)
        {
            // strTemp holds the breadcrumb. If it is missing, DataType keeps its prior value, and
            // that value also steers communityIndex below.
            var strTemp = string.Empty;
            //租售类型
            if (CrawlHelper.TrySubString1(context.Html, "\"loc\"", "</div>", ref strTemp))
            {
                if (strTemp.Contains("租房"))
                {
                    data.DataType = HouseDataType.Rent;
                }
                else
                {
                    data.DataType = HouseDataType.Sell;
                }
            }

            //房源标题
            string strTitle = string.Empty;
            // The title is the text of the first font tag on the page, taken after its opening ">"
            // and up to the next "<".
            if (CrawlHelper.TrySubString1(context.Html, "<font", "<", ref strTitle))
            {
                if (CrawlHelper.TrySubString1(strTitle, ">", "", ref strTitle))
                {
                    data.Title = strTitle;
                }
            }

            string strOtherInfo = string.Empty;
            // If the block markers are missing, strOtherInfo stays empty and every lookup in it
            // below fails.
            CrawlHelper.TrySubString1(context.Html, "\"show_list\"", "\"show_r\"", ref strOtherInfo);

            /////添加出租信息的基本数据界定
            
            //租金
            string strPrice = string.Empty;
            if (CrawlHelper.TrySubString1(strOtherInfo, "金：", "</font>", ref strPrice))
            {
                PerDataExtracter.TryParsePrice(strPrice, ref data);
            }

            // This check runs whether or not the rent label matched, so when both labels are found
            // the sale-price parse runs last.
            if (CrawlHelper.TrySubString1(strOtherInfo, "价：", "</font>", ref strPrice))
            {
                PerDataExtracter.TryParsePrice(strPrice, ref data);
            }
            ///户型
            string strHouseType = string.Empty;
            // These fields end at the next "<", so only the plain text right after each label is
            // taken.
            if (CrawlHelper.TrySubString1(strOtherInfo, "型：", "<", ref strHouseType))
            {
                PerDataExtracter.TryParseHouseType1(strHouseType, ref data);
            }
            // 面积
            string strBuildArea = string.Empty;
            if (CrawlHelper.TrySubString1(strOtherInfo, "积：", "<", ref strBuildArea))
            {
                PerDataExtracter.TryParseBuildArea(strBuildArea, ref data);
            }
            //楼层
            string strHouseFloor = string.Empty;
            if (CrawlHelper.TrySubString1(strOtherInfo, "楼层：", "<", ref strHouseFloor))
            {
                // The floor must be a plain integer. Text such as "5/18" fails TryParse, which
                // sets FloorNum to 0.
                int.TryParse(strHouseFloor, out data.HouseFloor.FloorNum);
            }
            //区域信息  小区名称
            string strArea = string.Empty;
            // Rent breadcrumbs place the district one step later than sale breadcrumbs, so the
            // start index is 2 for rent and 1 for sale.
            int communityIndex = data.DataType == HouseDataType.Rent ? 2 : 1;
            if (CrawlHelper.TrySubString1(context.Html, "\"loc\"", "</div>", ref strArea))
            {
                if (CrawlHelper.TrySubString1(strArea, ">", "", ref strArea))
                {
                     //租房或者二手房的信息的index值不一样
                    strArea = CrawlHelper.ClearHtmlAndStrings(strArea, "租房", "二手房");

                    // The ad-type words have been cleared, so splitting on ">" leaves the trail
                    // parts. A rent trail [p0,p1,p2,p3,p4] gives Wymc p2 and CommName "p3,p4", and
                    // a sale trail uses parts 1 to 3. Missing parts leave the fields as they were.
                    string[] strArray = strArea.Split('>');
                    if (strArray.Length > communityIndex)data.Wymc = strArray[communityIndex];//区域名称
                    communityIndex++;
                    if (strArray.Length > communityIndex)data.CommName = strArray[communityIndex];//小区名称 
                    communityIndex++;
                    if (strArray.Length > communityIndex)data.CommName += "," + strArray[communityIndex];//小区名称                     
                }
            }
            //租售区域
            if(CrawlHelper.TrySubString1(strOtherInfo, "区：", "<", ref strArea))
            {
                strArea = CrawlHelper.ClearHTML(strArea);
                // A bracketed suffix is cut off, so "Area[…]" becomes "Area".
                if(strArea.Contains("["))
                    CrawlHelper.TrySubString1(strArea, "", "[", ref strArea);

                data.AreaName = strArea;
            }
           
            //地址
            if (CrawlHelper.TrySubString1(strOtherInfo, "址：", "<", ref strArea))
            {
                data.Address = CrawlHelper.ClearHTML(strArea);
            }

            //联系人  //东：
            string strRealtor = string.Empty;
            // The landlord label is tried first and the agent label second, and only the first one
            // found sets Customer.
            if (CrawlHelper.TrySubString1(context.Html,"东：", "</li>", ref strRealtor))
            {
                data.CustomerData.Customer = CrawlHelper.ClearHTML(strRealtor);  
            }
            else if(CrawlHelper.TrySubString1(context.Html, "经纪人：", "</li>", ref strRealtor))
            {
                data.CustomerData.Customer = CrawlHelper.ClearHTML(strRealtor);  
            }

            //联系电话  手机：  机：
            string strRealTel = string.Empty;
            // The label is matched only by its last character plus the colon, so both the mobile
            // label and the plain phone label hit it.
            if (CrawlHelper.TrySubString1(context.Html, "机：", "</li>", ref strRealTel))
            {
                data.CustomerData.CustomerTel = CrawlHelper.ClearHTML(strRealTel);
            }

            if (context.IsBrowser)
            {
                //装修程度
                string strFitMent = string.Empty;
                if (CrawlHelper.TrySubString1(strOtherInfo, "装修：", "<", ref strFitMent))
                {
                    data.FitmentType = strFitMent;
                }
                //房屋朝向
                string strOri = string.Empty;
                if (CrawlHelper.TrySubString1(strOtherInfo, "朝向：", "<", ref strOri))
                {
                    data.HouseOri = CrawlHelper.ClearHTML(strOri);
                }
                //房屋房龄
                string strHouseage = string.Empty;
                if (CrawlHelper.TrySubString1(strOtherInfo, "房龄：", "<", ref strHouseage))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(strHouseage);
                }

                //房屋描述
                HtmlElement demoTag = null;
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.属性, "div", "fy_info", ref demoTag))
                {
                    data.Content = demoTag.HTML; 
                }

                //房屋图片，从js中拿
                string strImageHtml = string.Empty;
                // Pictures are inserted by script, so the HTML string passed to append is cut out
                // and parsed as its own document. Each img in that document becomes one picture.
                if(CrawlHelper.TrySubString1(context.Html, "$('#imgctrl')", "')", ref strImageHtml))
                {
                    if(CrawlHelper.TrySubString1(strImageHtml, ".append('", "", ref strImageHtml))
                    {
                        // Parse errors are logged and swallowed, so a bad snippet loses only the
                        // pictures and keeps the fields already set.
                        try
                        {
                            var imgHtmlDoc = HtmlDocument.Create(strImageHtml);
                            if (imgHtmlDoc != null)
                            {
                                var imgNodes = imgHtmlDoc.GetElementsByTagName("img");
                                if (imgNodes != null)
                                {
                                    foreach (HtmlElement imgNode in imgNodes)
                                    {
                                        var image = PerDataExtracter.ParseHouseImageByImageHtmlElement(imgNode);
                                        data.AddPictureByHouseImage(image);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            RemindLogManager.Error("FfwSpiderForBrowser.get img", ex);
                        }                        
                    }
                }

            }
            
        }
    }
}
