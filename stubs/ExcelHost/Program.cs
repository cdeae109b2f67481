// The start: does Excel's part for the SylaTra add-in. A window with the add-in's ribbon tab and
// the active workbook's sheets (stand-in Excel of stubs/Excel) as editable grids; it loads
// SylaTra.SylaTraModule as Office loads an add-in. Usage: ExcelHost.exe [file.csv]
// (the CSV fills the first sheet).
using System;
using System.Windows.Forms;

namespace ExcelHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new HostForm(args.Length > 0 ? args[0] : null));
        }
    }
}
