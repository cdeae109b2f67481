// Stands in for Add-in Express's ribbon controls (AddinExpress.MSO): components that describe the
// add-in's ribbon tab. They only hold what the designer and the add-in set; the start
// (stubs/ExcelHost) draws them, follows Caption/Enabled/Visible, and calls PerformClick /
// PerformAction when the user clicks one.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    public enum ADXRibbons
    {
        msrExcelWorkbook = 1
    }

    public enum ADXRibbonXControlSize
    {
        Regular,
        Large
    }

    /// <summary>The control a ribbon event comes from.</summary>
    public interface IRibbonControl
    {
        string Id { get; }
    }

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public delegate void ADXRibbonOnActionSelected_EventHandler(object sender, IRibbonControl control, string selectedId, int selectedIndex);

    public abstract class ADXRibbonControl : Component, IRibbonControl
    {
        protected ADXRibbonControl(IContainer container)
        {
            container.Add(this);
        }

        public string Id { get; set; }

        public string Caption { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Visible { get; set; } = true;

        public ADXRibbons Ribbons { get; set; }

        /// <summary>Index into ImageList; -1 for none.</summary>
        public int Image { get; set; } = -1;

        public ImageList ImageList { get; set; }

        public Color ImageTransparentColor { get; set; }

        public ADXRibbonXControlSize Size { get; set; }
    }

    public class ADXRibbonTab : ADXRibbonControl
    {
        public ADXRibbonTab(IContainer container) : base(container) { }

        public string InsertAfterId { get; set; }

        public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
    }

    public class ADXRibbonGroup : ADXRibbonControl
    {
        public ADXRibbonGroup(IContainer container) : base(container) { }

        public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
    }

    public class ADXRibbonMenu : ADXRibbonControl
    {
        public ADXRibbonMenu(IContainer container) : base(container) { }

        public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
    }

    public class ADXRibbonButton : ADXRibbonControl
    {
        public ADXRibbonButton(IContainer container) : base(container) { }

        public event ADXRibbonOnAction_EventHandler OnClick;

        /// <summary>What the host calls when the user clicks the button.</summary>
        public void PerformClick()
        {
            OnClick?.Invoke(this, this, false);
        }
    }

    public class ADXRibbonSeparator : ADXRibbonControl
    {
        public ADXRibbonSeparator(IContainer container) : base(container) { }
    }

    /// <summary>A separator in a menu, with an optional title.</summary>
    public class ADXRibbonMenuSeparator : ADXRibbonControl
    {
        public ADXRibbonMenuSeparator(IContainer container) : base(container) { }
    }

    public class ADXRibbonItem : ADXRibbonControl
    {
        public ADXRibbonItem(IContainer container) : base(container) { }
    }

    public class ADXRibbonGallery : ADXRibbonControl
    {
        public ADXRibbonGallery(IContainer container) : base(container) { }

        public List<ADXRibbonItem> Items { get; } = new List<ADXRibbonItem>();

        public int Rows { get; set; }

        public event ADXRibbonOnActionSelected_EventHandler OnAction;

        /// <summary>What the host calls when the user picks Items[index].</summary>
        public void PerformAction(int index)
        {
            OnAction?.Invoke(this, this, Items[index].Id, index);
        }
    }
}
