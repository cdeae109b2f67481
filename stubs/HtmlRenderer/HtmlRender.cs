// Stand-in of the HTML renderer (TheArtOfDev.HtmlRenderer): not a layout engine. It draws the text
// of the HTML (tags stripped, one line per row or block, cells separated by tabs) on a bitmap of
// the asked size, honouring a table's "margin-top" and "font-size" from the style sheet data.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using TheArtOfDev.HtmlRenderer.Core;
using TheArtOfDev.HtmlRenderer.Core.Entities;

namespace TheArtOfDev.HtmlRenderer.Core.Entities
{
    /// <summary>The style properties of one selector.</summary>
    public sealed class CssBlock
    {
        public CssBlock(string @class, Dictionary<string, string> properties)
        {
            Class = @class;
            Properties = properties;
        }

        public string Class { get; }
        public IDictionary<string, string> Properties { get; }
    }

    public sealed class HtmlStylesheetLoadEventArgs : EventArgs { }

    public sealed class HtmlImageLoadEventArgs : EventArgs { }
}

namespace TheArtOfDev.HtmlRenderer.Core
{
    /// <summary>Style blocks by media type.</summary>
    public sealed class CssData
    {
        private readonly Dictionary<string, List<CssBlock>> _media = new Dictionary<string, List<CssBlock>>();

        public void AddCssBlock(string media, CssBlock cssBlock)
        {
            if (!_media.TryGetValue(media, out var blocks)) _media[media] = blocks = new List<CssBlock>();
            blocks.Add(cssBlock);
        }

        /// <summary>The last value given to the property for the class, or null.</summary>
        internal string GetProperty(string @class, string property)
        {
            string value = null;
            foreach (var block in _media.Values.SelectMany(b => b).Where(b => b.Class == @class))
                if (block.Properties.TryGetValue(property, out var v)) value = v;
            return value;
        }
    }
}

namespace TheArtOfDev.HtmlRenderer.WinForms
{
    public static class HtmlRender
    {
        /// <summary>Reads "selector { name: value; }" blocks of the style sheet text (media "all").</summary>
        public static CssData ParseStyleSheet(string stylesheet, bool combineWithDefault = true)
        {
            // This stub ignores combineWithDefault and returns only the blocks parsed from the
            // given text; the real renderer merges them with its default style sheet when the flag
            // is true.
            var data = new CssData();
            foreach (Match block in Regex.Matches(stylesheet ?? "", @"([^{}]+)\{([^}]*)\}"))
            {
                var properties = block.Groups[2].Value.Split(';')
                    .Select(p => p.Split(new[] { ':' }, 2))
                    .Where(p => p.Length == 2)
                    .ToDictionary(p => p[0].Trim().ToLowerInvariant(), p => p[1].Trim());
                foreach (var selector in block.Groups[1].Value.Split(','))
                    data.AddCssBlock("all", new CssBlock(selector.Trim().ToLowerInvariant(), properties));
            }
            return data;
        }

        public static Image RenderToImageGdiPlus(string html, Size minSize, Size maxSize,
            TextRenderingHint textRenderingHint = TextRenderingHint.AntiAlias, CssData cssData = null,
            EventHandler<HtmlStylesheetLoadEventArgs> stylesheetLoad = null, EventHandler<HtmlImageLoadEventArgs> imageLoad = null)
        {
            // The bitmap takes the larger of minSize and maxSize in each dimension, at least 1 by
            // 1, whatever the HTML holds. The real renderer lays the HTML out and sizes the image
            // to it within those bounds. The stylesheetLoad and imageLoad handlers are never
            // raised here.
            var size = new Size(Math.Max(1, Math.Max(minSize.Width, maxSize.Width)), Math.Max(1, Math.Max(minSize.Height, maxSize.Height)));
            int top = Pixels(cssData?.GetProperty("table", "margin-top"));
            float scale = Percent(cssData?.GetProperty("table", "font-size"));

            var bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 9f * scale))
            using (var format = new StringFormat())
            {
                graphics.TextRenderingHint = textRenderingHint;
                format.SetTabStops(0, new[] { 120f });
                graphics.DrawString(PlainText(html), font, Brushes.Black, new RectangleF(4, 4 + top, size.Width - 8, size.Height - 8 - top), format);
            }
            return bitmap;
        }

        /// <summary>The text of the HTML: rows and blocks on their own lines, cells separated by tabs.</summary>
        private static string PlainText(string html)
        {
            string text = Regex.Replace(html ?? "", @"<(head|style|script)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"\s+", " ");
            text = Regex.Replace(text, @"</t[dh]>", "\t", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<br\s*/?>|</(tr|p|div|li|h\d|table|caption)>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            return string.Join("\n", text.Split('\n').Select(line => line.Trim(' ')).Where(line => line.Trim().Length > 0));
        }

        private static int Pixels(string value)
            => value != null && int.TryParse(Regex.Match(value, @"-?\d+").Value, out int px) ? px : 0;

        private static float Percent(string value)
            => value != null && value.EndsWith("%") && float.TryParse(value.TrimEnd('%'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float pct) ? pct / 100f : 1f;
    }
}
