// Stands in for DevExpress (DevExpress.XtraEditors): replacement written from the callers,
// thin subclasses of System.Windows.Forms controls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, Horizontal, Vertical }

    public enum ImageLocation { MiddleLeft }

    /// <summary>Supplies the look of the editors placed on it (a LayoutControl).</summary>
    public interface IStyleController { }

    public class XtraForm : Form
    {
        public XtraForm() { Appearance = new AppearanceObject(this); }

        public AppearanceObject Appearance { get; }
    }

    /// <summary>
    /// XtraMessageBox here shows the plain Windows MessageBox, not the skinned DevExpress message
    /// dialog.
    /// </summary>
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            => MessageBox.Show(text, caption, buttons, icon);

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            => MessageBox.Show(owner, text, caption, buttons, icon);
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        public PanelControl() { Appearance = new AppearanceObject(this); }

        public AppearanceObject Appearance { get; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LabelControl : Label
    {
        private string _text = "";
        private bool _allowHtmlString;
        private LabelAutoSizeMode _autoSizeMode;

        public LabelControl()
        {
            Appearance = new AppearanceObject(this);
            AutoSize = true;
        }

        public AppearanceObject Appearance { get; }
        public IStyleController StyleController { get; set; }

        /// <summary>Vertical keeps the width and grows the height to the wrapped text.</summary>
        public LabelAutoSizeMode AutoSizeMode
        {
            get => _autoSizeMode;
            set
            {
                _autoSizeMode = value;
                AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal;
                FitHeight();
            }
        }

        /// <summary>When set, the text may hold formatting tags; they are not drawn.</summary>
        public bool AllowHtmlString
        {
            get => _allowHtmlString;
            set { _allowHtmlString = value; Text = _text; }
        }

        public override string Text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                base.Text = _allowHtmlString ? Utils.Drawing.Helpers.HtmlStringHelper.PlainText(_text) : _text;
                FitHeight();
            }
        }

        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); FitHeight(); }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); FitHeight(); }

        private void FitHeight()
        {
            if (_autoSizeMode != LabelAutoSizeMode.Vertical || Width <= 0) return;
            int height = base.Text.Length == 0 ? 0
                : TextRenderer.MeasureText(base.Text, Font, new Size(Width, int.MaxValue), TextFormatFlags.WordBreak).Height;
            if (Height != height) Height = height;
        }
    }

    /// <summary>A button that paints itself, so its caption shows at any height.</summary>
    public class SimpleButton : Button
    {
        private BorderStyles _buttonStyle;
        private bool _hot, _pressed;

        public SimpleButton() { Appearance = new AppearanceObject(this); }

        public AppearanceObject Appearance { get; }
        public IStyleController StyleController { get; set; }
        /// <summary>
        /// LookAndFeel is held but never read. The button paints with its own BackColor and
        /// hover/press shading instead of a DevExpress skin.
        /// </summary>
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public bool AutoWidthInLayoutControl { get; set; }

        public BorderStyles ButtonStyle
        {
            get => _buttonStyle;
            set { _buttonStyle = value; Invalidate(); }
        }

        protected override void OnMouseEnter(EventArgs e) { _hot = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { _hot = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { _pressed = true; Invalidate(); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { _pressed = false; Invalidate(); base.OnMouseUp(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            var back = BackColor;
            if (_pressed) back = ControlPaint.Dark(back, 0.05f);
            else if (_hot && Enabled) back = ControlPaint.Light(back);
            using (var brush = new SolidBrush(back)) e.Graphics.FillRectangle(brush, ClientRectangle);
            if (_buttonStyle != BorderStyles.NoBorder)
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            if (Image != null)
                e.Graphics.DrawImage(Image, 3, (Height - Image.Height) / 2);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            if (Focused && ShowFocusCues)
                ControlPaint.DrawFocusRectangle(e.Graphics, Rectangle.Inflate(ClientRectangle, -3, -3));
        }
    }

    /// <summary>An editor: a box that hosts one WinForms control and applies its Properties to it.</summary>
    public abstract class BaseEdit : Control
    {
        internal readonly Control Editor;
        private readonly RepositoryItem _properties;

        protected BaseEdit(Control editor, RepositoryItem properties)
        {
            Editor = editor;
            _properties = properties;
            editor.Dock = DockStyle.Fill;
            editor.TextChanged += (s, e) => OnEditValueChanged();
            Controls.Add(editor);
            properties.Changed += (s, e) => ApplyProperties();
            ApplyProperties();
        }

        public RepositoryItem Properties => _properties;
        public IStyleController StyleController { get; set; }

        public event EventHandler EditValueChanged;

        public virtual object EditValue
        {
            get => Text;
            set => Text = value?.ToString() ?? "";
        }

        public override string Text
        {
            get => Editor?.Text ?? "";
            set { if (Editor != null) Editor.Text = value; }
        }

        public new bool Focus() => Editor.Focus();

        protected void OnEditValueChanged() => EditValueChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void ApplyProperties()
        {
            Editor.TabStop = _properties.AllowFocused;
        }
    }

    public class TextEdit : BaseEdit
    {
        public TextEdit() : this(new TextBox(), new RepositoryItemTextEdit()) { }

        protected TextEdit(Control editor, RepositoryItemTextEdit properties) : base(editor, properties) { }

        public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)base.Properties;

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            if (Editor is TextBox box)
            {
                box.UseSystemPasswordChar = Properties.UseSystemPasswordChar;
                // In DevExpress, a MaxLength of zero means no limit. This stub instead maps zero
                // to the TextBox default of 32767 characters.
                box.MaxLength = Properties.MaxLength > 0 ? Properties.MaxLength : 32767;
                box.ReadOnly = Properties.ReadOnly;
                box.BorderStyle = Properties.BorderStyle == BorderStyles.NoBorder ? BorderStyle.None : BorderStyle.Fixed3D;
            }
        }
    }

    /// <summary>A text box with the editor buttons of Properties.Buttons beside it.</summary>
    public class ButtonEdit : TextEdit
    {
        private readonly List<SimpleButton> _buttons = new List<SimpleButton>();

        public ButtonEdit() : this(new TextBox(), new RepositoryItemButtonEdit()) { }

        protected ButtonEdit(Control editor, RepositoryItemButtonEdit properties) : base(editor, properties) { }

        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;

        public event ButtonPressedEventHandler ButtonClick;

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            foreach (var b in _buttons) { Controls.Remove(b); b.Dispose(); }
            _buttons.Clear();
            foreach (var editorButton in Properties.Buttons)
            {
                if (!editorButton.Visible) continue;
                var button = new SimpleButton
                {
                    Text = editorButton.Caption,
                    Image = editorButton.Image,
                    Enabled = editorButton.Enabled,
                    Dock = editorButton.IsLeft ? DockStyle.Left : DockStyle.Right,
                    Width = editorButton.Width > 0 ? editorButton.Width
                        : TextRenderer.MeasureText(editorButton.Caption ?? "", Font).Width + 16,
                };
                // ButtonClick always gets an empty ButtonPressedEventArgs, so handlers cannot tell
                // which button was pressed. In DevExpress, e.Button names that button.
                button.Click += (s, e) => ButtonClick?.Invoke(this, new ButtonPressedEventArgs());
                _buttons.Add(button);
                Controls.Add(button);
            }
            Editor.BringToFront();
        }
    }

    /// <summary>A drop-down list of Properties.Items.</summary>
    public class ComboBoxEdit : ButtonEdit
    {
        public ComboBoxEdit() : base(new ComboBox(), new RepositoryItemComboBox()) { }

        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)base.Properties;

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            var combo = (ComboBox)Editor;
            combo.DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            combo.AutoCompleteMode = Properties.AutoComplete ? AutoCompleteMode.SuggestAppend : AutoCompleteMode.None;
            combo.AutoCompleteSource = AutoCompleteSource.ListItems;
            combo.MaxLength = Properties.MaxLength;
            // ReadOnly disables and greys out the whole combo here. DevExpress keeps a read-only
            // editor enabled and only blocks changes.
            combo.Enabled = !Properties.ReadOnly;
            combo.BeginUpdate();
            combo.Items.Clear();
            foreach (var item in Properties.Items) combo.Items.Add(item);
            combo.EndUpdate();
        }
    }

    /// <summary>Shows the image held in EditValue.</summary>
    public class PictureEdit : BaseEdit
    {
        private object _value;

        public PictureEdit() : base(new PictureBox(), new RepositoryItemPictureEdit()) { }

        public new RepositoryItemPictureEdit Properties => (RepositoryItemPictureEdit)base.Properties;

        public override object EditValue
        {
            get => _value;
            set
            {
                _value = value;
                ((PictureBox)Editor).Image = value as Image
                    ?? (value is byte[] bytes ? Image.FromStream(new MemoryStream(bytes)) : null);
                OnEditValueChanged();
            }
        }

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            var picture = (PictureBox)Editor;
            picture.SizeMode = Properties.SizeMode == PictureSizeMode.Zoom ? PictureBoxSizeMode.Zoom
                : Properties.SizeMode == PictureSizeMode.Stretch ? PictureBoxSizeMode.StretchImage : PictureBoxSizeMode.Normal;
            picture.BorderStyle = Properties.BorderStyle == BorderStyles.NoBorder ? BorderStyle.None : BorderStyle.FixedSingle;
        }
    }
}
