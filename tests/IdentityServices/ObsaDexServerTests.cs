/*
 * Drives ObsaDexServer through OAuth against CloudStandIn.Server: the sign-in URLs, the
 * code-for-token exchange, refresh of an expired token, the user profile, and sign-in tokens
 * traded for full tokens. Each test builds and initializes its own ObsaDexServer with
 * CloudServer's client id and secret. SignIn plays the browser: it requests the sign-in URL
 * without following the redirect and reads the code from the redirect's query. Codes and sign-in
 * tokens are accepted once only, so SignedInProfile signs in afresh on every call.
 */
namespace FrontEnd.Tests.IdentityServices
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Text.RegularExpressions;
    using Identity.Product.Services.Impl.ServerAccess;
    using Identity.Product.Services.Model;
    using ObsaDex.CloudServices.Api.OAuth;
    using Xunit;

    public class ObsaDexServerTests
    {
        private readonly ObsaDexServer _server = new ObsaDexServer();
        /// <summary>
        /// The same server object serves the whole test run, so a test that changes its users puts
        /// the old values back.
        /// </summary>
        private readonly CloudServer.CloudServer _cloud = CloudStandIn.Server;

        public ObsaDexServerTests()
        {
            _server.Init(new OAuth2Credentials { ClientIdentifier = CloudServer.CloudServer.ClientId, ClientSecret = CloudServer.CloudServer.ClientSecret });
        }

        /// <summary>Follows the sign-in URL as a browser would and takes the code from the redirect.</summary>
        private string SignIn()
        {
            var request = (HttpWebRequest)WebRequest.Create(_server.GetSignInUrl());
            request.AllowAutoRedirect = false;
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                var redirect = new Uri(response.Headers["Location"]);
                // GetLeftPart keeps scheme, host and path only, so this checks where the redirect
                // goes and ignores the query.
                Assert.Equal("http://www.identity-product-sdk-win.foo/", redirect.GetLeftPart(UriPartial.Path));
                // Takes the code parameter wherever it sits in the query. Without a match,
                // Groups[1].Value is an empty string.
                return Regex.Match(redirect.Query, "[?&]code=([^&]+)").Groups[1].Value;
            }
        }

        private async Task<UserProfile> SignedInProfile()
        {
            return new UserProfile { Token = await _server.GetTokenAsync(SignIn()), User = new User() };
        }

        [Fact]
        public void SignInUrlsAskTheStandInForACodeAndARelayLookup()
        {
            var signIn = _server.GetSignInUrl();
            // The query is compared whole, so parameter order and the unescaped RedirectUri are
            // part of what is checked.
            Assert.Equal(_cloud.BaseUri.AbsoluteUri + "OAuth/2/31/Authorize", signIn.GetLeftPart(UriPartial.Path));
            Assert.Equal("?response_type=code&client_id=" + CloudServer.CloudServer.ClientId + "&RedirectUri=http://www.identity-product-sdk-win.foo/", signIn.Query);
            Assert.Equal(_cloud.BaseUri.AbsoluteUri + "Lookup/RelayInstance?outputtype=urlsignintoken", _server.GetOrgSignInUrl().AbsoluteUri);
        }

        [Fact]
        public async Task CodeIsExchangedForTheUsersTokenOnce()
        {
            var code = SignIn();
            var token = await _server.GetTokenAsync(code);
            Assert.Equal(_cloud.Users[0].ObsaDexId, token.ObsaDexId);
            Assert.True(token.IsActivated);
            Assert.False(string.IsNullOrEmpty(token.AccessToken));
            Assert.False(string.IsNullOrEmpty(token.RefreshToken));

            // A code is spent by its first exchange, and the second attempt faults with
            // HttpRequestException.
            await Assert.ThrowsAsync<HttpRequestException>(() => _server.GetTokenAsync(code));
        }

        [Fact]
        public async Task ExpiredTokenIsRefreshedAndAnUnexpiredOneHandedBack()
        {
            var profile = await SignedInProfile();
            // A token that has not expired comes back as the very same instance.
            Assert.Same(profile.Token, await _server.GetTokenAsync(profile));

            // Backdating by ExpiresIn plus one second puts the token just past expiry. With
            // ExpiresIn 3600, CreationTime becomes 3601 seconds ago, which forces a refresh for
            // the same user.
            profile.Token.CreationTime = DateTime.UtcNow.AddSeconds(-profile.Token.ExpiresIn - 1);
            var refreshed = await _server.GetTokenAsync(profile);
            Assert.NotEqual(profile.Token.AccessToken, refreshed.AccessToken);
            Assert.Equal(profile.Token.ObsaDexId, refreshed.ObsaDexId);
            Assert.Equal(refreshed.AccessToken, _server.GetFullAccessToken(new UserProfile { Token = refreshed }).AccessToken);
        }

        [Fact]
        public async Task UserProfileFillsMissingKeysWithEmptyStringsAndAFailureFaults()
        {
            var profile = await SignedInProfile();
            var cloudUser = _cloud.Users[0];
            var user = await _server.GetUserAsync(profile);
            Assert.Equal(cloudUser.DisplayName, user.DisplayName);
            Assert.Equal(cloudUser.Email, user.EmailAddress);
            Assert.Equal(cloudUser.FirstName, user.FirstName);
            Assert.Equal(cloudUser.PictureUrl, user.ProfilePictureUrl);
            // The profile is created with an empty User and comes back named "default".
            Assert.Equal("default", user.ProfileName);

            var lastName = cloudUser.LastName;
            // With the cloud's LastName null, the profile's LastName is expected as an empty
            // string. The value is restored in finally because the user is shared by the whole
            // run.
            cloudUser.LastName = null;
            try
            {
                Assert.Equal(string.Empty, (await _server.GetUserAsync(profile)).LastName);
            }
            finally
            {
                cloudUser.LastName = lastName;
            }

            profile.User.ProfileName = "no-such-profile";
            // A profile name the server does not know faults the task with HttpRequestException.
            await Assert.ThrowsAsync<HttpRequestException>(() => _server.GetUserAsync(profile));
        }

        [Fact]
        public async Task SignInTokenIsExchangedForAFullTokenOnce()
        {
            var profile = await SignedInProfile();
            var signInToken = _server.GetSignInToken(profile);
            // The full token belongs to the same user but is a different access token from the one
            // that produced the sign-in token. A second exchange of the same sign-in token throws.
            var full = _server.GetFullAccessTokenFromSignInToken(signInToken);
            Assert.Equal(profile.Token.ObsaDexId, full.ObsaDexId);
            Assert.NotEqual(profile.Token.AccessToken, full.AccessToken);
            Assert.Throws<HttpRequestException>(() => _server.GetFullAccessTokenFromSignInToken(signInToken));
        }

        [Fact]
        public async Task TestUserGetsAClientSignInTokenThatIsNotActivatedButASignedInUserOfThatNameGetsHisOwn()
        {
            // An empty token with the display name identity.common.testuser is expected to yield a
            // token with no ObsaDexId that is not activated. Giving the profile a real signed-in
            // token makes the same exchange return that user's id.
            var profile = new UserProfile { Token = new Token(), User = new User { DisplayName = "identity.common.testuser" } };
            var full = _server.GetFullAccessTokenFromSignInToken(_server.GetSignInToken(profile));
            Assert.Null(full.ObsaDexId);
            Assert.False(full.IsActivated);

            profile.Token = (await SignedInProfile()).Token;
            Assert.Equal(profile.Token.ObsaDexId, _server.GetFullAccessTokenFromSignInToken(_server.GetSignInToken(profile)).ObsaDexId);
        }
    }
}
