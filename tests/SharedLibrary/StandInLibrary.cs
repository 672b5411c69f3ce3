namespace FrontEnd.Tests.SharedLibrary
{
    using System.IO;
    using System.Threading;
    using global::SharedLibrary.Product.Services.Clients;
    using global::SharedLibrary.Product.Services.Configuration;
    using ObsaDex.CloudServices.Api.Apis.Library.Model;
    using Xunit;

    /// <summary>The stand-in's library as SharedLibrary.Product reaches it: target server "StandIn", its user.</summary>
    internal static class StandInLibrary
    {
        public static ServerConfiguration Configuration(string password = null)
        {
            var user = CloudStandIn.Server.Users[0];
            // A null password falls back to the user's stored one; any other value replaces it.
            return ConfigurationHelper.MakeServerConfigurationFactory("StandIn", user.UserName, password ?? user.Password).MakeServerConfiguration();
        }

        public static LibraryClient Client(string password = null)
        {
            return new LibraryClient(Configuration(password));
        }

        /// <summary>A new destination of the user's, holding the folder "Projects".</summary>
        public static Destination AddDestination(string kind)
        {
            // Only the new id is copied, so the Destination's other fields stay at their defaults.
            return new Destination { DestinationId = CloudStandIn.Server.AddDestination(CloudStandIn.Server.Users[0], kind).DestinationId };
        }

        /// <summary>Uploads bytes as fileName and puts them into the folder, waiting for the job.</summary>
        public static JobUpdate Publish(ILibraryClient client, Destination destination, string folderId, string fileName, byte[] bytes)
        {
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            var file = client.UploadFileToStorageAsync(path, fileName, true, CancellationToken.None).Result;
            var job = client.PutFileInDestination(file, destination.DestinationId, folderId);
            JobUpdate update;
            // This polls the job until it is Done. A Failed status makes the assert throw and ends
            // the test, while any other status loops again.
            while ((update = client.GetJobUpdate(job)).JobStatus != JobStatus.Done)
            {
                Assert.NotEqual(JobStatus.Failed, update.JobStatus);
            }
            return update;
        }
    }
}
