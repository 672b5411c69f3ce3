namespace FrontEnd.Tests
{
    using System;
    using System.Configuration;

    /// <summary>
    /// The cloud stand-in, started once for the test run on the port the "ObsaDex.Signin" setting names.
    /// </summary>
    public static class CloudStandIn
    {
        private static readonly Lazy<CloudServer.CloudServer> Started = new Lazy<CloudServer.CloudServer>(() =>
        {
            var server = new CloudServer.CloudServer(new Uri(ConfigurationManager.AppSettings["ObsaDex.Signin"]).Port);
            server.Start();
            return server;
        });

        public static CloudServer.CloudServer Server
        {
            get { return Started.Value; }
        }
    }
}
