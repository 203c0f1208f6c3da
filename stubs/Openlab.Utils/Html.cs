// Stand-in for the outside library Openlab.Utils.Html, which can't be had: only the members that wex_Other2 calls, handing on to HtmlAgilityPack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Hap = HtmlAgilityPack;

namespace Openlab.Utils.Html
{
    public enum TryGetHEByTagEnum
    {
        属性,
        IdEquals,
        AttributeContains,
        ClassAtt,
        TagNameContainClass,
    }

    public class HtmlDocument
    {
        private readonly Hap.HtmlDocument _document;

        private HtmlDocument(string html)
        {
            HTML = html ?? string.Empty;
            _document = new Hap.HtmlDocument();
            _document.LoadHtml(HTML);
        }

        public string HTML { get; private set; }

        internal HtmlElement Root { get { return new HtmlElement(_document.DocumentNode); } }

        public static HtmlDocument Create(string html)
        {
            return new HtmlDocument(html);
        }

        public HtmlElement GetElementById(string id)
        {
            Hap.HtmlNode node = _document.GetElementbyId(id);
            return node == null ? null : new HtmlElement(node);
        }

        public List<HtmlElement> GetElementsByTagName(string tagName)
        {
            return Root.GetElementsByTagName(tagName);
        }
    }

    public class HtmlElement
    {
        private readonly Hap.HtmlNode _node;

        internal HtmlElement(Hap.HtmlNode node)
        {
            _node = node;
        }

        public string Text { get { return Hap.HtmlEntity.DeEntitize(_node.InnerText); } }

        /// <summary>
        /// The inner HTML, written back from the parsed tree: an element with no content is written closed.
        /// </summary>
        public string HTML
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                foreach (Hap.HtmlNode child in _node.ChildNodes)
                {
                    Write(child, builder);
                }
                return builder.ToString();
            }
        }

        public string CssClass { get { return GetAttributeString("class", string.Empty); } }

        public string GetAttributeString(string name, string defaultValue)
        {
            return _node.GetAttributeValue(name, defaultValue);
        }

        public List<HtmlElement> GetElementsByTagName(string tagName)
        {
            return _node.Descendants(tagName.ToLowerInvariant()).Select(node => new HtmlElement(node)).ToList();
        }

        internal IEnumerable<Hap.HtmlAttribute> Attributes { get { return _node.Attributes; } }

        private static void Write(Hap.HtmlNode node, StringBuilder builder)
        {
            if (node.NodeType != Hap.HtmlNodeType.Element)
            {
                builder.Append(node.OuterHtml);
                return;
            }
            builder.Append('<').Append(node.OriginalName);
            foreach (Hap.HtmlAttribute attribute in node.Attributes)
            {
                builder.Append(' ').Append(attribute.OriginalName).Append("=\"").Append(attribute.Value).Append('"');
            }
            if (!node.HasChildNodes)
            {
                builder.Append(" />");
                return;
            }
            builder.Append('>');
            foreach (Hap.HtmlNode child in node.ChildNodes)
            {
                Write(child, builder);
            }
            builder.Append("</").Append(node.OriginalName).Append('>');
        }
    }

    public static class OpenlabHtmlHelper
    {
        public static bool TryGetHtmlElement(HtmlDocument document, TryGetHEByTagEnum by, string tagName, string value, ref HtmlElement result)
        {
            return TryGetHtmlElement(document.Root, by, tagName, value, ref result);
        }

        public static bool TryGetHtmlElement(HtmlElement element, TryGetHEByTagEnum by, string tagName, string value, ref HtmlElement result)
        {
            HtmlElement found = element.GetElementsByTagName(tagName).FirstOrDefault(item => Matches(item, by, value));
            if (found == null)
            {
                return false;
            }
            result = found;
            return true;
        }

        public static bool TryGetTopHtmlElement(HtmlElement element, string tagName, ref HtmlElement result)
        {
            HtmlElement found = element.GetElementsByTagName(tagName).FirstOrDefault();
            if (found == null)
            {
                return false;
            }
            result = found;
            return true;
        }

        private static bool Matches(HtmlElement element, TryGetHEByTagEnum by, string value)
        {
            switch (by)
            {
                case TryGetHEByTagEnum.属性:
                    return element.Attributes.Any(attribute => string.Equals(attribute.Value, value, StringComparison.OrdinalIgnoreCase));
                case TryGetHEByTagEnum.IdEquals:
                    return string.Equals(element.GetAttributeString("id", null), value, StringComparison.OrdinalIgnoreCase);
                case TryGetHEByTagEnum.AttributeContains:
                    return element.Attributes.Any(attribute => attribute.Value.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
                case TryGetHEByTagEnum.ClassAtt:
                    return string.Equals(element.CssClass, value, StringComparison.OrdinalIgnoreCase);
                case TryGetHEByTagEnum.TagNameContainClass:
                    return element.CssClass.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                default:
                    return false;
            }
        }
    }
}
