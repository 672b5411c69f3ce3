namespace Identity.Product.Services.Impl.ServerUri
{
    using System;
    using System.Configuration;

    /// <summary>
    /// A server address read from the host program's appSettings.
    /// </summary>
    public abstract class ServerUriFromSettings
    {
        private readonly string _settingName;

        protected ServerUriFromSettings(string settingName)
        {
            _settingName = settingName;
        }

        public Uri GetServerUriFromSettings()
        {
            var value = ConfigurationManager.AppSettings[_settingName];
            if (string.IsNullOrEmpty(value))
            {
                throw new ConfigurationErrorsException("appSettings has no server address " + _settingName);
            }
            return new Uri(value);
        }
    }

    public sealed class Signin : ServerUriFromSettings
    {
        public static readonly Signin Instance = new Signin();

        private Signin() : base("ObsaDex.Signin")
        {
        }
    }

    public sealed class Library : ServerUriFromSettings
    {
        public static readonly Library Instance = new Library();

        private Library() : base("ObsaDex.Library")
        {
        }
    }

    public sealed class MyAccount : ServerUriFromSettings
    {
        public static readonly MyAccount Instance = new MyAccount();

        private MyAccount() : base("ObsaDex.MyAccount")
        {
        }
    }
}
