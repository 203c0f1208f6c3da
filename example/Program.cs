// The client's part of a crawl, for the README: creates a spider from its class name, crawls, and prints what it finds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HouseClient;

namespace Example
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            SpiderType spiderType = args[2] == "rent" ? SpiderType.Rent : SpiderType.Sell;
            Type type = typeof(Spider).Assembly.GetType("HouseClient.WebInfoExtracter.Website." + args[1], true);
            Spider spider = (Spider)Activator.CreateInstance(type, new SpiderKey(spiderType, args.Length > 3 ? args[3] : null));
            foreach (RemindHouseInfo info in spider.Crawl())
            {
                Console.WriteLine("{0}\n  Title: {1}\n  Time: {2:yyyy-MM-dd HH:mm}", info.PageURL, info.Title, info.PublishTime);
                Print(info.Data, "  ");
            }
        }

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
