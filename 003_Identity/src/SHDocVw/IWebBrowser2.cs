/*
 * Declares the IWebBrowser2 COM interface with only its Silent property, whose getter and setter
 * share dispatch ID 551.
 */
using System.Reflection;
using System.Runtime.InteropServices;

namespace SHDocVw
{
  [TypeIdentifier]
  [DefaultMember("Name")]
  [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
  [ComImport]
  public interface IWebBrowser2 : IWebBrowserApp, IWebBrowser
  {
    
    bool Silent { [DispId(551)] [param: In] set; [DispId(551)] get; }
  }
}
