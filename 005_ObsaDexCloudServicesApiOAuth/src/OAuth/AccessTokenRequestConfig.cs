namespace ObsaDex.CloudServices.Api.OAuth
{
    using System;

    /// <summary>
    /// Where token requests go and which client makes them.
    /// </summary>
    public class AccessTokenRequestConfig
    {
        public AccessTokenRequestConfig(Uri tokenEndpoint, OAuth2Credentials credentials)
        {
            TokenEndpoint = tokenEndpoint;
            Credentials = credentials;
        }

        public Uri TokenEndpoint { get; private set; }

        public OAuth2Credentials Credentials { get; private set; }
    }
}
