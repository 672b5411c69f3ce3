/*
 * Tests two static members of Helpers. One decides which URI counts as the OAuth redirect that
 * ends sign-in. The other is HaveInternetConnection, whose answer depends on its argument and on
 * the replaceable ConnectionStrategy.
 */
namespace FrontEnd.Tests.IdentityUI
{
    using System;
    using System.Net;
    using Identity.Product.Services.Impl.ServerAccess;
    using Identity.Product.UI;
    using Identity.Product.UI.Interfaces;
    using ObsaDex.CloudServices.Api.OAuth;
    using Xunit;

    public class HelpersTests
    {
        private sealed class FixedConnection : IConnectionStrategy
        {
            /// <summary>
            /// A settable field, so the test can switch connectivity between asserts.
            /// </summary>
            public bool Available;

            public bool ConnectionAvailable()
            {
                return Available;
            }
        }

        [Fact]
        public void OnlyTheRedirectOfTheSignInUrlTriggersTheAuthorizationResponse()
        {
            var server = new ObsaDexServer();
            server.Init(new OAuth2Credentials { ClientIdentifier = CloudServer.CloudServer.ClientId, ClientSecret = CloudServer.CloudServer.ClientSecret });
            var signInUrl = server.GetSignInUrl();
            // The sign-in URL points at CloudStandIn.Server, so following it reaches the local
            // server.
            Assert.Equal(CloudStandIn.Server.BaseUri.Authority, signInUrl.Authority);

            // The stand-in answers the sign-in page with the redirect a browser would follow.
            var request = (HttpWebRequest)WebRequest.Create(signInUrl);
            // With auto redirect off, GetResponse returns the 3xx response as is, so its Location
            // header, the redirect with the code, can be read.
            request.AllowAutoRedirect = false;
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                Assert.True(Helpers.ShouldTriggerAuthorizationResponse(new Uri(response.Headers["Location"])));
            }

            // The sign-in URL itself, a longer path under the redirect URL, another host with a
            // code, and null all give false.
            Assert.False(Helpers.ShouldTriggerAuthorizationResponse(signInUrl));
            Assert.False(Helpers.ShouldTriggerAuthorizationResponse(new Uri(Constants.RedirectUrl + "elsewhere?code=1")));
            Assert.False(Helpers.ShouldTriggerAuthorizationResponse(new Uri("http://www.identity-product-sdk-win.example/?code=1")));
            Assert.False(Helpers.ShouldTriggerAuthorizationResponse(null));
        }

        [Fact]
        public void InternetConnectionIsWhatTheConnectionStrategyReports()
        {
            // ConnectionStrategy is static and shared by every test, so the original is put back
            // in finally even when an assert fails.
            var original = Helpers.ConnectionStrategy;
            var connection = new FixedConnection();
            Helpers.ConnectionStrategy = connection;
            try
            {
                // With no connection, false gives false but true gives true, so the argument alone
                // can force true. Once Available is set, false gives true as well.
                Assert.False(Helpers.HaveInternetConnection(false));
                Assert.True(Helpers.HaveInternetConnection(true));
                connection.Available = true;
                Assert.True(Helpers.HaveInternetConnection(false));
            }
            finally
            {
                Helpers.ConnectionStrategy = original;
            }
        }
    }
}
