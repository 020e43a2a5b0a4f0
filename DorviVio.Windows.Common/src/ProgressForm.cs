/*
 * Shows a modal progress dialog while a caller-supplied task runs on a background thread.
 * StartProgressTask starts the worker and then blocks in ShowDialog. The worker waits for the
 * window handle, runs beforeStart on the UI thread, runs the task with a cancellation token, runs
 * afterFinish on the UI thread, and calls Finish, whose OK result closes the dialog. The public
 * setters may be called from the worker. Closing any other way than Finish or Cancel asks for
 * confirmation, and a confirmed cancel signals the token and aborts the worker.
 */
using DorviVio.Windows.Common.Properties;
using GalsaRio.Log;
using System;
using System.Threading;
using System.Windows.Forms;

namespace DorviVio.Windows.Common
{
    public class ProgressForm<T> : Form
    {
        CancellationTokenSource f_cancellationTokenSource;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar ProgressBar;
        private System.Windows.Forms.Button CancelBtn;
        protected System.Windows.Forms.Label MessageLabel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panelCancel;

        public ProgressForm()
        {
            InitializeComponent();
            ProgressBar.Value = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.MessageLabel = new System.Windows.Forms.Label();
            this.ProgressBar = new System.Windows.Forms.ProgressBar();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panelCancel = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panelCancel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MessageLabel
            // 
            this.MessageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MessageLabel.Location = new System.Drawing.Point(0, 0);
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Size = new System.Drawing.Size(311, 29);
            this.MessageLabel.TabIndex = 0;
            this.MessageLabel.Text = "Progress info";
            this.MessageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ProgressBar
            // 
            this.ProgressBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ProgressBar.Location = new System.Drawing.Point(0, 6);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(311, 21);
            this.ProgressBar.Step = 1;
            this.ProgressBar.TabIndex = 1;
            this.ProgressBar.Value = 10;
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.CancelBtn.Location = new System.Drawing.Point(116, 5);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(75, 23);
            this.CancelBtn.TabIndex = 2;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.MessageLabel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(10, 10);
            this.panel1.MinimumSize = new System.Drawing.Size(311, 29);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(311, 29);
            this.panel1.TabIndex = 3;
            // 
            // panel2
            // 
            this.panel2.AutoSize = true;
            this.panel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel2.Controls.Add(this.ProgressBar);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(10, 39);
            this.panel2.MinimumSize = new System.Drawing.Size(311, 33);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this.panel2.Size = new System.Drawing.Size(311, 33);
            this.panel2.TabIndex = 4;
            // 
            // panelCancel
            // 
            this.panelCancel.AutoSize = true;
            this.panelCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelCancel.Controls.Add(this.CancelBtn);
            this.panelCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCancel.Location = new System.Drawing.Point(10, 72);
            this.panelCancel.MinimumSize = new System.Drawing.Size(311, 24);
            this.panelCancel.Name = "panelCancel";
            this.panelCancel.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.panelCancel.Size = new System.Drawing.Size(311, 29);
            this.panelCancel.TabIndex = 5;
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(331, 111);
            this.Controls.Add(this.panelCancel);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = DorviVio.Windows.Common.Properties.Resources.dorvivio_logo_icon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = " DorviVio";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgressForm_FormClosing);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panelCancel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Returns the task's result, or default(T) when task is null, throws, or has not finished
        /// before the dialog is cancelled. parameter is passed unchanged to all three callbacks.
        /// taskRes is written by the worker and read here only after ShowDialog returns.
        /// </summary>
        public T StartProgressTask(string caption, object parameter, Action<ProgressForm<T>, object> beforeStart, Func<ProgressForm<T>, CancellationToken, object, T> task, Action<ProgressForm<T>, object> afterFinish)
        {
            if (!string.IsNullOrEmpty(caption))
            {
                Text = caption;
            }

            // set up cancelation token source.
            f_cancellationTokenSource = new CancellationTokenSource();

            T taskRes = default(T);
            try
            {
                Thread t_acapella = new Thread(new ParameterizedThreadStart((object thdParameter) =>
                {
                    try
                    {
                        // Control.Invoke needs a window handle, which ShowDialog creates on the UI
                        // thread after this thread has started, so the worker polls every 100 ms
                        // until the handle exists.
                        while (!this.IsHandleCreated)
                        {
                            Thread.Sleep(100);
                        }

                        if (beforeStart != null)
                        {
                            this.Invoke(new System.Action(()=> { beforeStart?.Invoke(this, parameter); }));
                        }

                        // Runs on the worker thread. The task must use SetMessage,
                        // UpdateProgressBar and the other setters rather than touching controls
                        // directly, and should watch the token.
                        taskRes = (task == null) ? default(T) :
                                    task(this, f_cancellationTokenSource.Token, parameter);
                    }
                    catch (Exception e2)
                    {
                        if (e2 is ThreadAbortException)
                        {
                            Logger.Warn("Aborted!");
                        }
                        else
                        {
                            Logger.Error(e2);
                        }
                    }
                    finally
                    {
                        // The nested finally makes Finish run even when afterFinish throws.
                        try 
                        { 
                            if(afterFinish != null)
                            {

                                this.Invoke(new System.Action(() => { afterFinish?.Invoke(this, parameter); }));
                            } 
                        }
                        finally 
                        { 
                            Finish(); 
                        }
                    }
                }));
                t_acapella.IsBackground = true;
                t_acapella.Start();

                // ShowDialog returns OK after Finish, Abort after Cancel, and Cancel after a
                // confirmed close. Only Cancel stops the worker, so a Cancel() call closes the
                // window while the task keeps running.
                if (ShowDialog() == DialogResult.Cancel)
                {
                    // If you are aborting the thread (t_acapella.Abort)
                    // You are responsible for cleanup for whatever resources were only local at the time
                    f_cancellationTokenSource.Cancel();
                    t_acapella.Abort();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return taskRes;
        }

        private bool ConfirmCancelling()
        {
            return MessageBox.Show("Are you sure to cancel ?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Like the setters below it, this does nothing once the form is disposed. Off the UI
        /// thread it posts itself with BeginInvoke without waiting, and it ignores any error from
        /// posting, such as when the handle is gone.
        /// </summary>
        public void SetMessage(string Msg)
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(new Action<string>(SetMessage), Msg);
                }
                catch { }
            }
            else
            {
                MessageLabel.Text = Msg;
            }
        }

        public void SetCancellable(bool isCancellable)
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(new Action<bool>(SetCancellable), isCancellable);
                }
                catch { }
            }
            else
            {
                CancelBtn.Enabled = isCancellable;
                CancelBtn.Visible = isCancellable;
            }
        }

        public void SetProgressMode(ProgressBarStyle mode)
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(new Action<ProgressBarStyle>(SetProgressMode), mode);
                }
                catch { }
            }
            else
            {
                ProgressBar.Style = mode;
            }
        }

        public void UpdateProgressBar(int Max, double Value)
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(new Action<int, double>(UpdateProgressBar), Max, Value);
                }
                catch { }
            }
            else
            {
                // Maximum is set before Value, and a Value below Minimum is skipped.
                // Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4. Callers
                // must keep Value within Max, because ProgressBar rejects values above Maximum.
                ProgressBar.Maximum = Max;

                if (Value >= this.ProgressBar.Minimum)
                {
                    ProgressBar.Value = Convert.ToInt32(Value);
                }
            }
        }

        public void Finish()
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(new Action(Finish));
                }
                catch { }
            }
            else
            {
                // OK is neither None nor Cancel, so the closing handler lets the dialog close
                // without asking.
                DialogResult = DialogResult.OK;
            }
        }

        public void Cancel()
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(new Action(Cancel));
                }
                catch { }
            }
            else
            {
                DialogResult = DialogResult.Abort;
            }
        }

        private void ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only closes not started by Finish or Cancel reach here, such as the Cancel button or
            // the close box. Confirming keeps the Cancel result; declining sets e.Cancel so the
            // form stays open.
            if (DialogResult == DialogResult.None || DialogResult == DialogResult.Cancel)
            {
                if (ConfirmCancelling())
                {
                    DialogResult = DialogResult.Cancel;
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }
    }
}
