// Stand-in for HTMLConverter (an HTML-to-XAML converter usually copied in as source; not served
// here): turns simple HTML (p, div, h1-h6, br, b/strong, i/em, u, a, font, span) into a XAML
// Section or FlowDocument of Paragraphs, Runs, Bold/Italic/Underline/Span and Hyperlinks.
// Every attribute value goes through OnHTMLAttributeTranslating before it is used.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace HTMLConverter
{
    public static class HtmlToXamlConverter
    {
        public delegate string TranslateValue(string tag, string attribute, string value);

        public static event TranslateValue OnHTMLAttributeTranslating;

        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly Regex Token = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*?)(/?)>|[^<]+|<", RegexOptions.Singleline);
        private static readonly Regex Attribute = new Regex(@"([a-zA-Z_:][-a-zA-Z0-9_:.]*)\s*(?:=\s*(?:""([^""]*)""|'([^']*)'|([^\s""'>]+)))?");
        /// <summary>
        /// The list and table tags here only end the current paragraph, so list items and table
        /// rows come out as plain Paragraphs, unlike the HtmlToXamlConverter sample, which builds
        /// XAML List and Table elements from them.
        /// </summary>
        private static readonly HashSet<string> Blocks = new HashSet<string> { "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "ul", "ol", "table", "tr" };

        public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
        {
            var root = new XElement(Xaml + (asFlowDocument ? "FlowDocument" : "Section"));
            var open = new List<Tuple<string, XElement>>();   // open inline tags: html name, XAML template
            var chain = new List<XElement>();                  // the open inlines built in the current paragraph
            XElement paragraph = null;

            Func<XElement> container = () =>
            {
                if (paragraph == null)
                {
                    paragraph = new XElement(Xaml + "Paragraph");
                    root.Add(paragraph);
                    chain.Clear();
                }
                while (chain.Count < open.Count)
                {
                    XElement template = open[chain.Count].Item2;
                    var e = new XElement(template.Name, template.Attributes());
                    (chain.Count == 0 ? paragraph : chain[chain.Count - 1]).Add(e);
                    chain.Add(e);
                }
                return chain.Count == 0 ? paragraph : chain[chain.Count - 1];
            };

            foreach (Match m in Token.Matches(htmlString ?? string.Empty))
            {
                if (m.Value.StartsWith("<!--"))
                    continue;
                if (!m.Groups[2].Success)
                {
                    string text = Regex.Replace(WebUtility.HtmlDecode(m.Value), @"\s+", " ");
                    if (text.Trim().Length > 0 || paragraph != null)
                        container().Add(new XElement(Xaml + "Run", text));
                    continue;
                }
                string tag = m.Groups[2].Value.ToLowerInvariant();
                bool closing = m.Groups[1].Value == "/";
                if (Blocks.Contains(tag))
                {
                    paragraph = null;
                    if (!closing)
                    {
                        string align = Translate(tag, Attributes(m.Groups[3].Value), "align");
                        if (!string.IsNullOrEmpty(align))
                        {
                            container();
                            paragraph.SetAttributeValue("TextAlignment", char.ToUpperInvariant(align[0]) + align.Substring(1).ToLowerInvariant());
                        }
                        if (tag.Length == 2 && tag[0] == 'h')
                            open.Add(Tuple.Create(tag, new XElement(Xaml + "Bold")));
                    }
                    else if (tag.Length == 2 && tag[0] == 'h')
                        Close(open, chain, tag);
                    continue;
                }
                if (tag == "br")
                {
                    container().Add(new XElement(Xaml + "LineBreak"));
                    continue;
                }
                if (closing)
                {
                    Close(open, chain, tag);
                    continue;
                }
                XElement inline = Inline(tag, Attributes(m.Groups[3].Value));
                if (inline != null && m.Groups[4].Value != "/")
                    open.Add(Tuple.Create(tag, inline));
            }
            return root.ToString(SaveOptions.DisableFormatting);
        }

        private static XElement Inline(string tag, Dictionary<string, string> attributes)
        {
            switch (tag)
            {
                case "b":
                case "strong":
                    return new XElement(Xaml + "Bold");
                case "i":
                case "em":
                    return new XElement(Xaml + "Italic");
                case "u":
                    return new XElement(Xaml + "Underline");
                case "a":
                    var link = new XElement(Xaml + "Hyperlink");
                    string href = Translate(tag, attributes, "href");
                    if (!string.IsNullOrEmpty(href))
                    {
                        link.SetAttributeValue("TargetName", href);
                        if (Uri.TryCreate(href, UriKind.Absolute, out Uri uri))
                            link.SetAttributeValue("NavigateUri", uri.AbsoluteUri);
                    }
                    return link;
                case "font":
                case "span":
                    var span = new XElement(Xaml + "Span");
                    var style = Style(Translate(tag, attributes, "style"));
                    string color = Translate(tag, attributes, "color") ?? Lookup(style, "color");
                    string face = Translate(tag, attributes, "face") ?? Lookup(style, "font-family");
                    string size = Lookup(style, "font-size");
                    string weight = Lookup(style, "font-weight");
                    if (!string.IsNullOrEmpty(color)) span.SetAttributeValue("Foreground", color);
                    if (!string.IsNullOrEmpty(face)) span.SetAttributeValue("FontFamily", face);
                    if (!string.IsNullOrEmpty(size)) span.SetAttributeValue("FontSize", size);
                    if (weight == "bold") span.SetAttributeValue("FontWeight", "Bold");
                    return span;
                default:
                    return null;
            }
        }

        private static void Close(List<Tuple<string, XElement>> open, List<XElement> chain, string tag)
        {
            int i = open.FindLastIndex(t => t.Item1 == tag);
            if (i < 0)
                return;
            open.RemoveRange(i, open.Count - i);
            if (chain.Count > i)
                chain.RemoveRange(i, chain.Count - i);
        }

        private static Dictionary<string, string> Attributes(string text)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match a in Attribute.Matches(text))
            {
                string value = a.Groups[2].Success ? a.Groups[2].Value : a.Groups[3].Success ? a.Groups[3].Value : a.Groups[4].Value;
                result[a.Groups[1].Value] = WebUtility.HtmlDecode(value);
            }
            return result;
        }

        private static string Translate(string tag, Dictionary<string, string> attributes, string name)
        {
            if (!attributes.TryGetValue(name, out string value))
                return null;
            TranslateValue handler = OnHTMLAttributeTranslating;
            return handler == null ? value : handler(tag, name, value);
        }

        private static Dictionary<string, string> Style(string style)
        {
            return (style ?? "").Split(';').Select(p => p.Split(new[] { ':' }, 2)).Where(p => p.Length == 2)
                .GroupBy(p => p[0].Trim().ToLowerInvariant()).ToDictionary(g => g.Key, g => g.Last()[1].Trim());
        }

        private static string Lookup(Dictionary<string, string> values, string key)
        {
            return values.TryGetValue(key, out string v) ? v : null;
        }
    }
}
