/*
 * Checks each site's browser-driven parser by loading one listing page in a WinForms WebBrowser
 * and flattening what the parser filled into a single string. Collect runs a form holding the
 * browser on its own STA thread. The form's Load starts navigation, and DocumentCompleted runs
 * GetRentData or GetSellData on the given HouseData and then closes the form, which ends
 * Application.Run and lets the thread finish. An exception on that thread is kept and asserted
 * null after the join. Sharing the "sites" collection with CrawlTests keeps xUnit from running the
 * two classes in parallel.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using HouseClient;
using HouseClient.WebInfoExtracter.Website;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each parser fills itself from a listing shown in a WinForms WebBrowser, as the client calls
    /// it once the page is loaded (the stand-in engine of stubs/mono-webkit loads it).
    /// </summary>
    [Collection("sites")]
    public class BrowserTests
    {
        /// <summary>
        /// Runs once, before Collect is first called, so every WebBrowser these tests create is
        /// made with the engine variable already set.
        /// </summary>
        static BrowserTests()
        {
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", "webkit");
        }

        /// <summary>
        /// data is the parser under test: it is filled in place on the worker thread and read back
        /// here once that thread has ended. rent picks GetRentData over GetSellData.
        /// </summary>
        private static string Collect(HouseData data, bool rent, string url)
        {
            Exception error = null;
            // WinForms controls need a single-threaded apartment thread that pumps messages, so
            // the form and browser are built and run on a fresh STA thread rather than on the
            // test's thread.
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (Form form = new Form())
                    using (WebBrowser browser = new WebBrowser())
                    {
                        form.Controls.Add(browser);
                        // Runs once the page has loaded. Closing the form here is what ends
                        // Application.Run below, so a page that never completes keeps the thread
                        // alive until the join times out.
                        browser.DocumentCompleted += delegate
                        {
                            if (rent)
                            {
                                data.GetRentData(browser);
                            }
                            else
                            {
                                data.GetSellData(browser);
                            }
                            form.Close();
                        };
                        // Navigation waits for Load so that the form and its browser control exist
                        // and the message loop is running when the request starts.
                        form.Load += delegate { browser.Navigate(url); };
                        Application.Run(form);
                    }
                }
                catch (Exception exception)
                {
                    // Kept and checked after the join, because an exception thrown on this thread
                    // would not by itself fail the test.
                    error = exception;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Waits at most 60 seconds; false means DocumentCompleted never closed the form.
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the page never completed");
            Assert.Null(error);
            // The fields are joined in a fixed order with " | ", so a null or empty field leaves
            // nothing between two separators. The layout is written Room-Hall-Toilet, as in
            // "2-1-1", and the floor as ProFloor/FloorNum, as in "5/7". HouseHave items and
            // picture URLs are joined by commas.
            return string.Join(" | ", data.DataType == HouseDataType.Rent ? "Rent" : "Sell", data.Title, data.Wymc, data.AreaName, data.CommName, data.Address,
                data.CustomerData.Customer, data.CustomerData.CustomerTel, data.CustomerData.CustomerTelImgUrl,
                data.Price, data.BuildArea, data.Room + "-" + data.Hall + "-" + data.Toilet, data.HouseFloor.ProFloor + "/" + data.HouseFloor.FloorNum,
                data.FitmentType, data.HouseOri, data.HouseAge, data.RentData.RentType, string.Join(",", data.RentData.HouseHave), data.Content,
                string.Join(",", data.Pictures.Select(picture => picture.Image)));
        }

        [Fact]
        public void FdcSpiderForBrowserReadsARentPage()
        {
            // Address here is the community and the street joined by a hyphen, and Wymc holds a
            // district distinct from AreaName.
            Assert.Equal("Rent | 南门两室一厅精装出租 | 雨花区 | 天心 | 天心花园 | 天心花园-劳动路18号 | 王先生 | 13800000001 |  | 1500 | 75 | 2-1-1 | 5/7"
                + " | 精装修 | 南北 | 2008 | Whole | 空调,热水器,宽带 | <p>交通方便，拎包入住。</p> | http://img.fdc.com.cn/101-1.jpg,http://img.fdc.com.cn/101-2.jpg",
                Collect(new FdcSpiderForBrowser(), true, "http://zufang.fdc.com.cn/zufang/detail_1.html"));
        }

        [Fact]
        public void FfwSpiderForBrowserReadsASalePage()
        {
            // CommName joins two names with a comma, Wymc repeats AreaName, and the floor comes
            // out as 0 of 18.
            Assert.Equal("Sell | 河西三室两厅精装房出售 | 岳麓区 | 岳麓区 | 阳光,阳光小区 | 银盆岭路6号 | 陈先生 | 13900000001 |  | 85 | 120.5 | 3-2-2 | 0/18"
                + " | 精装修 |  | 2010 | 0 |  | 满五唯一。 | http://img.ffw.com.cn/201-1.jpg,http://img.ffw.com.cn/201-2.jpg",
                Collect(new FfwSpiderForBrowser(), false, "http://2s.ffw.com.cn/sale/1201.html"));
        }

        [Fact]
        public void NhaiduSpiderForBrowserReadsARentPage()
        {
            // The expected content ends with a </div> tag, so this parser's text is compared with
            // that markup still in it.
            Assert.Equal("Rent | 南门两室一厅精装出租 | 雨花区 | 天心花园 |  | 劳动路18号 | 王先生 | 13800000001 |  | 1500 | 75 | 2-1-1 | 5/7"
                + " | 精装修 | 南北 | 2008 | 0 |  | 交通方便，拎包入住。</div> | http://house.nhaidu.com/attachment/101-1.jpg,http://house.nhaidu.com/attachment/101-2.jpg",
                Collect(new NhaiduSpiderForBrowser(), true, "http://house.nhaidu.com/renthouse/701.html"));
        }

        [Fact]
        public void Wf777SpiderForBrowserReadsASalePage()
        {
            Assert.Equal("Sell | 河西三室两厅精装房出售 | 岳麓区 | 阳光小区 | 阳光 | 银盆岭路6号 | 未公开 | 13900000001 |  | 85 | 120.5 | 3-2-2 | 12/18"
                + " | 精装修 |  | 2010 | 0 |  | 满五唯一。 | http://www.wf777.com/upload/201-1.jpg,http://www.wf777.com/upload/201-2.jpg",
                Collect(new Wf777SpiderForBrowser(), false, "http://www.wf777.com/house/chushou/1001.html"));
        }

        [Fact]
        public void F052360SpiderForBrowserReadsARentPage()
        {
            Assert.Equal("Rent | 南门两室一厅精装出租 | 雨花区 |  | 天心花园 | 劳动路18号 | 王先生 | 13800000001 |  | 1500 | 75 | 2-1-1 | 5/7"
                + " | 精装修 | 南北 | 2008 | Whole | 空调,热水器,宽带 | 交通方便，拎包入住。 | http://www.052360.com/upload/101-1.jpg,http://www.052360.com/upload/101-2.jpg",
                Collect(new F052360SpiderForBrowser(), true, "http://www.052360.com/post/fangwu/chuzu/101.html"));
        }

        [Fact]
        public void F0731fdcSpiderForBrowserReadsASalePage()
        {
            Assert.Equal("Sell | 河西三室两厅精装房出售 | 岳麓区 |  | 阳光小区 | 银盆岭路6号 | 陈先生 | 13900000001 |  | 85 | 120.5 | 3-2-2 | 12/18"
                + " | 精装修 |  | 2010 | Share | 车位,电梯 | 满五唯一。 | http://esf.0731fdc.com/pic/201-1.jpg,http://esf.0731fdc.com/pic/201-2.jpg",
                Collect(new F0731fdcSpiderForBrowser(), false, "http://esf.0731fdc.com/sale/401.html"));
        }

        [Fact]
        public void InheSpiderForBrowserReadsARentPage()
        {
            Assert.Equal("Rent | 东塘单间合租 | 天心区 |  | 东塘小区 | 韶山路9号 | 李女士 | 13800000002 |  | 600 | 20 | 1-1-1 | 3/6"
                + " | 简装修 | 朝南 | 1999 | Share | 床 | 限女生。 | http://esf.house.inhe.net/upfile/102-1.jpg",
                Collect(new InheSpiderForBrowser(), true, "http://esf.house.inhe.net/rent/502.html"));
        }

        [Fact]
        public void NdfdcSpiderForBrowserReadsARentPage()
        {
            Assert.Equal("Rent | 南门两室一厅精装出租 | 雨花区 | 天心花园 |  | 劳动路18号 | 王先生 | 13800000001 |  | 1500 | 75 | 2-1-1 | 5/7"
                + " | 精装修 | 南北 | 0 | Whole | 空调,热水器,宽带 | 交通方便，拎包入住。 | http://www.ndfdc.com/upload/101-1.jpg,http://www.ndfdc.com/upload/101-2.jpg",
                Collect(new NdfdcSpiderForBrowser(), true, "http://www.ndfdc.com/rent/101.html"));
        }

        [Fact]
        public void QingdaonewsSpiderForBrowserReadsASalePage()
        {
            // CustomerTel is empty and CustomerTelImgUrl carries a .gif URL under /tel/ instead.
            Assert.Equal("Sell | 河西三室两厅精装房出售 | 岳麓区 | 阳光小区 | 阳光 | 银盆岭路6号 | 陈先生 |  | http://house.qingdaonews.com/tel/201.gif | 85 | 120.5 | 3-2-2 | 12/18"
                + " | 精装修 |  | 2010 | 0 | 车位,电梯,超市,公交 | 满五唯一。 | http://house.qingdaonews.com/photo/201-1.jpg,http://house.qingdaonews.com/photo/201-2.jpg",
                Collect(new QingdaonewsSpiderForBrowser(), false, "http://house.qingdaonews.com/chushou/201.html"));
        }

        [Fact]
        public void Zp365SpiderForBrowserReadsARentPage()
        {
            Assert.Equal("Rent | 南门两室一厅精装出租 |  | 天心 | 天心花园 | 劳动路18号 | 王先生 | 13800000001 |  | 1500 | 75 | 2-1-1 | 5/7"
                + " | 精装修 | 南北 | 2008 | 0 |  | 交通方便，拎包入住。 | http://img.zp365.com/101-1.jpg,http://img.zp365.com/101-2.jpg",
                Collect(new Zp365SpiderForBrowser(), true, "http://www.zp365.com/rent/101.html"));
        }

        [Fact]
        public void WfinfoSpiderForBrowserReadsASalePageAndOnlyThePicturesOfTheListing()
        {
            Assert.Equal("Sell | 河西三室两厅精装房出售 | 岳麓区 | 阳光小区 |  | 银盆岭路6号 | 陈先生 | 13900000001 |  | 85 | 120.5 | 3-2-2 | 12/18"
                + " | 精装修 |  | 2010 | 0 |  | 满五唯一。 | http://house.wfinfo.cn/upload/201-1.jpg,http://house.wfinfo.cn/upload/201-2.jpg",
                Collect(new WfinfoSpiderForBrowser(), false, "http://house.wfinfo.cn/chushou/201.html"));
        }

        [Fact]
        public void GuilinlifeSpiderForBrowserReadsASalePageAndDropsPicturesOfOtherSites()
        {
            // Only the two img.guilinlife.com picture URLs are expected.
            Assert.Equal("Sell | 河西三室两厅精装房出售 | 岳麓区 | 阳光小区 |  | 银盆岭路6号 | 陈先生 |  | http://house.guilinlife.com/tel/201.gif | 85 | 120.5 | 3-2-2 | 12/18"
                + " | 精装修 |  | 2010 | 0 |  | 满五唯一。 | http://img.guilinlife.com/201-1.jpg,http://img.guilinlife.com/201-2.jpg",
                Collect(new GuilinlifeSpiderForBrowser(), false, "http://house.guilinlife.com/sale/201.html"));
        }

        [Fact]
        public void ZzfcwSpiderForBrowserReadsARentPage()
        {
            // Only the fields up to the layout carry values. The floor is expected as 0/0, and the
            // fitment, orientation, content and pictures are expected empty, with zero for the
            // year and rent type.
            Assert.Equal("Rent | 南门两室一厅精装出租 | 雨花区 | 天心花园 |  | 劳动路18号 | 王先生 | 13800000001 |  | 1500 | 75 | 2-1-1 | 0/0"
                + " |  |  | 0 | 0 |  |  | ",
                Collect(new ZzfcwSpiderForBrowser(), true, "http://www.zzfcw.com/rent/101.html"));
        }
    }
}
