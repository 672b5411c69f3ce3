namespace ObsaDex.CloudServices.Api.OAuth
{
    /// <summary>
    /// Tokens come back as ObsaDexSignInToken, plain or domain-restricted.
    /// </summary>
    public interface ISignInTokenApi
    {
        ObsaDexSignInToken GetSignInToken();

        ObsaDexSignInToken GetDomainRestrictedSigninToken();

        /// <summary>
        /// Adds a session authorization restriction to the domain-restricted token.
        /// </summary>
        ObsaDexSignInToken GetDomainRestrictedSigninToken(string sessionAuthorizationRestriction);
    }
}
