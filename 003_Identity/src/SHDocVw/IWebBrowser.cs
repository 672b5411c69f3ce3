using System.Runtime.InteropServices;

namespace SHDocVw
{
  /// <summary>
  /// Embedded interop interface of the browser control, a base of IWebBrowser2. No member is
  /// called through it.
  /// </summary>
  [TypeIdentifier]
  [Guid("EAB22AC1-30C1-11CF-A7EB-0000C05BAE0B")]
  [ComImport]
  public interface IWebBrowser
  {
  }
}
