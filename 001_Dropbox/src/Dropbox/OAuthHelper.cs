using System;
using System.Windows.Forms;
using DropNet;
using DropNet.Models;
using RestSharp;
using ObsaDex.Forms;
using ObsaDex.Utilities;

namespace Dropbox
{
    public class OAuthHelper
    {
        #region private settings
        private const string ApiKey = "YOUR_API_KEY";
        private const string AppSecret = "YOUR_APP_SECRET";
        private const string CallbackUrl = "http://localhost";
        private const string ApiVersion = "1";
        private const string ApiBaseUrl = "https://api.dropbox.com";
        #endregion

        private readonly DropNetClient _client;
        public DropNetClient Client
        {
            get { return _client; }
        }

        #region Create & Authenticate the DropNetClient

        public OAuthHelper(Preferences prefs)
        {
            // A saved token rebuilds an authorised client; without one the client starts
            // unauthenticated and Login must run.
            _client = string.IsNullOrEmpty(prefs.AccessToken)
                          ? new DropNetClient(ApiKey, AppSecret)
                          : new DropNetClient(ApiKey, AppSecret, prefs.AccessToken, prefs.UserSecret);
        }

        public bool IsAuthenticated
        {
            get { return _client != null && _client.UserLogin != null && !string.IsNullOrEmpty(_client.UserLogin.Token) && !string.IsNullOrEmpty(_client.UserLogin.Secret); }
        }

        /// <summary>
        /// Show the web browser with the Dropbox authorization page, wait for the user to log in,
        /// and then return whether the client is authenticated.
        /// </summary>
        public bool Login()
        {
            var authUrl = "";
            var success = RequestManager.DoRequest(() =>
            {
                // The request token must exist before the authorize URL is built, because the URL
                // carries it.
                _client.GetToken(); // Gets a temp authentication token from Dropbox.

                //Rebuild the URL ourselves to change the default locale.
                var request = new RestRequest(Method.GET)
                {
                    Resource = "{version}/oauth/authorize"
                };
                request.AddParameter("version", ApiVersion, ParameterType.UrlSegment);
                request.AddParameter("oauth_token", _client.UserLogin.Token);
                request.AddParameter("oauth_callback", CallbackUrl);
                // The URL is built by hand so that the locale parameter can be set.
                request.AddParameter("locale", System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);

                var client = new RestClient(ApiBaseUrl);
                authUrl = client.BuildUri(request).ToString();
            });

            if (!success)
                return false;

            var browserDialog = new WebBrowserThatFiresNavigatingForRedirects() { Text = Properties.Resources.OAuthFormTitle };

            browserDialog.Load += (sender, args) =>
            {
                browserDialog.Navigate(new Uri(authUrl));
            };

            browserDialog.Navigating += (sender, e) =>
            {
                var newUrl = e.Url.ToString();
                // Only a redirect to the callback URL ends the flow; all other navigation goes
                // through.
                if (!newUrl.StartsWith(CallbackUrl))
                    return; // Request hasn't redirected.

                e.Cancel = true; // Stop the navigation attempt.
                browserDialog.HideBrowser();

                // Dropbox won't let the browser leave the main login page, so we'll force a redirect to logout and keep track of our real destination URL.
                browserDialog.Navigate(new Uri("https://www.dropbox.com/logout"));

                // "not_approved=true" in the callback means the user declined, which cancels the
                // login.
                browserDialog.DialogResult = newUrl.Contains("not_approved=true") ? 
                              DialogResult.Cancel :
                              DialogResult.OK;
            };
            if (browserDialog.ShowDialog(CDropbox.SnagitWindow) == DialogResult.Cancel)
                return false;

            return IsAuthenticated;
        }

        public void SaveLoginInfo()
        {
            // Gets the permanent access tokens from Dropbox
            var accessToken = _client.GetAccessToken();

            var prefs = PreferencesManager.Preferences;
            prefs.AccessToken = accessToken.Token;
            prefs.UserSecret = accessToken.Secret;
            AccountInfo userInfo = null;
            var success = RequestManager.DoRequest(() =>
            {
                userInfo = _client.AccountInfo();
            });
            // Email and id are filled in only when the account request succeeds; the tokens are
            // stored either way.
            if (success)
            {
                prefs.UserEmail = userInfo.email;
                prefs.UserId = userInfo.uid;
            }
        }
        #endregion
    }
}
