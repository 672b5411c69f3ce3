/*
 * Implements the server-access interface over an OAuth 2 server, with URL building, token exchange
 * and refresh, profile lookup and sign-in tokens. Init must run first, because every method except
 * GetOrgSignInUrl reads the stored credentials. Token methods turn a user profile into a server
 * access token and refresh it through a provider when it has expired. Server tokens and profiles
 * are then mapped into the model's Token and User types. Base addresses come from per-service
 * settings singletons, so each call can reach a different host.
 */
namespace Identity.Product.Services.Impl.ServerAccess
{
    using System;
    using System.Globalization;
    using System.Threading.Tasks;
    using Identity.Product.Services.Impl.ServerUri;
    using Identity.Product.Services.Interfaces;
    using Identity.Product.Services.Model;
    using ObsaDex.CloudServices.Api.Apis.Profile;
    using ObsaDex.CloudServices.Api.OAuth;
    using ObsaDex.Logging;
    using ProfileUserProfile = ObsaDex.CloudServices.Api.Apis.Profile.UserProfile;
    using TokenModel = Identity.Product.Services.Model.Token;
    using UserProfile = Identity.Product.Services.Model.UserProfile;

    internal sealed class ObsaDexServer : IServerAccess
    {
        private const string _oAuthVersionPath = "/OAuth/2/31/";
        private const string _redirectUri = "http://www.identity-product-sdk-win.foo/";
        /// <summary>
        /// Set only by Init; it stays null until then, and the token and sign-in methods below
        /// dereference it.
        /// </summary>
        private OAuth2Credentials _oauthCredentials;

        public void Init(OAuth2Credentials credentials)
        {
            _oauthCredentials = credentials;
        }

        public Uri GetSignInUrl()
        {
            // The scheme and host come from the sign-in setting, and the path and query replace
            // any the setting carries. An example path is "/OAuth/2/31/Authorize".
            var builder = new UriBuilder(Signin.Instance.GetServerUriFromSettings())
            {
                Path = _oAuthVersionPath+"Authorize",
                Query = string.Format(CultureInfo.InvariantCulture, "response_type={0}&client_id={1}&RedirectUri={2}", "code", _oauthCredentials.ClientIdentifier, _redirectUri)
            };
            return builder.Uri;
        }

        public Uri GetOrgSignInUrl()
        {
            // This method reads no credentials, so it works even before Init.
            var builder = new UriBuilder(Library.Instance.GetServerUriFromSettings())
            {
                Path = "Lookup/RelayInstance",
                Query = "outputtype=urlsignintoken"
            };
            return builder.Uri;
        }

        public Task<TokenModel> GetTokenAsync(string authcode)
        {
            var config = OAuthObjectFactory.AccessTokenRequestConfig(_oauthCredentials);
            var provider = new SimpleAccessTokenProvider(authcode, config);

            // Exchanges the authorization code for a token asynchronously, then maps the result to
            // the model type through ConvertAsync.
            return provider.GetAccessTokenAsync().Then(token => ConvertAsync(token));
        }

        public Task<TokenModel> GetTokenAsync(UserProfile profile)
        {
            var token = OAuthObjectFactory.ObsaDexAccessToken(profile);

            // Only an expired token triggers a network refresh. Otherwise the method makes no
            // request.
            if (token.IsExpired())
            {
                var provider = OAuthObjectFactory.AccessTokenProvider(token, _oauthCredentials);
                return provider.GetAccessTokenAsync().Then(ConvertAsync);
            }

            var tcs = new TaskCompletionSource<TokenModel>();
            // Returns the profile's own Token instance, not a converted copy, so its RefreshTime
            // keeps its earlier value.
            tcs.SetResult(profile.Token);
            return tcs.Task;
        }

        public Task<User> GetUserAsync(UserProfile profile)
        {
            var token = OAuthObjectFactory.ObsaDexAccessToken(profile);
            var provider = OAuthObjectFactory.AccessTokenProvider(token, _oauthCredentials);

            if (token.IsExpired())
            {
                // Refreshes synchronously before the profile request, so the request below uses
                // the new token and the current ObsaDexId. The values are copied into the
                // existing profile.Token instance, so any other holder of that instance also sees
                // the refreshed token.
                profile.Token.MemberwiseCopy(Convert(provider.GetAccessToken()));
            }

            // GetProfile
            var api = new ProfileApi(provider, Identity.Product.Services.Impl.ServerUri.MyAccount.Instance.GetServerUriFromSettings().AbsoluteUri);
            // A null or empty profile name falls back to the library's default profile name.
            var profileName = string.IsNullOrEmpty(profile.User.ProfileName) ? ProfileUserProfile.DefaultProfileName : profile.User.ProfileName;
            var task = api.GetProfileAsync(profile.Token.ObsaDexId, profileName);
            return task.ContinueWith(antecedentTask =>
            {
                // A fault is logged as the aggregate exception and then as each inner exception.
                // The returned task then faults with the request's exception. If the request
                // was cancelled, reading Result throws, and the returned task faults too.
                if (antecedentTask.IsFaulted)
                {
                    Log.Exception(antecedentTask.Exception);
                    foreach (var x in antecedentTask.Exception.InnerExceptions)
                    {
                        Log.Exception(x);
                    }
                    throw antecedentTask.Exception.InnerException;
                }
                else
                {
                    return Convert(antecedentTask.Result);
                }
            });
        }

        public string GetAccessToken(UserProfile profile)
        {
            // May refresh the token as a side effect, but the refreshed value is not written back
            // into profile.Token.
            return GetFullAccessToken(profile).AccessToken;
        }

        public TokenModel GetFullAccessToken(UserProfile profile)
        {
            // Unlike GetUserAsync, this path converts the refreshed token into a new model object
            // and leaves the profile unchanged. Each call with an expired stored token therefore
            // refreshes again.
            var token = OAuthObjectFactory.ObsaDexAccessToken(profile);

            if (token.IsExpired())
            {
                var provider = OAuthObjectFactory.AccessTokenProvider(token, _oauthCredentials);
                token = provider.GetAccessToken();
            }
            return Convert(token);
        }

        public TokenModel GetFullAccessTokenFromSignInToken(string signInToken)
        {
            var config = OAuthObjectFactory.AccessTokenRequestConfig(_oauthCredentials);
            var provider = new SignInTokenCredentialTokenProvider(signInToken, config);

            // Blocks until the server has exchanged the sign-in token.
            var token = provider.GetAccessToken();
            return Convert(token);
        }

        public string GetSignInToken(UserProfile profile)
        {
            IOauth2AccessTokenProvider provider;

            //Work around for testing: only a test user profile with no token of its own
            if (profile.User.DisplayName == "identity.common.testuser" && string.IsNullOrEmpty(profile.Token.AccessToken))
            {
                var config = OAuthObjectFactory.AccessTokenRequestConfig(_oauthCredentials);
                // Client-credential tokens carry no user identity, so the sign-in token is
                // requested for the application alone.
                provider = new ClientCredentialAccessTokenProvider(config);
            }
            else
            {
                var token = OAuthObjectFactory.ObsaDexAccessToken(profile);
                provider = OAuthObjectFactory.AccessTokenProvider(token, _oauthCredentials);
            }

            // The sign-in API shares the sign-in setting host used by GetSignInUrl.
            var signInTokenApi = new SignInTokenApi(provider, Signin.Instance.GetServerUriFromSettings().AbsoluteUri);

            var signInToken =
                signInTokenApi.GetSignInToken();

            return signInToken.Token;
        }

        private static User Convert(ProfileUserProfile userProfile)
        {
            // A missing key yields an empty string, never null. For example, data holding only an
            // email gives empty display, first and last names.
            string displayName = userProfile.Data.ContainsKey(ProfileUserProfile.DefaultKeys.DisplayName) ? userProfile.Data[ProfileUserProfile.DefaultKeys.DisplayName].RawValue : string.Empty;
            string emailAddress = userProfile.Data.ContainsKey(ProfileUserProfile.DefaultKeys.Email) ? userProfile.Data[ProfileUserProfile.DefaultKeys.Email].RawValue : string.Empty;
            string firstName = userProfile.Data.ContainsKey(ProfileUserProfile.DefaultKeys.FirstName) ? userProfile.Data[ProfileUserProfile.DefaultKeys.FirstName].RawValue : string.Empty;
            string lastName = userProfile.Data.ContainsKey(ProfileUserProfile.DefaultKeys.LastName) ? userProfile.Data[ProfileUserProfile.DefaultKeys.LastName].RawValue : string.Empty;
            // This field uses a literal key rather than one of the library's default keys.
            var profilePictureUrl = userProfile.Data.ContainsKey("profileImageUrl") ? userProfile.Data["profileImageUrl"].RawValue : string.Empty;

            return new User
            {
                DisplayName = displayName,
                EmailAddress = emailAddress,
                FirstName = firstName,
                LastName = lastName,
                ProfileName = userProfile.ProfileName,
                ProfilePictureUrl = profilePictureUrl
            };
        }

        /// <summary>
        /// Wraps the synchronous conversion in an already completed task so it fits the Then
        /// continuation used by GetTokenAsync.
        /// </summary>
        private static Task<TokenModel> ConvertAsync(ObsaDexAccessToken token)
        {
            var tcs = new TaskCompletionSource<TokenModel>();
            tcs.SetResult(Convert(token));
            return tcs.Task;
        }

        private static TokenModel Convert(ObsaDexAccessToken token)
        {
            bool actived;
            // TryParse ignores case, so "True" or "true" give true. A null or unrecognised value
            // such as "yes" leaves the flag false without throwing.
            bool.TryParse(token.IsActivated, out actived);

            // RefreshTime is the local clock at conversion time, not a server value, while
            // CreationTime is copied from the server token.
            return new TokenModel
            {
                AccessToken = token.AccessToken,
                RefreshToken = token.RefreshToken,
                CreationTime = token.CreationTime,
                RefreshTime = DateTime.Now,
                ExpiresIn = token.ExpiresIn,
                Scope = token.Scope,
                TokenType = token.TokenType,
                ObsaDexId = token.ObsadexId,
                IsActivated = actived
            };
        }
    }
}
