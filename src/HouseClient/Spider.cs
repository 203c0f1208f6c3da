/*
 * Defines the crawl inputs and the crawl loop. A SpiderKey carries rent or sell and an optional
 * keyword. A Spider subclass sets the start and root URLs in NextpageInit and lists a page's
 * listings in GetInfoList. It also fills each listing in GetInfo, for which a site parser's static
 * GetData with a downloaded CollectContext fits. Crawl ties these steps together, one list page at
 * a time.
 */
using System.Collections.Generic;
using System.Text;
using Openlab.Utils.Html;

namespace HouseClient
{
    public enum SpiderType
    {
        /// <summary>
        /// The Rent and RentSpider aliases share 租房's value, and Sell and SellSpider share 二手房's,
        /// so any pair with the same value compares equal.
        /// </summary>
        租房,
        二手房,
        RentSpider = 租房,
        SellSpider = 二手房,
        Rent = 租房,
        Sell = 二手房,
    }

    public class SpiderKey
    {
        public SpiderKey(SpiderType spiderType, string keyword = null)
        {
            SpiderType = spiderType;
            Keyword = keyword;
        }

        public SpiderType SpiderType { get; private set; }

        public string Keyword { get; private set; }
    }

    /// <summary>
    /// The state of one crawl through a site's list pages.
    /// </summary>
    public class Listpager
    {
        public Listpager(SpiderKey key)
        {
            Key = key;
        }

        public SpiderKey Key { get; private set; }

        public string RootUrl { get; set; }

        public string ListPageStartUrl { get; set; }

        public HtmlDocument CurrPageHtmlDoc { get; set; }
    }

    /// <summary>
    /// Walks a site's list pages from the start page along the next-page links and fills each
    /// listing from its detail page.
    /// </summary>
    public abstract class Spider
    {
        private readonly SpiderKey _spiderKey;

        /// <summary>
        /// List pages are decoded with this, UTF-8 unless a subclass changes it.
        /// </summary>
        protected Encoding _encode = Encoding.UTF8;

        protected Spider(SpiderKey spiderKey)
        {
            _spiderKey = spiderKey;
        }

        public List<RemindHouseInfo> Crawl()
        {
            List<RemindHouseInfo> results = new List<RemindHouseInfo>();
            Listpager listpager = new Listpager(_spiderKey);
            // NextpageInit must set ListPageStartUrl. With it left empty the loop never runs and
            // Crawl returns an empty list.
            NextpageInit(listpager);

            string url = listpager.ListPageStartUrl;
            while (!string.IsNullOrEmpty(url))
            {
                // Pages are downloaded one after another on the calling thread. An exception from
                // a download, GetInfoList or GetInfo ends Crawl, and the listings gathered so far
                // are not returned.
                listpager.CurrPageHtmlDoc = HtmlDocument.Create(CollectContext.Download(url, _encode));
                foreach (RemindHouseInfo info in GetInfoList(listpager))
                {
                    results.Add(GetInfo(info));
                }

                string nextPageUrl = GetNextPageUrl(listpager);
                // The crawl stops at an empty next URL or one equal to the current page's URL.
                url = nextPageUrl == url ? null : nextPageUrl;
            }
            return results;
        }

        protected virtual void NextpageInit(Listpager listpager)
        {
        }

        protected virtual string GetNextPageUrl(Listpager listpager)
        {
            // The first anchor whose text contains 下一页, compared ignoring case, gives the next
            // page. RootUrl must be an absolute URL, because new Uri is built from it before the
            // href is resolved.
            foreach (HtmlElement item in listpager.CurrPageHtmlDoc.GetElementsByTagName("a"))
            {
                if (CrawlHelper.ContainsString(item.Text, "下一页"))
                {
                    return ToolSet.GetAbsoluteUrl(item.GetAttributeString("href", ""), listpager.RootUrl);
                }
            }
            // No such link ends the crawl.
            return string.Empty;
        }

        protected abstract List<RemindHouseInfo> GetInfoList(Listpager listpager);

        protected abstract RemindHouseInfo GetInfo(RemindHouseInfo info);
    }
}
