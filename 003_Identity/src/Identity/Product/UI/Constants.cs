/*
 * Holds one public constant, the redirect URL for this UI namespace.
 */
namespace Identity.Product.UI
{
   public static class Constants
   {
      public const string RedirectUrl = @"http://www.identity-product-sdk-win.foo/";
   }
}
