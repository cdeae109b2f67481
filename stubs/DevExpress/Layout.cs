// Stands in for DevExpress (DevExpress.XtraLayout): replacement written from the callers.
// The designer files give every control its final place, so the layout control keeps those places,
// draws each item's caption beside its control and hides or shows an item's control and caption
// with the item's Visibility.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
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
    public enum SizeConstraintsType { Default, Custom }

    public enum TextAlignModeItem { UseParentOptions, CustomSize }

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

        /// <summary>Puts a label with the item's text to the left of (or above) its control.</summary>
        internal void CreateCaption(int groupDistance)
        {
            if (Caption != null || _control == null || !TextVisible || string.IsNullOrEmpty(Text)) return;
            int distance = TextToControlDistance >= 0 ? TextToControlDistance : groupDistance;
            Caption = new Label { Text = Text, AutoSize = true, BackColor = Color.Transparent };
            if (AppearanceItemCaption.Font != null) Caption.Font = AppearanceItemCaption.Font;
            var size = new Size(Math.Max(TextSize.Width, Caption.PreferredWidth), Math.Max(TextSize.Height, Caption.PreferredHeight));
            Caption.Location = TextLocation == Locations.Top
                ? new Point(_control.Left, _control.Top - size.Height - distance)
                : new Point(_control.Left - size.Width - distance, _control.Top + (_control.Height - size.Height) / 2);
            _control.Parent?.Controls.Add(Caption);
            Caption.Visible = IsVisible;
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

        internal void CreateCaptions(int distance)
        {
            foreach (var item in Items)
            {
                if (item is LayoutControlGroup group) group.CreateCaptions(group.OptionsItemText.TextToControlDistance);
                else if (item is LayoutControlItem controlItem) controlItem.CreateCaption(distance);
            }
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
