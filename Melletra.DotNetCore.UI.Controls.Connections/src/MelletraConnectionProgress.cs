using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Melletra.DotNetCore.UI.Controls.Connections
{
    /// <summary>
    /// The busy panel of the connection wizard's waiting pages: a spinner above a caption.
    /// </summary>
    public class MelletraConnectionProgress : PanelControl
    {
        private readonly Label _caption = new Label { Dock = DockStyle.Top, Height = 30, TextAlign = ContentAlignment.MiddleCenter };

        public MelletraConnectionProgress()
        {
            var spinner = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.CenterImage, Image = Properties.Resources.snake };
            Controls.Add(spinner);
            Controls.Add(_caption);
        }

        public void SetText(string text)
        {
            _caption.Text = text;
        }
    }
}
