using System;
using System.Drawing;
using System.Windows.Forms;

namespace SylaTra.Controls
{
    /// <summary>
    /// Shows a confirm message, then runs the controller's Process when Start is pressed and
    /// reports its progress until CommandIsComplete. Cancel before the end calls the controller's
    /// Cancel and closes the dialog.
    /// </summary>
    public class ProgressDlg : Form
    {
        private readonly ProgressDlgController _controller;
        private readonly bool _selectInstance;
        private readonly string _instance;
        private readonly Label _messageLabel;
        private readonly ProgressBar _progressBar;
        private readonly Button _startButton;
        private readonly Button _cancelButton;
        private bool _running;

        /// <param name="selectInstance">The user picks the connection on Start; it becomes the controller's Instance.</param>
        /// <param name="instance">The connection preselected in that pick, or null for the default one.</param>
        /// <param name="askToStart">Wait for Start; when false the controller starts as soon as the dialog shows.</param>
        public ProgressDlg(ProgressDlgController controller, bool selectInstance, string instance, bool askToStart)
        {
            this._controller = controller;
            this._selectInstance = selectInstance;
            this._instance = instance;

            this.Text = "Melletra";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Padding = new Padding(10);
            this.Size = new Size(560, 220);

            this._messageLabel = new Label { Dock = DockStyle.Fill };
            this._progressBar = new ProgressBar { Dock = DockStyle.Bottom, Height = 23, Minimum = 0, Step = 1 };
            this._startButton = new Button { Text = "Start", AutoSize = true };
            this._cancelButton = new Button { Text = "Cancel", AutoSize = true };
            this._startButton.Click += (s, e) => this.Start();
            this._cancelButton.Click += (s, e) => this.Close();

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40, Padding = new Padding(0, 6, 0, 0) };
            buttons.Controls.Add(this._cancelButton);
            buttons.Controls.Add(this._startButton);

            this.Controls.Add(this._messageLabel);
            this.Controls.Add(this._progressBar);
            this.Controls.Add(buttons);
            this.AcceptButton = this._startButton;

            if (!askToStart)
            {
                this.Shown += (s, e) => this.Start();
            }
        }

        public void UpdateInitialMessage(string message)
        {
            this._messageLabel.Text = message;
        }

        public void UpdateProgressBar(string message)
        {
            this._messageLabel.Text = message;
        }

        public void UpdateProgressBarTitle(string title)
        {
            this.Text = title;
        }

        public void UpdateProgressBarMaxCount(int max)
        {
            this._progressBar.Maximum = Math.Max(max, 0);
        }

        public void IncrementProgressBar()
        {
            // PerformStep stops at Maximum, so a controller counting past it does not throw.
            this._progressBar.PerformStep();
        }

        public void ResetProgressBar()
        {
            this._progressBar.Value = 0;
        }

        /// <summary>
        /// Shows the final message; the remaining button only closes the dialog.
        /// </summary>
        public void CommandIsComplete(string message)
        {
            this._running = false;
            this._messageLabel.Text = message;
            this._progressBar.Value = this._progressBar.Maximum;
            this._startButton.Visible = false;
            this._cancelButton.Text = "Close";
        }

        private void Start()
        {
            if (this._selectInstance)
            {
                using (var connectionDlg = new MelletraConnectionDlg())
                {
                    if (this._instance != null)
                    {
                        connectionDlg.Instance = this._instance;
                    }
                    if (connectionDlg.ShowDialog(this) != DialogResult.OK || string.IsNullOrEmpty(connectionDlg.Instance))
                    {
                        return;
                    }
                    this._controller.Instance = connectionDlg.Instance;
                }
            }

            this._startButton.Enabled = false;
            this._running = true;
            this._messageLabel.Text = this._controller.InitialProcessingMessage;
            this._controller.Process();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing while the controller runs (Cancel button or the window's close box) cancels it.
            if (this._running)
            {
                this._controller.Cancel();
                this._running = false;
            }
            base.OnFormClosing(e);
        }
    }
}
