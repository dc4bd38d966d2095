using System;
using System.Windows.Forms;

namespace YouBook
{
    /// <summary>
    /// Shows the splash, which loads the shelf in its Load and closes itself, then the main
    /// window; the program ends when the main window closes. minimumMs is the least time the
    /// splash stays up (0: none).
    /// </summary>
    internal class SplashApplicationContext : ApplicationContext
    {
        private readonly MainFrm mainFrm;
        private readonly DateTime shownAt = DateTime.Now;
        private readonly int minimumMs;

        public SplashApplicationContext(MainFrm mainForm, SplashForm splashForm, int minimumMs)
        {
            this.mainFrm = mainForm;
            this.minimumMs = minimumMs;
            splashForm.FormClosing += SplashForm_FormClosing;
            splashForm.FormClosed += SplashForm_FormClosed;
            splashForm.Show();
        }

        private void SplashForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            int left = minimumMs - (int)(DateTime.Now - shownAt).TotalMilliseconds;
            if (left > 0)
            {
                // Keeps the splash up for the rest of the minimum time, then closes it again.
                e.Cancel = true;
                Timer wait = new Timer();
                wait.Interval = left;
                wait.Tick += delegate { wait.Dispose(); ((Form)sender).Close(); };
                wait.Start();
            }
        }

        private void SplashForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.MainForm = mainFrm;
            mainFrm.Show();
        }
    }
}
