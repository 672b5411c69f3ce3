namespace SharedLibrary.Product.Services.Configuration
{
    using System.Globalization;
    using System.Threading;

    /// <summary>
    /// Sets the dialogs' language and makes the server configuration the controllers' clients use.
    /// </summary>
    public static class ConfigurationHelper
    {
        public static void SetCurrentUiCulture(string languageCode)
        {
            if (!string.IsNullOrEmpty(languageCode))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(languageCode);
            }
        }

        /// <summary>The target server's configuration, signing in with the user name and password when given.</summary>
        public static ServerConfigurationFactory MakeServerConfigurationFactory(string targetServer, string userName = null, string password = null)
        {
            return new ServerConfigurationFactory(targetServer, userName, password);
        }
    }
}
