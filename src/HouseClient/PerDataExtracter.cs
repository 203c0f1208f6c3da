/*
 * Turns short fragments of page text into typed fields of a HouseData or RemindHouseInfo. Each
 * parser first strips tags and entities with CrawlHelper.ClearHTML, then matches a regular
 * expression. The Try* methods write only the fields they actually matched, so fields that are not
 * found keep their earlier values.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Openlab.Utils.Html;

namespace HouseClient
{
    /// <summary>
    /// Reads single values (time, price, area, layout, floor, age, pictures) out of page text.
    /// Each Try* returns whether it set something.
    /// </summary>
    public static class PerDataExtracter
    {
        /// <summary>
        /// Each character's index is its value, from 零 at 0 to 十 at 10.
        /// </summary>
        private const string ChineseDigits = "零一二三四五六七八九十";

        /// <summary>
        /// The times that list pages show: "2013-05-03", "2013-5-3 10:27", "05-03", "今天 10:27",
        /// "昨天", "前天".
        /// </summary>
        public static bool TryParseTime(string text, ref RemindHouseInfo info)
        {
            // A null text becomes empty, matches nothing and returns false.
            text = CrawlHelper.ClearHTML(text ?? string.Empty);
            DateTime today = DateTime.Today;
            string date;
            // The full date is tried before the month-day form, because "2013-05-03" also contains
            // "13-05", which the month-day form would accept.
            Match match = Regex.Match(text, @"(\d{4}-\d{1,2}-\d{1,2})(?:\s+(\d{1,2}:\d{1,2}))?");
            if (match.Success)
            {
                date = match.Groups[1].Value;
            }
            else if ((match = Regex.Match(text, @"(今天|昨天|前天)\s*(?:(\d{1,2}:\d{1,2}))?")).Success)
            {
                // The word's index is the number of days back. For "昨天 10:27", today minus one day
                // is used and group 2 supplies 10:27.
                date = today.AddDays(-Array.IndexOf(new[] { "今天", "昨天", "前天" }, match.Groups[1].Value)).ToString("yyyy-M-d");
            }
            else if ((match = Regex.Match(text, @"(\d{1,2}-\d{1,2})(?:\s+(\d{1,2}:\d{1,2}))?")).Success)
            {
                // A month-day is always placed in the current year, even when that date lies after
                // today.
                date = today.Year + "-" + match.Groups[1].Value;
            }
            else
            {
                return false;
            }

            // Without a time part the result is midnight.
            string time = match.Groups[2].Success ? match.Groups[2].Value : "0:0";
            DateTime result;
            // The single-letter format accepts one or two digits per part, so "2013-05-03 10:27"
            // and "2013-5-3 0:0" both parse. An impossible date such as month 13 returns false and
            // leaves PublishTime as it was.
            if (!DateTime.TryParseExact(date + " " + time, "yyyy-M-d H:m", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return false;
            }
            info.PublishTime = result;
            return true;
        }

        /// <summary>
        /// Stores the first number in the text, e.g. "3500元/月" gives 3500. It returns false when
        /// the text has no digits.
        /// </summary>
        public static bool TryParsePrice(string text, ref HouseData data)
        {
            decimal price;
            if (!TryParseNumber(text, out price))
            {
                return false;
            }
            data.Price = price;
            return true;
        }

        public static bool TryParseBuildArea(string text, ref HouseData data)
        {
            decimal area;
            if (!TryParseNumber(text, out area))
            {
                return false;
            }
            data.BuildArea = area;
            return true;
        }

        /// <summary>
        /// A layout written in digits, such as "3室2厅1卫".
        /// </summary>
        public static bool TryParseHouseType1(string text, ref HouseData data)
        {
            return TryParseHouseType(text, @"\d+", int.Parse, ref data);
        }

        /// <summary>
        /// A layout written in Chinese numerals, such as "三室两厅一卫".
        /// </summary>
        public static bool TryParseHouseType2(string text, ref HouseData data)
        {
            // 两 is read as 2, and every other numeral by its position in ChineseDigits, e.g.
            // "三室两厅一卫" gives 3, 2 and 1.
            return TryParseHouseType(text, "[一二两三四五六七八九十]", value => value == "两" ? 2 : ChineseDigits.IndexOf(value, StringComparison.Ordinal), ref data);
        }

        private static bool TryParseHouseType(string text, string number, Func<string, int> parse, ref HouseData data)
        {
            text = CrawlHelper.ClearHTML(text);
            // A room count may be followed by either 室 or 房.
            Match room = Regex.Match(text, "(" + number + @")\s*[室房]");
            Match hall = Regex.Match(text, "(" + number + @")\s*厅");
            Match toilet = Regex.Match(text, "(" + number + @")\s*卫");
            if (room.Success)
            {
                data.Room = parse(room.Groups[1].Value);
            }
            if (hall.Success)
            {
                data.Hall = parse(hall.Groups[1].Value);
            }
            if (toilet.Success)
            {
                data.Toilet = parse(toilet.Groups[1].Value);
            }
            // True if any of the three counts was found; the others are left unchanged.
            return room.Success || hall.Success || toilet.Success;
        }

        /// <summary>
        /// "5/18", "第5层/共18层" or "5层": the flat's floor, then the building's floors.
        /// </summary>
        public static bool TryParseHouseFloor(string text, ref HouseData data)
        {
            text = CrawlHelper.ClearHTML(text);
            // The slash form is tried first. "第5层/共18层" has no digits beside its slash, so it
            // falls through to the second pattern.
            Match match = Regex.Match(text, @"(\d+)\s*/\s*(\d+)");
            if (!match.Success)
            {
                match = Regex.Match(text, @"第\s*(\d+)\s*层\s*/?\s*共\s*(\d+)\s*层");
            }
            if (match.Success)
            {
                data.HouseFloor.ProFloor = int.Parse(match.Groups[1].Value);
                data.HouseFloor.FloorNum = int.Parse(match.Groups[2].Value);
                return true;
            }
            // Only the flat's floor is known here: "5层" sets ProFloor to 5 and leaves FloorNum as
            // it was.
            match = Regex.Match(text, @"(\d+)\s*层");
            if (!match.Success)
            {
                return false;
            }
            data.HouseFloor.ProFloor = int.Parse(match.Groups[1].Value);
            return true;
        }

        /// <summary>
        /// The first whole number in the text, 0 without one.
        /// </summary>
        public static int ParseHouseYear(string text)
        {
            // The first run of digits, e.g. "2005年" gives 2005 and "约8年" gives 8. A number too
            // large for int gives 0.
            Match match = Regex.Match(CrawlHelper.ClearHTML(text), @"\d+");
            int year;
            return match.Success && int.TryParse(match.Value, out year) ? year : 0;
        }

        public static HouseImage ParseHouseImageByImageHtmlElement(HtmlElement image)
        {
            HouseImage houseImage = new HouseImage();
            // An img without src gets an empty URL.
            houseImage.Image = image.GetAttributeString("src", string.Empty);
            return houseImage;
        }

        public static void ParseHouseImageByMainHtmlElement(HtmlElement element, ref HouseData data)
        {
            // Every img in the element is appended, in document order.
            foreach (HtmlElement image in element.GetElementsByTagName("img"))
            {
                data.AddPictureByHouseImage(ParseHouseImageByImageHtmlElement(image));
            }
        }

        private static bool TryParseNumber(string text, out decimal number)
        {
            // The invariant culture makes "." the decimal point whatever the machine's locale, so
            // "89.5" gives 89.5.
            Match match = Regex.Match(CrawlHelper.ClearHTML(text), @"\d+(\.\d+)?");
            number = 0;
            return match.Success && decimal.TryParse(match.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out number);
        }
    }
}
