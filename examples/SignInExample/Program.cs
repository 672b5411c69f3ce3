namespace SignInExample
{
    using System;
    using System.Net;
    using System.Text.RegularExpressions;
    using Identity.Product.Services.Impl.ServerAccess;
    using Identity.Product.Services.Interfaces;
    using Identity.Product.Services.Model;
    using ObsaDex.CloudServices.Api.OAuth;

    /// <summary>
    /// Signs in through IServerAccess as the product does, against the cloud stand-in.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            IServerAccess server = new ObsaDexServer();
            // The client that the stand-in knows.
            server.Init(new OAuth2Credentials { ClientIdentifier = "frontend-client", ClientSecret = "frontend-secret" });

            var signInUrl = server.GetSignInUrl();
            Console.WriteLine("Sign-in URL: {0}", signInUrl);

            // A browser follows the sign-in page to the redirect; the code rides on it.
            var request = (HttpWebRequest)WebRequest.Create(signInUrl);
            request.AllowAutoRedirect = false;
            string redirect;
            using (var response = request.GetResponse())
            {
                redirect = response.Headers["Location"];
            }
            var code = Regex.Match(redirect, "[?&]code=([^&]+)").Groups[1].Value;
            Console.WriteLine("Redirected to: {0}", redirect);

            var profile = new UserProfile { Token = server.GetTokenAsync(code).Result, User = new User() };
            Print("Token for the code", profile.Token);

            profile.User = server.GetUserAsync(profile).Result;
            Console.WriteLine("User: {0} <{1}>, {2} {3}, profile {4}, picture {5}", profile.User.DisplayName, profile.User.EmailAddress, profile.User.FirstName, profile.User.LastName, profile.User.ProfileName, profile.User.ProfilePictureUrl);

            var signInToken = server.GetSignInToken(profile);
            Console.WriteLine("Sign-in token: {0}", signInToken);
            Print("Token for the sign-in token", server.GetFullAccessTokenFromSignInToken(signInToken));

            profile.Token.CreationTime = DateTime.UtcNow.AddSeconds(-profile.Token.ExpiresIn - 1);
            Print("Expired token refreshed", server.GetTokenAsync(profile).Result);
        }

        private static void Print(string what, Token token)
        {
            Console.WriteLine("{0}: access {1}, refresh {2}, {3} {4}, created {5:u}, expires in {6}s, user {7}, activated {8}",
                what, token.AccessToken, token.RefreshToken, token.TokenType, token.Scope, token.CreationTime, token.ExpiresIn, token.ObsaDexId, token.IsActivated);
        }
    }
}
