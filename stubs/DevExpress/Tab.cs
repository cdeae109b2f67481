// Stands in for DevExpress (DevExpress.XtraTab): replacement written from the callers.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public enum TabButtons { None }

    public class XtraTabControl : TabControl, ISupportInitialize
    {
        private readonly List<XtraTabPage> _order = new List<XtraTabPage>();

        public TabButtons HeaderButtons { get; set; }

        public XtraTabPage SelectedTabPage
        {
            get => SelectedTab as XtraTabPage;
            set => SelectedTab = value;
        }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is XtraTabPage page && !_order.Contains(page))
            {
                _order.Add(page);
                page.Owner = this;
            }
        }

        /// <summary>A hidden page leaves the tab strip; shown again it goes back to its place.</summary>
        internal void SetPageVisible(XtraTabPage page, bool visible)
        {
            if (!visible)
            {
                TabPages.Remove(page);
                return;
            }
            if (TabPages.Contains(page)) return;
            int position = _order.TakeWhile(p => p != page).Count(p => TabPages.Contains(p));
            var selected = SelectedTab;
            TabPages.Insert(position, page);
            if (selected != null) SelectedIndex = TabPages.IndexOf(selected);
        }
    }

    public class XtraTabPage : TabPage
    {
        private bool _pageVisible = true;

        internal XtraTabControl Owner { get; set; }

        public bool PageVisible
        {
            get => _pageVisible;
            set
            {
                if (_pageVisible == value) return;
                _pageVisible = value;
                Owner?.SetPageVisible(this, value);
            }
        }
    }
}
