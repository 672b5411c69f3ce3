namespace Identity.Product.Services.Impl.ServerAccess
{
    using System;
    using Identity.Product.Services.Impl.ServerUri;
    using Identity.Product.Services.Model;
    using ObsaDex.CloudServices.Api.OAuth;

    /// <summary>
    /// Makes the OAuth objects ObsaDexServer's requests need.
    /// </summary>
    internal static class OAuthObjectFactory
    {
        public static AccessTokenRequestConfig AccessTokenRequestConfig(OAuth2Credentials credentials)
        {
            return new AccessTokenRequestConfig(new Uri(Signin.Instance.GetServerUriFromSettings(), "OAuth/2/31/Token"), credentials);
        }

        public static ObsaDexAccessToken ObsaDexAccessToken(UserProfile profile)
        {
            var token = profile.Token;
            return new ObsaDexAccessToken
            {
                AccessToken = token.AccessToken,
                RefreshToken = token.RefreshToken,
                CreationTime = token.CreationTime,
                ExpiresIn = token.ExpiresIn,
                Scope = token.Scope,
                TokenType = token.TokenType,
                ObsadexId = token.ObsaDexId,
                IsActivated = token.IsActivated.ToString()
            };
        }

        public static IOauth2AccessTokenProvider AccessTokenProvider(ObsaDexAccessToken token, OAuth2Credentials credentials)
        {
            return new RefreshingAccessTokenProvider(token, AccessTokenRequestConfig(credentials));
        }
    }
}
