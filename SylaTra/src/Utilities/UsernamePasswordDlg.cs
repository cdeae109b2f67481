/*
 * Shows a modal credentials dialog built entirely in code and keeps what was typed. Initialize
 * lays out two labelled text boxes with OK and Cancel buttons and blocks in ShowDialog. It then
 * copies both boxes into Username and Password and returns which button closed the form.
 */
namespace SylaTra.Utilities
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    public class UsernamePasswordDlg
    {
        public UsernamePasswordDlg()
        {
            
        }

        /// <summary>
        /// Both properties stay null until Initialize has returned.
        /// </summary>
        public string Username { get; private set; }
        public string Password { get; private set; }

        public DialogResult Initialize()
        {
            Form form = new Form();
            var label = new Label();
            var textBox = new TextBox();
            Label label2 = new Label();
            TextBox textBox2 = new TextBox();

            var buttonOk = new Button();
            var buttonCancel = new Button();


            form.Text = "Get Credentials";
            buttonOk.Text = "OK";
            buttonCancel.Text = "Cancel";
            // Setting DialogResult on a button makes clicking it close the modal form with that
            // result.
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;


            label.SetBounds(9, 18, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            label.Text = "Username: ";

            label2.SetBounds(9, 65, 372, 13);
            textBox2.SetBounds(12, 83, 372, 20);
            label2.Text = "Password: ";

            textBox2.UseSystemPasswordChar = true;


            buttonOk.SetBounds(228, 120, 75, 23);
            buttonCancel.SetBounds(309, 120, 75, 23);


            label.AutoSize = true;
            textBox.Anchor |= AnchorStyles.Right;
            label2.AutoSize = true;
            textBox2.Anchor |= AnchorStyles.Right;

            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            
            form.ClientSize = new Size(396, 150);
            form.Controls.AddRange(new Control[] { label, textBox, label2, textBox2, buttonOk, buttonCancel });
            // The width becomes the larger of 300 and the first label's right edge plus 10,
            // replacing the 396 set above. Anchored controls follow the change: at 300 wide the
            // right-anchored buttons move 96 pixels left, so OK goes from x 228 to 132.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            // Enter clicks OK and Esc clicks Cancel.
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();
            // The text is copied whatever the result, so after Cancel the properties still hold
            // what was typed.
            this.Username = textBox.Text;
            this.Password = textBox2.Text;
            return dialogResult;
        }
    }
}
