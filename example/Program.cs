// The client's part of a crawl or a collect, for the README: creates a spider or a parser from its class name and prints what it finds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HouseClient;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// WinForms needs a single-threaded apartment for the WebBrowser control that Collect
        /// hosts.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // args[1] is a bare class name looked up in the Website namespace of the assembly that
            // holds Spider, and throwOnError makes an unknown name throw here. For example
            // "browser F052360SpiderForBrowser rent <url>" resolves to
            // HouseClient.WebInfoExtracter.Website.F052360SpiderForBrowser.
            Type type = typeof(Spider).Assembly.GetType("HouseClient.WebInfoExtracter.Website." + args[1], true);
            if (args[0] == "browser")
            {
                // In browser mode an args[2] of "rent" picks GetRentData and any other value picks
                // GetSellData. args[3] is the page to load.
                Collect(type, args[2] == "rent", args[3]);
                return;
            }

            SpiderType spiderType = args[2] == "rent" ? SpiderType.Rent : SpiderType.Sell;
            // The class needs a constructor that takes a SpiderKey. args[3], when present, becomes
            // the keyword; otherwise the keyword is null.
            Spider spider = (Spider)Activator.CreateInstance(type, new SpiderKey(spiderType, args.Length > 3 ? args[3] : null));
            foreach (RemindHouseInfo info in spider.Crawl())
            {
                Console.WriteLine("{0}\n  Title: {1}\n  Time: {2:yyyy-MM-dd HH:mm}", info.PageURL, info.Title, info.PublishTime);
                Print(info.Data, "  ");
            }
        }

        /// <summary>
        /// Shows the url in a WebBrowser and, once it is loaded, fills a new parser from it.
        /// </summary>
        private static void Collect(Type parserType, bool rent, string url)
        {
            Form form = new Form();
            WebBrowser browser = new WebBrowser { Dock = DockStyle.Fill };
            form.Controls.Add(browser);
            browser.DocumentCompleted += delegate
            {
                // parserType must have a parameterless constructor and derive from HouseData, or
                // the creation or the cast throws.
                HouseData data = (HouseData)Activator.CreateInstance(parserType);
                if (rent)
                {
                    data.GetRentData(browser);
                }
                else
                {
                    data.GetSellData(browser);
                }
                Print(data, "  ");
                // Closing the form ends Application.Run, so Collect returns after the first
                // completed document.
                form.Close();
            };
            // Navigation starts from Load, so it begins only once Application.Run has shown the
            // form.
            form.Load += delegate { browser.Navigate(url); };
            Application.Run(form);
        }

        /// <summary>
        /// Writes each public instance field as "name: value" and prints CustomerData, RentData and
        /// HouseFloor fields inline at the same indent. Strings are kept out of the collection
        /// branch. A list prints on one line joined by commas, with each HouseImage shown by its
        /// Image URL, e.g. "HouseHave: 空调, 热水器".
        /// </summary>
        private static void Print(object data, string indent)
        {
            foreach (FieldInfo field in data.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = field.GetValue(data);
                if (value is CustomerData || value is RentData || value is HouseFloor)
                {
                    Print(value, indent);
                }
                else if (value is IEnumerable && !(value is string))
                {
                    IEnumerable<object> items = ((IEnumerable)value).Cast<object>().Select(item => item is HouseImage ? ((HouseImage)item).Image : item);
                    Console.WriteLine("{0}{1}: {2}", indent, field.Name, string.Join(", ", items));
                }
                else
                {
                    Console.WriteLine("{0}{1}: {2}", indent, field.Name, value);
                }
            }
        }
    }
}
