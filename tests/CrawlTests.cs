using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HouseClient;
using HouseClient.WebInfoExtracter.Website;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each spider's crawl against the site stand-in: the listings of both list pages, the one
    /// whose time doesn't parse dropped, and the details that its detail parser filled.
    /// </summary>
    [Collection("sites")]
    public class CrawlTests
    {
        /// <summary>
        /// Each ends in a space so that appending a time such as "10:27" gives the same "yyyy-MM-dd
        /// HH:mm" text that AssertListings builds. Both are taken once, when the class is first
        /// used.
        /// </summary>
        private static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd ");
        private static readonly string Yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd ");

        /// <summary>
        /// A null keyword crawls the plain listing pages; a keyword such as "河西" crawls a search.
        /// The SpiderType names differ by spider: 租房 and 二手房, RentSpider and SellSpider, or Rent
        /// and Sell.
        /// </summary>
        private static List<RemindHouseInfo> Crawl(Func<SpiderKey, Spider> create, SpiderType type, string keyword = null)
        {
            return create(new SpiderKey(type, keyword)).Crawl();
        }

        /// <summary>
        /// Compares count and order, one line per listing: PageURL, Title and PublishTime as
        /// yyyy-MM-dd HH:mm. A date with no time therefore shows 00:00, as in ".../101.html
        /// 南门两室一厅精装出租 2013-05-03 00:00".
        /// </summary>
        private static void AssertListings(List<RemindHouseInfo> infos, params string[] expected)
        {
            Assert.Equal(expected, infos.Select(info => info.PageURL + " " + info.Title + " " + info.PublishTime.ToString("yyyy-MM-dd HH:mm")));
        }

        /// <summary>
        /// layout is Room/Hall/Toilet, as in "2/1/1", and floor/floors are ProFloor/FloorNum. texts
        /// must list Title, Wymc, AreaName, CommName, Address, Customer and CustomerTel in that
        /// order, with null where the field is expected unset.
        /// </summary>
        private static void AssertDetails(HouseData data, HouseDataType type, decimal price, string layout, int floor, int floors, params string[] texts)
        {
            Assert.Equal(type, data.DataType);
            Assert.Equal(price, data.Price);
            Assert.Equal(layout, data.Room + "/" + data.Hall + "/" + data.Toilet);
            Assert.Equal(floor + "/" + floors, data.HouseFloor.ProFloor + "/" + data.HouseFloor.FloorNum);
            Assert.Equal(texts, new[] { data.Title, data.Wymc, data.AreaName, data.CommName, data.Address, data.CustomerData.Customer, data.CustomerData.CustomerTel });
            Assert.Null(data.FitmentType);
            Assert.Empty(data.Pictures);
        }

        [Fact]
        public void F052360SpiderCrawlsRentAndSale()
        {
            List<RemindHouseInfo> infos = Crawl(key => new F052360Spider(key), SpiderType.租房);
            AssertListings(infos,
                "http://www.052360.com/post/fangwu/chuzu/101.html 南门两室一厅精装出租 2013-05-03 00:00",
                "http://www.052360.com/post/fangwu/chuzu/102.html 东塘单间合租 2013-05-02 18:30",
                "http://www.052360.com/post/fangwu/chuzu/103.html 河西三室整租 2013-04-30 00:00");
            AssertDetails(infos[0].Data, HouseDataType.Rent, 1500, "2/1/1", 5, 7, "南门两室一厅精装出租", "雨花区", null, "天心花园", "劳动路18号", "王先生", "13800000001");
            // Checked apart, since AssertDetails does not cover BuildArea.
            Assert.Equal(75, infos[0].Data.BuildArea);

            infos = Crawl(key => new F052360Spider(key), SpiderType.二手房);
            // The sale crawl is checked only by its listing URLs, in order, and by the data type
            // of the first listing.
            Assert.Equal(new[] { 201, 202, 203 }.Select(id => "http://www.052360.com/post/fangwu/chushou/" + id + ".html"), infos.Select(info => info.PageURL));
            Assert.Equal(HouseDataType.Sell, infos[0].Data.DataType);
        }

        [Fact]
        public void F0731fdcSpiderCrawlsRentAndSale()
        {
            List<RemindHouseInfo> infos = Crawl(key => new F0731fdcSpider(key), SpiderType.二手房);
            AssertListings(infos,
                "http://esf.0731fdc.com/sale/401.html 河西三室两厅精装房出售 " + Today + "10:27",
                "http://esf.0731fdc.com/sale/402.html 芙蓉路两室出售 2013-05-02 00:00",
                "http://esf.0731fdc.com/sale/403.html 星沙四室出售 " + Yesterday + "08:00");
            AssertDetails(infos[0].Data, HouseDataType.Sell, 85, "3/2/2", 12, 18, "河西三室两厅精装房出售", "岳麓区", null, "阳光小区", "银盆岭路6号", "陈先生", "13900000001");

            infos = Crawl(key => new F0731fdcSpider(key), SpiderType.租房);
            Assert.Equal(new[] { 301, 302, 303 }.Select(id => "http://esf.0731fdc.com/rent/" + id + ".html"), infos.Select(info => info.PageURL));
            Assert.Equal(HouseDataType.Rent, infos[0].Data.DataType);
        }

        /// <summary>
        /// The crawl runs on the thread pool and races a 60-second delay. WhenAny returns whichever
        /// finishes first, so Assert.Same fails the test instead of hanging it when the pager keeps
        /// leading back to the same page.
        /// </summary>
        [Fact]
        public async Task FdcHouseSpiderCrawlsRentAndSaleAndStopsAtAPagerThatLinksToItself()
        {
            Task<List<RemindHouseInfo>> crawl = Task.Run(() => Crawl(key => new FdcHouseSpider(key), SpiderType.RentSpider));
            Assert.Same(crawl, await Task.WhenAny(crawl, Task.Delay(TimeSpan.FromSeconds(60))));
            // The task has already finished here; awaiting it gives its list or rethrows what the
            // crawl threw.
            List<RemindHouseInfo> infos = await crawl;
            AssertListings(infos,
                "http://zufang.fdc.com.cn/zufang/detail_1.html 南门两室一厅精装出租 2013-05-03 00:00",
                "http://zufang.fdc.com.cn/zufang/detail_2.html 东塘单间合租 2013-05-02 00:00",
                "http://zufang.fdc.com.cn/zufang/detail_3.html 河西三室整租 2013-04-30 00:00");
            AssertDetails(infos[0].Data, HouseDataType.Rent, 1500, "2/1/1", 5, 7, "南门两室一厅精装出租", "雨花区", "天心", "天心花园", "天心花园-劳动路18号", "王先生", "13800000001");
            // The crawl leaves RentType at 0, while FdcSpiderForBrowser reads Whole from the same
            // page in BrowserTests.
            Assert.Equal(0, (int)infos[0].Data.RentData.RentType);

            infos = Crawl(key => new FdcHouseSpider(key), SpiderType.SellSpider);
            Assert.Equal(new[] { 4, 5, 6 }.Select(id => "http://oldhouse.fdc.com.cn/esf/detail_" + id + ".html"), infos.Select(info => info.PageURL));
            Assert.Equal(HouseDataType.Sell, infos[0].Data.DataType);
        }

        [Fact]
        public void InheHouseSpiderCrawlsRentAndSale()
        {
            List<RemindHouseInfo> infos = Crawl(key => new InheHouseSpider(key), SpiderType.RentSpider);
            AssertListings(infos,
                "http://esf.house.inhe.net/rent/501.html 南门两室一厅精装出租 2013-05-03 09:30",
                "http://esf.house.inhe.net/rent/502.html 东塘单间合租 " + Today + "08:15",
                "http://esf.house.inhe.net/rent/503.html 河西三室整租 " + Yesterday + "20:00");
            AssertDetails(infos[0].Data, HouseDataType.Rent, 1500, "2/1/1", 5, 7, "南门两室一厅精装出租", "雨花区", null, "天心花园", "劳动路18号", "王先生", "13800000001");

            infos = Crawl(key => new InheHouseSpider(key), SpiderType.SellSpider);
            Assert.Equal(new[] { 601, 602, 603 }.Select(id => "http://esf.house.inhe.net/" + id + ".html"), infos.Select(info => info.PageURL));
            Assert.Equal(HouseDataType.Sell, infos[0].Data.DataType);
        }

        [Fact]
        public void NhaiduSpiderCrawlsRentSaleAndAKeywordSearch()
        {
            List<RemindHouseInfo> infos = Crawl(key => new NhaiduSpider(key), SpiderType.RentSpider);
            AssertListings(infos,
                "http://house.nhaidu.com/renthouse/701.html 南门两室一厅精装出租 2013-05-03 00:00",
                "http://house.nhaidu.com/renthouse/702.html 东塘单间合租 2013-04-28 00:00",
                "http://house.nhaidu.com/renthouse/703.html 河西三室整租 2013-04-20 00:00");
            AssertDetails(infos[0].Data, HouseDataType.Rent, 1500, "2/1/1", 5, 7, "南门两室一厅精装出租", "雨花区", "天心花园", null, "劳动路18号", "王先生", "13800000001");

            infos = Crawl(key => new NhaiduSpider(key), SpiderType.SellSpider);
            Assert.Equal(new[] { 801, 802, 803 }.Select(id => "http://house.nhaidu.com/oldhouse/" + id + ".html"), infos.Select(info => info.PageURL));
            Assert.Equal(HouseDataType.Sell, infos[0].Data.DataType);

            // The search for 河西 gives just one listing, 703, whose title contains it.
            AssertListings(Crawl(key => new NhaiduSpider(key), SpiderType.RentSpider, "河西"),
                "http://house.nhaidu.com/renthouse/703.html 河西三室整租 2013-04-20 00:00");
        }

        [Fact]
        public void Wf777SpiderCrawlsRentSaleAndAKeywordSearch()
        {
            List<RemindHouseInfo> infos = Crawl(key => new Wf777Spider(key), SpiderType.Sell);
            AssertListings(infos,
                "http://www.wf777.com/house/chushou/1001.html 河西三室两厅精装房出售 2013-05-03 00:00",
                "http://www.wf777.com/house/chushou/1002.html 芙蓉路两室出售 2013-05-02 00:00",
                "http://www.wf777.com/house/chushou/1003.html 星沙四室出售 2013-04-30 00:00");
            AssertDetails(infos[0].Data, HouseDataType.Sell, 85, "3/2/2", 12, 18, "河西三室两厅精装房出售", "岳麓区", "阳光小区", "阳光", "银盆岭路6号", "未公开", "13900000001");

            infos = Crawl(key => new Wf777Spider(key), SpiderType.Rent);
            Assert.Equal(new[] { 901, 902, 903 }.Select(id => "http://www.wf777.com/house/chuzhu/" + id + ".html"), infos.Select(info => info.PageURL));
            Assert.Equal(HouseDataType.Rent, infos[0].Data.DataType);

            AssertListings(Crawl(key => new Wf777Spider(key), SpiderType.Sell, "河西"),
                "http://www.wf777.com/house/chushou/1001.html 河西三室两厅精装房出售 2013-05-03 00:00");
        }

        [Fact]
        public void FfwSpiderCrawlsRentSaleAndAKeywordSearch()
        {
            List<RemindHouseInfo> infos = Crawl(key => new FfwSpider(key), SpiderType.Rent);
            AssertListings(infos,
                "http://2s.ffw.com.cn/rent/1101.html 南门两室一厅精装出租 2013-05-03 00:00",
                "http://2s.ffw.com.cn/rent/1102.html 东塘单间合租 2013-05-02 00:00",
                "http://2s.ffw.com.cn/rent/1103.html 河西三室整租 2013-04-30 00:00");
            // The floor of this rent listing comes out as 0 of 7, and AreaName repeats Wymc.
            AssertDetails(infos[0].Data, HouseDataType.Rent, 1500, "2/1/1", 0, 7, "南门两室一厅精装出租", "雨花区", "雨花区", "天心,天心花园", "劳动路18号", "王先生", "13800000001");

            infos = Crawl(key => new FfwSpider(key), SpiderType.Sell);
            Assert.Equal(new[] { 1201, 1202, 1203 }.Select(id => "http://2s.ffw.com.cn/sale/" + id + ".html"), infos.Select(info => info.PageURL));
            // For this sale crawl, only the URLs, Wymc and CommName are checked; CommName joins
            // two names with a comma.
            Assert.Equal(new[] { "岳麓区", "阳光,阳光小区" }, new[] { infos[0].Data.Wymc, infos[0].Data.CommName });

            AssertListings(Crawl(key => new FfwSpider(key), SpiderType.Rent, "河西"),
                "http://2s.ffw.com.cn/rent/1103.html 河西三室整租 2013-04-30 00:00");
        }

        [Fact]
        public void FfwSpiderFindsNothingWhenTheSearchHasNoResults()
        {
            // A search with no results gives an empty list, not an error or null.
            Assert.Empty(Crawl(key => new FfwSpider(key), SpiderType.Sell, "别墅"));
        }
    }
}
