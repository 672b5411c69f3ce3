namespace Identity.Product.Services.Interfaces
{
    using System;
    using System.Threading.Tasks;
    using Identity.Product.Services.Model;
    using ObsaDex.CloudServices.Api.OAuth;

    public interface IServerAccess
    {
        void Init(OAuth2Credentials credentials);

        Uri GetSignInUrl();

        Uri GetOrgSignInUrl();

        Task<Token> GetTokenAsync(string authcode);

        Task<Token> GetTokenAsync(UserProfile profile);

        Task<User> GetUserAsync(UserProfile profile);

        string GetAccessToken(UserProfile profile);

        Token GetFullAccessToken(UserProfile profile);

        Token GetFullAccessTokenFromSignInToken(string signInToken);

        string GetSignInToken(UserProfile profile);
    }
}
