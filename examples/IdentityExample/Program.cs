// Signs in through the Identity windows as a product would, against the cloud stand-in: the
// sign-in window on IServerAccess.GetSignInUrl, the code from the redirect it hands to
// ClientAuthorizationResponse exchanged by GetTokenAsync, then the refresh window around the
// refresh of that token, made expired.
namespace IdentityExample
{
    using System;
    using System.Configuration;
    using System.Threading.Tasks;
    using System.Web;
    using Identity.Product.Services.Impl.ServerAccess;
    using Identity.Product.Services.Interfaces;
    using Identity.Product.Services.Model;
    using Identity.Product.UI.Interfaces;
    using Identity.Product.UI.ViewModel;
    using Identity.Product.UI.Windows;
    using ObsaDex.CloudServices.Api.OAuth;

    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            IServerAccess server = new ObsaDexServer();
            server.Init(new OAuth2Credentials { ClientIdentifier = ConfigurationManager.AppSettings["ClientId"], ClientSecret = ConfigurationManager.AppSettings["ClientSecret"] });

            // Task.Run keeps the token requests off the window's dispatcher.
            Task<Token> signIn = null;
            var viewModel = new SignInViewModel(new ExampleAccountController()) { SignInContentUri = server.GetSignInUrl() };
            var signInWindow = new SignInWindow { DataContext = viewModel };
            signInWindow.ClientAuthorizationResponse = redirect =>
            {
                var code = HttpUtility.ParseQueryString(redirect.Query)["code"];
                signIn = Task.Run(() => server.GetTokenAsync(code));
            };
            Console.WriteLine("Sign-in page: {0}", viewModel.SignInContentUri);
            signInWindow.ShowDialog();
            Console.WriteLine("Sign-in window closed: {0}", signInWindow.DialogOutcome);
            if (signIn == null)
            {
                return;
            }

            var token = signIn.Result;
            Console.WriteLine("Signed in: user {0}, access token {1}", token.ObsaDexId, token.AccessToken);

            token.CreationTime = DateTime.UtcNow.AddSeconds(-token.ExpiresIn - 1);
            var profile = new UserProfile { Token = token, User = new User() };
            Task<Token> refresh = null;
            RefreshSignInWindow refreshWindow = null;
            refreshWindow = new RefreshSignInWindow(() =>
            {
                refresh = Task.Run(() => server.GetTokenAsync(profile));
                refresh.ContinueWith(t => refreshWindow.Dispatcher.Invoke(refreshWindow.Close));
            });
            refreshWindow.ShowDialog();
            Console.WriteLine("Refreshed: access token {0}", refresh.Result.AccessToken);
        }

        /// <summary>
        /// The product's side of the window: plain content, and every action only reported. It
        /// makes no key and accepts none.
        /// </summary>
        private sealed class ExampleAccountController : IAccountController
        {
            public ContentViewModel GetContent(ContentType contentType) => new ContentViewModel { Headline = contentType.ToString() };

            public Uri GetHelpLink(AssistanceType linkType) => new Uri("about:blank");

            public void PurchaseProduct() => Report("PurchaseProduct");

            public void RegisterProduct() => Report("RegisterProduct");

            public void RegisterProduct2() => Report("RegisterProduct2");

            public void SubscribeNewsletter() => Report("SubscribeNewsletter");

            public void TakeSurvey() => Report("TakeSurvey");

            public void ExtendTrial() => Report("ExtendTrial");

            public void SignInToAccountAsync() => Report("SignInToAccountAsync");

            public bool SignOutOfAccount()
            {
                Report("SignOutOfAccount");
                return false;
            }

            public bool UnlockProductFromKey(string key)
            {
                Report("UnlockProductFromKey (refused)");
                return false;
            }

            public void SignInToRetrieveKey() => Report("SignInToRetrieveKey");

            public void ShowPurchaseHistory() => Report("ShowPurchaseHistory");

            public void ShowAccountInformation() => Report("ShowAccountInformation");

            public void GetFeedback() => Report("GetFeedback");

            public void BlockAutoStart() => Report("BlockAutoStart");

            private static void Report(string action) => Console.WriteLine("Account controller: {0}", action);
        }
    }
}
