// Stand-in for Svg2Xaml (an SVG-to-WPF reader, not served here): reads the basic SVG shapes
// (path, rect, circle, ellipse, line, polyline, polygon, nested g/svg) with their fill, stroke,
// opacity and transform into a DrawingImage. The CUSTOM_FILL_COLOR option paints every filled
// shape with the colour given (a Color, a Brush or a colour string).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace Svg2Xaml
{
    public static class SvgReader
    {
        public const string CUSTOM_FILL_COLOR = "CUSTOM_FILL_COLOR";

        public static DrawingImage Load(Stream stream, Dictionary<string, object> options = null)
        {
            XElement root = XDocument.Load(stream).Root;
            Brush customFill = null;
            if (options != null && options.TryGetValue(CUSTOM_FILL_COLOR, out object color) && color != null)
                customFill = ToBrush(color);

            var group = new DrawingGroup();
            Read(root, group, new Style(), customFill);
            var viewBox = Numbers((string)root.Attribute("viewBox"));
            if (viewBox.Length == 4)
                group.ClipGeometry = new RectangleGeometry(new Rect(viewBox[0], viewBox[1], viewBox[2], viewBox[3]));
            var image = new DrawingImage(group);
            image.Freeze();
            return image;
        }

        private class Style
        {
            public string Fill = "black", Stroke = "none";
            public double StrokeWidth = 1, Opacity = 1, FillOpacity = 1;
        }

        private static void Read(XElement element, DrawingGroup target, Style inherited, Brush customFill)
        {
            foreach (XElement child in element.Elements())
            {
                Style style = StyleOf(child, inherited);
                DrawingGroup container = target;
                Transform transform = TransformOf((string)child.Attribute("transform"));
                if (transform != null || style.Opacity < 1)
                {
                    container = new DrawingGroup { Transform = transform, Opacity = style.Opacity };
                    target.Children.Add(container);
                }
                string name = child.Name.LocalName;
                if (name == "g" || name == "svg")
                {
                    Read(child, container, new Style { Fill = style.Fill, Stroke = style.Stroke, StrokeWidth = style.StrokeWidth, FillOpacity = style.FillOpacity }, customFill);
                    continue;
                }
                Geometry geometry = GeometryOf(child);
                if (geometry == null)
                    continue;
                Brush fill = style.Fill == "none" ? null : customFill ?? ToBrush(style.Fill);
                if (fill != null && style.FillOpacity < 1)
                {
                    fill = fill.Clone();
                    fill.Opacity = style.FillOpacity;
                }
                Pen pen = style.Stroke == "none" ? null : new Pen(ToBrush(style.Stroke), style.StrokeWidth);
                container.Children.Add(new GeometryDrawing(fill, pen, geometry));
            }
        }

        private static Style StyleOf(XElement e, Style inherited)
        {
            var values = new Dictionary<string, string>();
            foreach (XAttribute a in e.Attributes())
                values[a.Name.LocalName] = a.Value;
            foreach (string part in ((string)e.Attribute("style") ?? "").Split(';'))
            {
                int colon = part.IndexOf(':');
                if (colon > 0)
                    values[part.Substring(0, colon).Trim()] = part.Substring(colon + 1).Trim();
            }
            var s = new Style { Fill = inherited.Fill, Stroke = inherited.Stroke, StrokeWidth = inherited.StrokeWidth, FillOpacity = inherited.FillOpacity };
            if (values.TryGetValue("fill", out string v)) s.Fill = v;
            if (values.TryGetValue("stroke", out v)) s.Stroke = v;
            if (values.TryGetValue("stroke-width", out v)) s.StrokeWidth = Number(v);
            if (values.TryGetValue("opacity", out v)) s.Opacity = Number(v);
            if (values.TryGetValue("fill-opacity", out v)) s.FillOpacity = Number(v);
            return s;
        }

        private static Geometry GeometryOf(XElement e)
        {
            Func<string, double> n = name => Number((string)e.Attribute(name));
            switch (e.Name.LocalName)
            {
                case "path":
                    string d = (string)e.Attribute("d");
                    return string.IsNullOrWhiteSpace(d) ? null : Geometry.Parse(d);
                case "rect":
                    return new RectangleGeometry(new Rect(n("x"), n("y"), n("width"), n("height")), n("rx"), n("ry") > 0 ? n("ry") : n("rx"));
                case "circle":
                    return new EllipseGeometry(new Point(n("cx"), n("cy")), n("r"), n("r"));
                case "ellipse":
                    return new EllipseGeometry(new Point(n("cx"), n("cy")), n("rx"), n("ry"));
                case "line":
                    return new LineGeometry(new Point(n("x1"), n("y1")), new Point(n("x2"), n("y2")));
                case "polyline":
                case "polygon":
                    double[] p = Numbers((string)e.Attribute("points"));
                    if (p.Length < 4)
                        return null;
                    var figure = new PathFigure { StartPoint = new Point(p[0], p[1]), IsClosed = e.Name.LocalName == "polygon" };
                    for (int i = 2; i + 1 < p.Length; i += 2)
                        figure.Segments.Add(new LineSegment(new Point(p[i], p[i + 1]), true));
                    return new PathGeometry(new[] { figure });
                default:
                    return null;
            }
        }

        private static Transform TransformOf(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var group = new TransformGroup();
            foreach (string part in text.Split(new[] { ')' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int open = part.IndexOf('(');
                if (open < 0)
                    continue;
                string kind = part.Substring(0, open).Trim(' ', ',');
                double[] a = Numbers(part.Substring(open + 1));
                Transform t = null;
                switch (kind)
                {
                    case "matrix" when a.Length == 6: t = new MatrixTransform(a[0], a[1], a[2], a[3], a[4], a[5]); break;
                    case "translate" when a.Length > 0: t = new TranslateTransform(a[0], a.Length > 1 ? a[1] : 0); break;
                    case "scale" when a.Length > 0: t = new ScaleTransform(a[0], a.Length > 1 ? a[1] : a[0]); break;
                    case "rotate" when a.Length == 1: t = new RotateTransform(a[0]); break;
                    case "rotate" when a.Length == 3: t = new RotateTransform(a[0], a[1], a[2]); break;
                }
                if (t != null)
                    group.Children.Insert(0, t);
            }
            return group;
        }

        private static Brush ToBrush(object color)
        {
            switch (color)
            {
                case Brush b: return b;
                case Color c: return new SolidColorBrush(c);
                default:
                    string s = color.ToString().Trim();
                    if (s.StartsWith("#") && s.Length == 4)
                        s = "#" + s[1] + s[1] + s[2] + s[2] + s[3] + s[3];
                    // A url(...) paint, such as a gradient reference, and currentColor both become
                    // plain black in this stub, whereas the Svg2Xaml library turns gradient
                    // references into gradient brushes.
                    if (s.StartsWith("url(") || s == "currentColor")
                        return Brushes.Black;
                    if (s.StartsWith("rgb("))
                    {
                        double[] c = Numbers(s.Substring(4).TrimEnd(')'));
                        return new SolidColorBrush(Color.FromRgb((byte)c[0], (byte)c[1], (byte)c[2]));
                    }
                    return (Brush)new BrushConverter().ConvertFromInvariantString(s);
            }
        }

        private static double Number(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return 0;
            string t = new string(text.Trim().TakeWhile(ch => char.IsDigit(ch) || ch == '.' || ch == '-' || ch == '+' || ch == 'e' || ch == 'E').ToArray());
            return double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0;
        }

        private static double[] Numbers(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return new double[0];
            return text.Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();
        }
    }
}
