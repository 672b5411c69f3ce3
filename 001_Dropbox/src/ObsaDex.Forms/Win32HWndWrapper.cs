using System;
using System.Windows.Forms;

namespace ObsaDex.Forms
{
    /// <summary>
    /// Lets a native window handle own WinForms dialogs.
    /// </summary>
    public class Win32HWndWrapper : IWin32Window
    {
        public Win32HWndWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }
    }
}
