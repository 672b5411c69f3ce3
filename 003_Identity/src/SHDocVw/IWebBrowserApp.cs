using System.Runtime.InteropServices;

namespace SHDocVw
{
  /// <summary>
  /// Embedded interop interface of the browser application, a base of IWebBrowser2. No member is
  /// called through it.
  /// </summary>
  [TypeIdentifier]
  [Guid("0002DF05-0000-0000-C000-000000000046")]
  [ComImport]
  public interface IWebBrowserApp : IWebBrowser
  {
  }
}
