/*
 * Runs a background operation while reporting its progress to a ProgressDlg. Initialize must be
 * called first: it stores the dialog and creates a new cancellation source, and the other members
 * use those fields, so calling them earlier throws a NullReferenceException. Subclasses supply the
 * work in Process and the finishing step in ProcessIsComplete. Each dialog update is run on the
 * dialog's UI thread: it is queued with BeginInvoke when the caller is on another thread, and run
 * directly otherwise. Cancel signals the source that Token exposes, so code doing the work can
 * watch for it.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace SylaTra.Controls
{
    public abstract class ProgressDlgController
    {
        public string Instance { get; set; }
        private ProgressDlg ProgressDlg;
        /// <summary>
        /// Each Initialize call replaces the source, so a token taken before a later Initialize
        /// will not see cancellations made after it.
        /// </summary>
        public CancellationTokenSource Token { get { return this.CancellationTokenSource ; } }
        protected CancellationTokenSource CancellationTokenSource;
        public abstract string InitialProcessingMessage { get; }
        public void Cancel()
        {
            this.CancellationTokenSource.Cancel();
        }
        public void Initialize(ProgressDlg dialog)
        {
            this.ProgressDlg = dialog;
            this.CancellationTokenSource = new CancellationTokenSource();
        }
        public void UpdateProgressBar(string message)
        {
            // InvokeRequired is true when the caller is not on the thread that owns the dialog.
            // BeginInvoke queues the update and returns without waiting, and queued updates run in
            // the order they were posted.
            if (this.ProgressDlg.InvokeRequired)
            {
                this.ProgressDlg.BeginInvoke(new Action(
                    delegate
                    {
                        this.ProgressDlg.UpdateProgressBar(message);
                    }));
            }
            else
            {
                this.ProgressDlg.UpdateProgressBar(message);
            }
        }
        public void UpdateProgressTitle(string title)
        {
            if (this.ProgressDlg.InvokeRequired)
            {
                this.ProgressDlg.BeginInvoke(new Action(
                    delegate
                    {
                        this.ProgressDlg.UpdateProgressBarTitle(title);
                    }));
            }
            else
            {
                this.ProgressDlg.UpdateProgressBarTitle(title);
            }
        }
        public void UpdateProgressBarMax(int max)
        {
            if (this.ProgressDlg.InvokeRequired)
            {
                this.ProgressDlg.BeginInvoke(new Action(
                    delegate
                    {
                        this.ProgressDlg.UpdateProgressBarMaxCount(max);
                    }));
            }
            else
            {
                this.ProgressDlg.UpdateProgressBarMaxCount(max);
            }
        }
        public void IncrementProgressBar()
        {
            if (this.ProgressDlg.InvokeRequired)
            {
                this.ProgressDlg.BeginInvoke(new Action(
                    delegate
                    {
                        this.ProgressDlg.IncrementProgressBar();
                    }));
            }
            else
            {
                this.ProgressDlg.IncrementProgressBar();
            }
        }
        public void ResetProgressBar()
        {
            if (this.ProgressDlg.InvokeRequired)
            {
                this.ProgressDlg.BeginInvoke(new Action(
                    delegate
                    {
                        this.ProgressDlg.ResetProgressBar();
                    }));
            }
            else
            {
                this.ProgressDlg.ResetProgressBar();
            }
        }
        

        /// <summary>
        /// Because the call is moved onto the UI thread, overrides of ProcessIsComplete can touch
        /// controls directly.
        /// </summary>
        protected void CompleteProcessing()
        {
            if (this.ProgressDlg.InvokeRequired)
            {
                this.ProgressDlg.BeginInvoke(new Action(
                    delegate
                    {
                        this.ProcessIsComplete();
                    }));
            }
            else
            {
                this.ProcessIsComplete();
            }
        }
        public void SetCompleteMessage(string message)
        {
            if (this.ProgressDlg.InvokeRequired)
            {
                this.ProgressDlg.BeginInvoke(new Action(
                    delegate
                    {
                        this.ProgressDlg.CommandIsComplete(message);
                    }));
            }
            else
            {
                this.ProgressDlg.CommandIsComplete(message);
            }
        }
        /// <summary>
        /// The update methods move themselves onto the UI thread, so an implementation can report
        /// progress from a worker thread.
        /// </summary>
        public abstract void Process();
        protected abstract void ProcessIsComplete();
    }
}
