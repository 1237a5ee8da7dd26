using System;
using System.Drawing;
using System.Windows.Forms;

using WebScraper.Properties;

namespace WebScraper
{
    /// <summary>
    /// The main window: it opens where it was closed last time.
    /// </summary>
    public class MainForm : Form
    {
        public MainForm(string[] args)
        {
            Text = AppBootstrap.Launcher.GetTitleWithVersion();
            StartPosition = FormStartPosition.Manual;
            Location = new Point(Settings.Default.FormLeft, Settings.Default.FormTop);
            Size = new Size(Settings.Default.FormWidth, Settings.Default.FormHeight);
            if (Settings.Default.FormMaximized)
            {
                WindowState = FormWindowState.Maximized;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Settings.Default.FormMaximized = (WindowState == FormWindowState.Maximized);
            Rectangle bounds = (WindowState == FormWindowState.Normal ? Bounds : RestoreBounds);
            Settings.Default.FormLeft = bounds.Left;
            Settings.Default.FormTop = bounds.Top;
            Settings.Default.FormWidth = bounds.Width;
            Settings.Default.FormHeight = bounds.Height;
            Settings.Default.Save();
            base.OnFormClosed(e);
        }
    }
}
