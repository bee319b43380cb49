/*
 * Keeps a status window responsive while the calling thread is busy. ShowSplashScreen starts an
 * STA thread whose message loop owns the form. UpdateAction sets the label through Invoke on that
 * thread, and CloseForm closes the form there, which ends Application.Run and the thread. The
 * static splash field links them and is read and cleared under the sync lock.
 */
namespace MaintenanceTool
{
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Small borderless window showing the current action. It runs on its own thread with its own
    /// message loop, so the static methods can be called from any thread; UpdateAction and
    /// CloseForm do nothing when no splash is shown.
    /// </summary>
    public class SplashScreen : Form
    {
        private static readonly object sync = new object();
        private static SplashScreen splash;
        private Label label_action;

        public SplashScreen()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns once the window is shown; does nothing when one is already shown.
        /// </summary>
        public static void ShowSplashScreen()
        {
            lock (sync)
            {
                if (splash != null)
                {
                    return;
                }
                // The lock is held until Shown fires, so an UpdateAction or CloseForm from another
                // thread waits for the form instead of finding splash null.
                ManualResetEvent shown = new ManualResetEvent(false);
                Thread thread = new Thread(() =>
                {
                    SplashScreen form = new SplashScreen();
                    form.Shown += (sender, e) =>
                    {
                        splash = form;
                        shown.Set();
                    };
                    Application.Run(form);
                });
                thread.IsBackground = true;
                // WinForms needs a single-threaded apartment; the thread is a background thread so
                // an open splash does not keep the process alive.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                shown.WaitOne();
            }
        }

        public static void UpdateAction(string text)
        {
            lock (sync)
            {
                SplashScreen form = splash;
                if (form != null && !form.IsDisposed)
                {
                    // Invoke blocks until the splash thread has set the text.
                    form.Invoke(new Action(() => form.label_action.Text = text));
                }
            }
        }

        public static void CloseForm()
        {
            lock (sync)
            {
                SplashScreen form = splash;
                // Cleared first, so the next ShowSplashScreen opens a new window instead of
                // returning early.
                splash = null;
                if (form != null && !form.IsDisposed)
                {
                    form.Invoke(new Action(form.Close));
                }
            }
        }

        private void InitializeComponent()
        {
            this.label_action = new Label();
            base.SuspendLayout();
            this.label_action.BorderStyle = BorderStyle.FixedSingle;
            this.label_action.Dock = DockStyle.Fill;
            this.label_action.Name = "label_action";
            this.label_action.TextAlign = ContentAlignment.MiddleCenter;
            base.AutoScaleDimensions = new SizeF(8f, 16f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.BackColor = SystemColors.Window;
            base.ClientSize = new Size(400, 100);
            base.Controls.Add(this.label_action);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Name = "SplashScreen";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            base.TopMost = true;
            base.ResumeLayout(false);
        }
    }
}
