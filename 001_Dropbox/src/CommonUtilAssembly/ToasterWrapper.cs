using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CommonUtilAssembly
{
    /// <summary>
    /// Shows a notification balloon from the notification area; a click on it runs onClick.
    /// </summary>
    public static class ToasterWrapper
    {
        public static void DisplayToaster(string title, string message, string iconPath, Action onClick)
        {
            var notifyIcon = new NotifyIcon
            {
                Icon = File.Exists(iconPath) ? new Icon(iconPath) : SystemIcons.Information,
                Text = title.Length < 64 ? title : title.Substring(0, 63),
                Visible = true
            };
            notifyIcon.BalloonTipClicked += (s, a) =>
            {
                notifyIcon.Dispose();
                onClick();
            };
            notifyIcon.BalloonTipClosed += (s, a) => notifyIcon.Dispose();
            notifyIcon.ShowBalloonTip(5000, title, message, ToolTipIcon.Info);
        }
    }
}
