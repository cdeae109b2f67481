// Stands in for Add-in Express (AddinExpress.MSO), which no registry here serves: the add-in module
// and the Excel application events it offers. The start (stubs/ExcelHost) plays Office's part: it
// sets HostApplication, raises AddinStartupComplete and activates the workbook.
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace AddinExpress.MSO
{
    public enum ADXOfficeHostApp
    {
        ohaExcel = 1
    }

    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);

    public delegate void ADXHostActiveObject_EventHandler(object sender, object hostObj);

    public class ADXAddinModule : Component
    {
        private object _hostApplication;

        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        /// <summary>The module last created.</summary>
        public static ADXAddinModule CurrentInstance { get; private set; }

        public string AddinName { get; set; }

        public ADXOfficeHostApp SupportedApps { get; set; }

        /// <summary>
        /// The Office application the add-in runs in. Setting an Excel application joins the
        /// module's ADXExcelAppEvents to that application's events.
        /// </summary>
        public object HostApplication
        {
            get => _hostApplication;
            set
            {
                _hostApplication = value;
                if (value is _Application excel && GetContainer() != null)
                {
                    foreach (ADXExcelAppEvents events in GetContainer().Components.OfType<ADXExcelAppEvents>())
                        excel.WorkbookActivate += wb => events.OnWorkbookActivate(wb);
                }
            }
        }

        public event ADXEvents_EventHandler AddinStartupComplete;

        /// <summary>The container holding the module's ribbon controls and event components.</summary>
        public virtual IContainer GetContainer() => null;

        /// <summary>Raised by the host once the add-in is loaded and the host is ready.</summary>
        public void RaiseAddinStartupComplete()
        {
            AddinStartupComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>COM registration with Office; the start loads the module itself, so nothing is registered.</summary>
        public static void ADXRegister(Type t)
        {
        }

        public static void ADXUnregister(Type t)
        {
        }

        /// <summary>Removes the add-in's controls from Office; the start builds and drops its own.</summary>
        public virtual void UninstallControls()
        {
        }
    }

    /// <summary>The Excel application's events, as the module receives them.</summary>
    public class ADXExcelAppEvents : Component
    {
        public ADXExcelAppEvents(IContainer container)
        {
            container.Add(this);
        }

        public event ADXHostActiveObject_EventHandler WorkbookActivate;

        internal void OnWorkbookActivate(Workbook wb)
        {
            WorkbookActivate?.Invoke(this, wb);
        }
    }
}
