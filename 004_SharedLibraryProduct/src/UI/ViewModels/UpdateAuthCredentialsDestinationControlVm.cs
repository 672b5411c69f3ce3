using System;

namespace SharedLibrary.Product.UI.ViewModels
{
    /// <summary>
    /// Drives the embedded page where a destination's credentials are renewed: SourceUri is the
    /// page the library named, signed in with the sign-in token; reaching the destination's show
    /// page means the credentials were renewed.
    /// </summary>
    public class UpdateAuthCredentialsDestinationControlVm : DestinationControlVm
    {
        private Uri _targetUri;

        public event EventHandler OnCredentialsUpdated;

        public UpdateAuthCredentialsDestinationControlVm(Uri redirectUri, string accountName, string signInToken)
        {
            var uriBuilder = new UriBuilder(redirectUri);
            var query = System.Web.HttpUtility.ParseQueryString(uriBuilder.Query);
            query["signintoken"] = signInToken;
            uriBuilder.Query = query.ToString();

            SourceUri = uriBuilder.Uri;
            AccountName = accountName;
            SuppressCookiePersistence();
        }

        public Uri SourceUri { get; private set; }

        public string AccountName { get; private set; }

        public Uri TargetUri
        {
            get { return _targetUri; }
            set
            {
                if (_targetUri == value)
                    return;
                _targetUri = value;
                OnPropertyChanged("TargetUri");
                if (_targetUri.AbsolutePath.Contains(DestinationShowUriComponent) && OnCredentialsUpdated != null)
                    OnCredentialsUpdated(this, new EventArgs());
            }
        }
    }
}
