using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObsaDex.Utilities
{
    /// <summary>
    /// A browser window whose Navigating event also fires for an address that was reached by a
    /// redirect, which the browser control itself does not announce.
    /// </summary>
    public class WebBrowserThatFiresNavigatingForRedirects : Form
    {
        private readonly WebBrowser _browser = new WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };
        private Uri _lastNavigating;

        public event WebBrowserNavigatingEventHandler Navigating;

        public WebBrowserThatFiresNavigatingForRedirects()
        {
            ClientSize = new Size(800, 600);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(_browser);
            _browser.Navigating += (s, e) =>
            {
                _lastNavigating = e.Url;
                OnNavigating(e);
            };
            _browser.Navigated += (s, e) =>
            {
                if (e.Url == _lastNavigating)
                    return;
                // Reached through a redirect.
                _lastNavigating = e.Url;
                OnNavigating(new WebBrowserNavigatingEventArgs(e.Url, null));
            };
        }

        public void Navigate(Uri url)
        {
            _browser.Navigate(url);
        }

        public void HideBrowser()
        {
            _browser.Visible = false;
        }

        private void OnNavigating(WebBrowserNavigatingEventArgs e)
        {
            if (Navigating != null)
                Navigating(this, e);
        }
    }
}
