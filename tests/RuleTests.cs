/*
 * Tests the CrawlHelper string cutting and HTML cleaning, and the PerDataExtracter parsers for
 * publish time, price, area, room counts, floor and building year. Each TryParse method returns a
 * bool and writes into a ref RemindHouseInfo or HouseData, so most tests check both the return
 * value and the field it sets. Failing inputs are run after successful ones, which shows that a
 * false return leaves the earlier value in place. Expected dates that have no year, or that are
 * relative, are built from DateTime.Today.
 */
using System;
using HouseClient;
using Xunit;

namespace Tests
{
    public class CrawlHelperTests
    {
        [Fact]
        public void TrySubString1CutsBetweenMarkersAndLeavesTheResultWhenOneIsMissing()
        {
            // The result starts as "kept", so the failing calls below can show that a false return
            // never overwrites the ref argument.
            string result = "kept";
            // The cut runs from the first "[" to the first "]" after it, giving "b" rather than
            // "b]c[d".
            Assert.True(CrawlHelper.TrySubString1("a[b]c[d]", "[", "]", ref result));
            Assert.Equal("b", result);
            // An empty start marker cuts from the beginning of the text, so "a[b]c" up to "["
            // gives "a". An empty end marker, on the next pair of lines, runs to the end and gives
            // "c".
            Assert.True(CrawlHelper.TrySubString1("a[b]c", "", "[", ref result));
            Assert.Equal("a", result);
            Assert.True(CrawlHelper.TrySubString1("a[b]c", "]", "", ref result));
            Assert.Equal("c", result);

            result = "kept";
            // A missing end marker, a missing start marker and null text all return false, and the
            // final assert shows that none of them touched result.
            Assert.False(CrawlHelper.TrySubString1("a[b", "[", "]", ref result));
            Assert.False(CrawlHelper.TrySubString1("ab]", "[", "]", ref result));
            Assert.False(CrawlHelper.TrySubString1(null, "[", "]", ref result));
            Assert.Equal("kept", result);
        }

        [Fact]
        public void TrySubString3StartsFromTheLastStartBeforeTheEnd()
        {
            string result = "kept";
            // Working back from "更新", the nearest "[" is the one before the date, so "[整租]" is
            // skipped. The cut keeps its trailing space, and the later "[x]" plays no part.
            Assert.True(CrawlHelper.TrySubString3("<a>[整租]标题</a> [2013-05-03 更新] [x]", "[", "更新", ref result));
            Assert.Equal("2013-05-03 ", result);
            // With no end marker the call fails, and result keeps the cut from the previous call.
            Assert.False(CrawlHelper.TrySubString3("[2013-05-03", "[", "更新", ref result));
            Assert.Equal("2013-05-03 ", result);
        }

        [Fact]
        public void ClearHtmlStripsTagsDecodesEntitiesAndTrims()
        {
            // The tags are removed, &nbsp; becomes a space, &amp; becomes "&", and the outer space
            // and CRLF are trimmed.
            Assert.Equal("3室 2厅 & 1卫", CrawlHelper.ClearHTML(" <td><b>3室</b>&nbsp;2厅 &amp; 1卫</td>\r\n"));
            // After the tags are stripped, each listed string is removed, which leaves only the
            // name.
            Assert.Equal("张三", CrawlHelper.ClearHtmlAndStrings("<a>张三(房东)</a>", "(", "房东", ")", null));
        }
    }

    public class PerDataExtracterTests
    {
        [Theory]
        [InlineData("2013-05-03", 2013, 5, 3, 0, 0)]
        [InlineData("<span>2013-5-3 10:27</span>", 2013, 5, 3, 10, 27)]
        public void TryParseTimeReadsFullDates(string text, int year, int month, int day, int hour, int minute)
        {
            RemindHouseInfo info = new RemindHouseInfo(null);
            Assert.True(PerDataExtracter.TryParseTime(text, ref info));
            Assert.Equal(new DateTime(year, month, day, hour, minute, 0), info.PublishTime);
        }

        [Fact]
        public void TryParseTimeReadsDatesWithoutYearAndRelativeDays()
        {
            RemindHouseInfo info = new RemindHouseInfo(null);
            Assert.True(PerDataExtracter.TryParseTime("05-03", ref info));
            // A date with no year is placed in the current year.
            Assert.Equal(new DateTime(DateTime.Today.Year, 5, 3), info.PublishTime);
            Assert.True(PerDataExtracter.TryParseTime("今天 10:27", ref info));
            // The given hour and minute are added to today's midnight.
            Assert.Equal(DateTime.Today.AddHours(10).AddMinutes(27), info.PublishTime);
            Assert.True(PerDataExtracter.TryParseTime("昨天", ref info));
            Assert.Equal(DateTime.Today.AddDays(-1), info.PublishTime);
            Assert.True(PerDataExtracter.TryParseTime("前天", ref info));
            Assert.Equal(DateTime.Today.AddDays(-2), info.PublishTime);
        }

        [Theory]
        [InlineData("刚刚")]
        [InlineData("2013-13-40")]
        public void TryParseTimeRefusesTextWithoutAValidTime(string text)
        {
            RemindHouseInfo info = new RemindHouseInfo(null);
            Assert.False(PerDataExtracter.TryParseTime(text, ref info));
            // On failure, PublishTime stays at default(DateTime).
            Assert.Equal(default(DateTime), info.PublishTime);
        }

        [Fact]
        public void PriceAndAreaTakeTheFirstNumber()
        {
            HouseData data = new HouseData();
            // Only the first number counts: the "2" after the unit is ignored.
            Assert.True(PerDataExtracter.TryParsePrice("<em>1500</em>(元/月) 2", ref data));
            Assert.True(PerDataExtracter.TryParseBuildArea(" 89.5m²", ref data));
            Assert.False(PerDataExtracter.TryParsePrice("面议", ref data));
            Assert.False(PerDataExtracter.TryParseBuildArea("<b>未知</b>", ref data));
            // The refused inputs did not overwrite anything, so the values come from the first two
            // calls.
            Assert.Equal(1500m, data.Price);
            Assert.Equal(89.5m, data.BuildArea);
        }

        [Fact]
        public void HouseTypesReadDigitsAndChineseNumerals()
        {
            HouseData data = new HouseData();
            Assert.True(PerDataExtracter.TryParseHouseType1("3室2厅1卫", ref data));
            Assert.Equal(new[] { 3, 2, 1 }, new[] { data.Room, data.Hall, data.Toilet });
            Assert.True(PerDataExtracter.TryParseHouseType1("<td>2房1厅</td>", ref data));
            Assert.Equal(new[] { 2, 1, 1 }, new[] { data.Room, data.Hall, data.Toilet });
            Assert.True(PerDataExtracter.TryParseHouseType2("三室两厅一卫", ref data));
            Assert.Equal(new[] { 3, 2, 1 }, new[] { data.Room, data.Hall, data.Toilet });
            // TryParseHouseType1 takes digits and TryParseHouseType2 takes Chinese numerals, so
            // each one refuses the other's form.
            Assert.False(PerDataExtracter.TryParseHouseType1("三室两厅", ref data));
            Assert.False(PerDataExtracter.TryParseHouseType2("3室2厅", ref data));
        }

        [Theory]
        [InlineData("5/18", 5, 18)]
        [InlineData("第5层/共18层", 5, 18)]
        [InlineData("<td>5层</td>", 5, 0)]
        public void HouseFloorReadsEachForm(string text, int floor, int floors)
        {
            HouseData data = new HouseData();
            Assert.True(PerDataExtracter.TryParseHouseFloor(text, ref data));
            Assert.Equal(floor, data.HouseFloor.ProFloor);
            Assert.Equal(floors, data.HouseFloor.FloorNum);
            Assert.False(PerDataExtracter.TryParseHouseFloor("高层", ref data));
        }

        [Fact]
        public void HouseYearIsTheFirstWholeNumberOrZero()
        {
            Assert.Equal(2005, PerDataExtracter.ParseHouseYear("<td>2005年</td>"));
            // Text without a whole number gives 0 instead of failing.
            Assert.Equal(0, PerDataExtracter.ParseHouseYear("不详"));
        }
    }
}
