// Stands in for DevExpress (DevExpress.XtraLayout): replacement written from the callers.
// The designer files give every control its final place, so the layout control keeps those places,
// draws each item's caption beside its control and hides or shows an item's control and caption
// with the item's Visibility.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility { Always, Never }

    public struct Padding
    {
        public Padding(int left, int right, int top, int bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
    }
}

namespace DevExpress.XtraLayout
{
    public enum SizeConstraintsType { Custom }

    public enum TextAlignModeItem { CustomSize }

    public class OptionsView
    {
        public bool ShareLookAndFeelWithChildren { get; set; } = true;
    }

    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }

    public class OptionsItemText
    {
        public int TextToControlDistance { get; set; } = 5;
    }

    public abstract class BaseLayoutItem : Component, ISupportInitialize
    {
        private LayoutVisibility _visibility;

        public string Name { get; set; }
        public string Text { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public Size TextSize { get; set; }
        public bool TextVisible { get; set; } = true;
        public Locations TextLocation { get; set; }
        public Utils.Padding Padding { get; set; }
        public Utils.Padding Spacing { get; set; }
        public bool AllowHotTrack { get; set; }
        public AppearanceObject AppearanceItemCaption { get; } = new AppearanceObject();

        /// <summary>Never hides the item's control and caption; Always shows them again.</summary>
        public LayoutVisibility Visibility
        {
            get => _visibility;
            set { _visibility = value; OnVisibilityChanged(); }
        }

        internal LayoutControlGroup Group { get; set; }

        internal bool IsVisible => _visibility == LayoutVisibility.Always && (Group == null || Group.IsVisible);

        internal virtual void OnVisibilityChanged() { }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        private Control _control;
        internal Label Caption;

        public TextAlignModeItem TextAlignMode { get; set; }
        public int TextToControlDistance { get; set; } = -1;
        public ContentAlignment ControlAlignment { get; set; }
        public SizeConstraintsType SizeConstraintsType { get; set; }

        public Control Control
        {
            get => _control;
            set { _control = value; OnVisibilityChanged(); }
        }

        internal override void OnVisibilityChanged()
        {
            if (_control != null) _control.Visible = IsVisible;
            if (Caption != null) Caption.Visible = IsVisible;
        }

        /// <summary>
        /// Makes the label of the item's text; returns how much wider than the designed text width
        /// it is (the caption column then grows and the control moves right by that much).
        /// </summary>
        internal int CreateCaption()
        {
            if (Caption != null || _control == null || !TextVisible || string.IsNullOrEmpty(Text)) return 0;
            Caption = new Label { Text = Text, AutoSize = true, BackColor = Color.Transparent };
            if (AppearanceItemCaption.Font != null) Caption.Font = AppearanceItemCaption.Font;
            _control.Parent?.Controls.Add(Caption);
            Caption.Visible = IsVisible;
            return TextLocation == Locations.Top ? 0 : Math.Max(0, Caption.PreferredWidth - TextSize.Width);
        }

        /// <summary>Puts the caption to the left of (or above) the control.</summary>
        internal void PlaceCaption(int groupDistance, int shift)
        {
            if (Caption == null) return;
            int distance = TextToControlDistance >= 0 ? TextToControlDistance : groupDistance;
            int height = Math.Max(TextSize.Height, Caption.PreferredHeight);
            if (TextLocation == Locations.Top)
            {
                Caption.Location = new Point(_control.Left, _control.Top - height - distance);
                return;
            }
            _control.SetBounds(_control.Left + shift, _control.Top, _control.Width - shift, _control.Height);
            Caption.Location = new Point(_control.Left - TextSize.Width - shift - distance, _control.Top + (_control.Height - height) / 2);
        }
    }

    public class EmptySpaceItem : LayoutControlItem { }

    public class LayoutItemCollection : Collection<BaseLayoutItem>
    {
        private readonly LayoutControlGroup _owner;

        internal LayoutItemCollection(LayoutControlGroup owner) { _owner = owner; }

        public void AddRange(BaseLayoutItem[] items)
        {
            foreach (var item in items) Add(item);
        }

        protected override void InsertItem(int index, BaseLayoutItem item)
        {
            base.InsertItem(index, item);
            item.Group = _owner;
            item.OnVisibilityChanged();
        }
    }

    public class LayoutControlGroup : BaseLayoutItem
    {
        public LayoutControlGroup() { Items = new LayoutItemCollection(this); }

        public LayoutItemCollection Items { get; }
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public bool GroupBordersVisible { get; set; } = true;
        public OptionsItemText OptionsItemText { get; } = new OptionsItemText();

        internal override void OnVisibilityChanged()
        {
            foreach (var item in Items) item.OnVisibilityChanged();
        }

        /// <summary>Captions of one group share a column as wide as the widest of them.</summary>
        internal void CreateCaptions(int distance)
        {
            int shift = 0;
            foreach (var item in Items)
            {
                if (item is LayoutControlGroup group) group.CreateCaptions(group.OptionsItemText.TextToControlDistance);
                else if (item is LayoutControlItem controlItem) shift = Math.Max(shift, controlItem.CreateCaption());
            }
            foreach (var item in Items.OfType<LayoutControlItem>())
                item.PlaceCaption(distance, shift);
        }
    }

    public class LayoutControl : Panel, ISupportInitialize, IStyleController
    {
        public LayoutControlGroup Root { get; set; }
        public OptionsView OptionsView { get; } = new OptionsView();
        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();

        public void BeginInit() { }

        public void EndInit() => Root?.CreateCaptions(Root.OptionsItemText.TextToControlDistance);
    }
}
