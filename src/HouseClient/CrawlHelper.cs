using System;
using System.Text.RegularExpressions;
using System.Web;

namespace HouseClient
{
    /// <summary>
    /// String cuts and clean-ups that the site parsers run on page source.
    /// </summary>
    public static class CrawlHelper
    {
        /// <summary>
        /// The text between the first start and the next end after it. An empty start means from
        /// the beginning, an empty end to the end.
        /// </summary>
        public static bool TrySubString1(string source, string start, string end, ref string result)
        {
            return TrySubString(source, start, end, false, ref result);
        }

        /// <summary>
        /// As TrySubString1, but from the last start before that end.
        /// </summary>
        public static bool TrySubString3(string source, string start, string end, ref string result)
        {
            return TrySubString(source, start, end, true, ref result);
        }

        private static bool TrySubString(string source, string start, string end, bool lastStart, ref string result)
        {
            if (string.IsNullOrEmpty(source))
            {
                return false;
            }
            int from = source.IndexOf(start, StringComparison.Ordinal);
            if (from < 0)
            {
                return false;
            }
            from += start.Length;
            int to = end.Length == 0 ? source.Length : source.IndexOf(end, from, StringComparison.Ordinal);
            if (to < 0)
            {
                return false;
            }
            if (lastStart && start.Length > 0)
            {
                from = source.LastIndexOf(start, to - 1, StringComparison.Ordinal) + start.Length;
            }
            result = source.Substring(from, to - from);
            return true;
        }

        public static bool ContainsString(this string source, string value)
        {
            return source != null && value != null && source.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static bool EqualsString(this string source, string value)
        {
            return string.Equals(source, value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The text with its tags stripped and its entities decoded, trimmed.
        /// </summary>
        public static string ClearHTML(string html)
        {
            string text = Regex.Replace(html, "<[^>]*>", string.Empty);
            return HttpUtility.HtmlDecode(text).Replace('\u00a0', ' ').Trim();
        }

        public static string ClearStrings(string source, params string[] strings)
        {
            foreach (string item in strings)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    source = source.Replace(item, string.Empty);
                }
            }
            return source.Trim();
        }

        public static string ClearHtmlAndStrings(string source, params string[] strings)
        {
            return ClearStrings(ClearHTML(source), strings);
        }
    }

    public static class ToolSet
    {
        /// <summary>
        /// The url made absolute against baseUrl; an url that can't be resolved is returned as it is.
        /// </summary>
        public static string GetAbsoluteUrl(this string url, string baseUrl)
        {
            Uri result;
            return Uri.TryCreate(new Uri(baseUrl), url, out result) ? result.AbsoluteUri : url;
        }
    }

    public static class RemindLogManager
    {
        public static void Error(string message, Exception exception)
        {
            Console.Error.WriteLine("{0}: {1}", message, exception);
        }
    }
}
