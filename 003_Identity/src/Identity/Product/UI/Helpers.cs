using System;
using System.Net.NetworkInformation;
using Identity.Product.UI.Interfaces;

namespace Identity.Product.UI
{
   public static class Helpers
   {
      /// <summary>
      /// The check HaveInternetConnection makes; by default whether any network is available.
      /// </summary>
      public static IConnectionStrategy ConnectionStrategy { get; set; } = new NetworkConnectionStrategy();

      /// <summary>
      /// True when assumeConnected is set, else whatever ConnectionStrategy reports.
      /// </summary>
      public static bool HaveInternetConnection(bool assumeConnected)
      {
         return assumeConnected || ConnectionStrategy.ConnectionAvailable();
      }

      /// <summary>
      /// True for a navigation to the redirect address the sign-in URL asks for, whatever its
      /// query (the authorization code).
      /// </summary>
      public static bool ShouldTriggerAuthorizationResponse(Uri uri)
      {
         return uri != null && uri.IsAbsoluteUri && string.Equals(uri.GetLeftPart(UriPartial.Path), Constants.RedirectUrl, StringComparison.OrdinalIgnoreCase);
      }

      private sealed class NetworkConnectionStrategy : IConnectionStrategy
      {
         public bool ConnectionAvailable()
         {
            return NetworkInterface.GetIsNetworkAvailable();
         }
      }
   }
}
