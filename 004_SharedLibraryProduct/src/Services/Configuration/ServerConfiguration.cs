namespace SharedLibrary.Product.Services.Configuration
{
    using System;
    using System.Configuration;
    using ObsaDex.CloudServices.Api.OAuth;

    /// <summary>
    /// The library server a client talks to, the client's OAuth identity there, and the user's
    /// name and password for the password grant (null when the product hands in a token).
    /// </summary>
    public class ServerConfiguration
    {
        private const string TokenPath = "OAuth/2/31/Token";

        public ServerConfiguration(Uri serverUri, OAuth2Credentials credentials, string userName, string password)
        {
            ServerUri = serverUri;
            Credentials = credentials;
            UserName = userName;
            Password = password;
        }

        public Uri ServerUri { get; private set; }

        public OAuth2Credentials Credentials { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public AccessTokenRequestConfig TokenRequestConfig
        {
            get { return new AccessTokenRequestConfig(new Uri(ServerUri, TokenPath), Credentials); }
        }
    }

    /// <summary>
    /// Reads a target server's configuration from the host program's appSettings:
    /// "SharedLibrary.Server.{targetServer}" holds its address, "SharedLibrary.ClientId" and
    /// "SharedLibrary.ClientSecret" the client's identity.
    /// </summary>
    public class ServerConfigurationFactory
    {
        private readonly string _targetServer;
        private readonly string _userName;
        private readonly string _password;

        public ServerConfigurationFactory(string targetServer, string userName, string password)
        {
            _targetServer = targetServer;
            _userName = userName;
            _password = password;
        }

        public ServerConfiguration MakeServerConfiguration()
        {
            var credentials = new OAuth2Credentials { ClientIdentifier = Setting("SharedLibrary.ClientId"), ClientSecret = Setting("SharedLibrary.ClientSecret") };
            return new ServerConfiguration(new Uri(Setting("SharedLibrary.Server." + _targetServer)), credentials, _userName, _password);
        }

        private static string Setting(string name)
        {
            var value = ConfigurationManager.AppSettings[name];
            if (string.IsNullOrEmpty(value))
            {
                throw new ConfigurationErrorsException("appSettings has no " + name);
            }
            return value;
        }
    }
}
