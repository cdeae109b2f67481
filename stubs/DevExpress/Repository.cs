// Stands in for DevExpress (DevExpress.XtraEditors.Repository): replacement written from the callers.
using System;
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings of an editor; the owning edit applies them whenever one changes.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool _readOnly, _allowFocused = true;
        private BorderStyles _borderStyle;

        internal event EventHandler Changed;

        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        public string Name { get; set; }
        public bool ReadOnly { get => _readOnly; set { _readOnly = value; OnChanged(); } }
        public bool AllowFocused { get => _allowFocused; set { _allowFocused = value; OnChanged(); } }
        public BorderStyles BorderStyle { get => _borderStyle; set { _borderStyle = value; OnChanged(); } }

        public void BeginInit() { }
        public void EndInit() => OnChanged();
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private bool _useSystemPasswordChar;
        private int _maxLength;

        public string NullText { get; set; }
        public string NullValuePrompt { get; set; }
        public bool NullValuePromptShowForEmptyValue { get; set; }
        public bool UseSystemPasswordChar { get => _useSystemPasswordChar; set { _useSystemPasswordChar = value; OnChanged(); } }
        public int MaxLength { get => _maxLength; set { _maxLength = value; OnChanged(); } }
    }

    /// <summary>Wrapped, multi-line text (used for grid cells).</summary>
    public class RepositoryItemMemoEdit : RepositoryItemTextEdit { }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit() { Buttons.Changed += (s, e) => OnChanged(); }

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        private bool _autoComplete = true;
        private TextEditStyles _textEditStyle;

        public RepositoryItemComboBox() { Items.Changed += (s, e) => OnChanged(); }

        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        public bool AutoComplete { get => _autoComplete; set { _autoComplete = value; OnChanged(); } }
        public TextEditStyles TextEditStyle { get => _textEditStyle; set { _textEditStyle = value; OnChanged(); } }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        private PictureSizeMode _sizeMode;

        public CameraMenuItemVisibility ShowCameraMenuItem { get; set; }
        public PictureSizeMode SizeMode { get => _sizeMode; set { _sizeMode = value; OnChanged(); } }
    }

    public class RepositoryItemCollection : System.Collections.ObjectModel.Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items)
        {
            foreach (var item in items) Add(item);
        }
    }
}
