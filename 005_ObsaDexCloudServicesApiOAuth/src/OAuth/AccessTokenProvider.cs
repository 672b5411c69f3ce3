/*
 * Obtains OAuth2 tokens by posting form-encoded grants to the configured token address. Each
 * subclass fixes a grant (authorization code, client credentials, sign-in token or password), or
 * starts from a token already held. GetAccessTokenAsync requests with the grant when no token is
 * held, refreshes with the held refresh token once the token has expired, and otherwise returns
 * the cached token. Every request adds the client id and secret and goes through Http without a
 * bearer header.
 */
namespace ObsaDex.CloudServices.Api.OAuth
{
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// Obtains a token with its grant on first use, keeps it, and refreshes it with its refresh token
    /// once it has expired.
    /// </summary>
    public abstract class AccessTokenProvider : IOauth2AccessTokenProvider
    {
        private readonly AccessTokenRequestConfig _config;
        private readonly Dictionary<string, string> _grant;
        /// <summary>
        /// The only mutable state. Each successful request replaces it; a request that throws
        /// leaves it as it was.
        /// </summary>
        private ObsaDexAccessToken _token;

        protected AccessTokenProvider(AccessTokenRequestConfig config, Dictionary<string, string> grant, ObsaDexAccessToken token)
        {
            _config = config;
            _grant = grant;
            _token = token;
        }

        public ObsaDexAccessToken GetAccessToken()
        {
            // Blocks the calling thread until the asynchronous call completes.
            return GetAccessTokenAsync().GetAwaiter().GetResult();
        }

        public async Task<ObsaDexAccessToken> GetAccessTokenAsync()
        {
            // The initial grant is used only while no token is held; after the first success,
            // every later request is a refresh.
            if (_token == null)
            {
                _token = await RequestAsync(_grant).ConfigureAwait(false);
            }
            else if (_token.IsExpired())
            {
                // A refresh replaces the whole token, so the next refresh uses the refresh token
                // carried by this answer.
                _token = await RequestAsync(new Dictionary<string, string>
                {
                    { "grant_type", "refresh_token" },
                    { "refresh_token", _token.RefreshToken }
                }).ConfigureAwait(false);
            }
            return _token;
        }

        private Task<ObsaDexAccessToken> RequestAsync(Dictionary<string, string> grant)
        {
            // Copies the grant, so adding the client fields leaves the stored _grant unchanged for
            // later use.
            var form = new Dictionary<string, string>(grant)
            {
                { "client_id", _config.Credentials.ClientIdentifier },
                { "client_secret", _config.Credentials.ClientSecret }
            };
            var request = new HttpRequestMessage(HttpMethod.Post, _config.TokenEndpoint) { Content = new FormUrlEncodedContent(form) };
            // Sent without an Authorization header; the client id and secret in the form identify
            // the caller.
            return Http.SendAsync<ObsaDexAccessToken>(request);
        }
    }

    /// <summary>Authorization-code grant: the code the Authorize address redirected with.</summary>
    public class SimpleAccessTokenProvider : AccessTokenProvider
    {
        public SimpleAccessTokenProvider(string authcode, AccessTokenRequestConfig config)
            : base(config, new Dictionary<string, string> { { "grant_type", "authorization_code" }, { "code", authcode } }, null)
        {
        }
    }

    /// <summary>Client-credentials grant: a token for the client itself.</summary>
    public class ClientCredentialAccessTokenProvider : AccessTokenProvider
    {
        public ClientCredentialAccessTokenProvider(AccessTokenRequestConfig config)
            : base(config, new Dictionary<string, string> { { "grant_type", "client_credentials" } }, null)
        {
        }
    }

    /// <summary>Exchanges a single-use sign-in token for a full access token.</summary>
    public class SignInTokenCredentialTokenProvider : AccessTokenProvider
    {
        /// <summary>
        /// The sign-in token is sent only with the first request; later refreshes use the refresh
        /// token that came back.
        /// </summary>
        public SignInTokenCredentialTokenProvider(string signInToken, AccessTokenRequestConfig config)
            : base(config, new Dictionary<string, string> { { "grant_type", "signin_token" }, { "signin_token", signInToken } }, null)
        {
        }
    }

    /// <summary>Resource-owner password grant: a user name and password.</summary>
    public class PasswordAccessTokenProvider : AccessTokenProvider
    {
        public PasswordAccessTokenProvider(string userName, string password, AccessTokenRequestConfig config)
            : base(config, new Dictionary<string, string> { { "grant_type", "password" }, { "username", userName }, { "password", password } }, null)
        {
        }
    }

    /// <summary>A token already held: handed back as it is until it expires, then refreshed.</summary>
    public class RefreshingAccessTokenProvider : AccessTokenProvider
    {
        /// <summary>
        /// Given a token, its first request is a refresh, made once that token has expired.
        /// </summary>
        public RefreshingAccessTokenProvider(ObsaDexAccessToken token, AccessTokenRequestConfig config)
            : base(config, null, token)
        {
        }
    }
}
