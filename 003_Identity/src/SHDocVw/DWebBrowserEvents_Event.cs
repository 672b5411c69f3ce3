/*
 * Exposes the browser's legacy COM event source as .NET events, BeforeNavigate and NewWindow, so
 * handlers attach with += instead of implementing the sink interface.
 */
using System.Runtime.InteropServices;

namespace SHDocVw
{
  [Guid("eab22ac2-30c1-11cf-a7eb-0000c05bae0b")]
  [ComEventInterface(typeof (DWebBrowserEvents), typeof (DWebBrowserEvents))]
  [TypeIdentifier("eab22ac0-30c1-11cf-a7eb-0000c05bae0b", "SHDocVw.DWebBrowserEvents_Event")]
  [ComImport]
  public interface DWebBrowserEvents_Event
  {
    
    event DWebBrowserEvents_BeforeNavigateEventHandler BeforeNavigate;

    
    event DWebBrowserEvents_NewWindowEventHandler NewWindow;
  }
}
