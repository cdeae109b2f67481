// Stands in for DevExpress (DevExpress.Utils, DevExpress.LookAndFeel): replacement written from the callers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public enum Locations { Default, Top }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key) { }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseBackColor { get; set; }
    }

    /// <summary>Colours and font of a control; the owner applies each value as it is set.</summary>
    public class AppearanceObject
    {
        private Font _font;
        private Color _foreColor = Color.Empty, _backColor = Color.Empty;

        internal event EventHandler Changed;

        public AppearanceObject() { }

        internal AppearanceObject(Control owner)
        {
            Changed += (s, e) => Drawing.AppearancePainter.Apply(this, owner);
        }

        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public Font Font { get => _font; set { _font = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public Color ForeColor { get => _foreColor; set { _foreColor = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public Color BackColor { get => _backColor; set { _backColor = value; Changed?.Invoke(this, EventArgs.Empty); } }
    }

    public class SerializableAppearanceObject : AppearanceObject { }
}

namespace DevExpress.Utils.Drawing
{
    /// <summary>Gives a control the font and colours an appearance sets.</summary>
    internal static class AppearancePainter
    {
        public static void Apply(AppearanceObject appearance, Control control)
        {
            if (appearance.Font != null) control.Font = appearance.Font;
            if (!appearance.ForeColor.IsEmpty) control.ForeColor = appearance.ForeColor;
            if (!appearance.BackColor.IsEmpty) control.BackColor = appearance.BackColor;
        }
    }
}

namespace DevExpress.Utils.Drawing.Helpers
{
    /// <summary>The plain text of a string that may hold formatting tags.</summary>
    internal static class HtmlStringHelper
    {
        public static string PlainText(string html) => System.Text.RegularExpressions.Regex.Replace(html, "<[^>]*>", "");
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { UltraFlat, Skin }

    public class UserLookAndFeel
    {
        public LookAndFeelStyle Style { get; set; } = LookAndFeelStyle.Skin;
        public bool UseDefaultLookAndFeel { get; set; } = true;
    }
}
