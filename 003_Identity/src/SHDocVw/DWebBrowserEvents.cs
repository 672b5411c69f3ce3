/*
 * Declares the browser control's dispatch event interface, so the runtime can route BeforeNavigate
 * and NewWindow calls from the COM object to managed handlers by dispatch id.
 */
using System.Runtime.InteropServices;

namespace SHDocVw
{
  /// <summary>
  /// Embedded interop source interface behind DWebBrowserEvents_Event; the dispatch ids are the
  /// type library's.
  /// </summary>
  [TypeIdentifier]
  [Guid("eab22ac2-30c1-11cf-a7eb-0000c05bae0b")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  [ComImport]
  public interface DWebBrowserEvents
  {
    /// <summary>
    /// Cancel is marshalled in and out, so a handler's change to it reaches the browser.
    /// </summary>
    [DispId(100)]
    void BeforeNavigate([In] [MarshalAs(UnmanagedType.BStr)] string URL, int Flags, [MarshalAs(UnmanagedType.BStr)] string TargetFrameName, [MarshalAs(UnmanagedType.Struct)] ref object PostData, [MarshalAs(UnmanagedType.BStr)] string Headers, [In] [Out] ref bool Cancel);

    [DispId(107)]
    void NewWindow([In] [MarshalAs(UnmanagedType.BStr)] string URL, int Flags, [MarshalAs(UnmanagedType.BStr)] string TargetFrameName, [MarshalAs(UnmanagedType.Struct)] ref object PostData, [MarshalAs(UnmanagedType.BStr)] string Headers, [In] [Out] ref bool Processed);
  }
}
