/*
 * Runs the LibraryClient from StandInLibrary against the shared CloudStandIn.Server. It covers
 * listing and removing destinations, uploading a file, placing it in a folder and downloading it,
 * a cancelled upload, stale credentials, and refused requests. Each test adds its own destinations
 * and looks for their ids with Contains rather than assuming an empty cloud, because the server
 * and its data last for the whole run.
 */
namespace FrontEnd.Tests.SharedLibrary
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using global::SharedLibrary.Product.Services.Exceptions;
    using ObsaDex.CloudServices.Api.Apis.Errors;
    using ObsaDex.CloudServices.Api.Apis.Library;
    using ObsaDex.CloudServices.Api.Apis.Library.Model;
    using ObsaDex.CloudServices.Api.Clients.Upload;
    using Xunit;

    /// <summary>What Export, Import, Share and GetCloudPlaces rest on: LibraryClient against the stand-in.</summary>
    public class LibraryClientTests
    {
        private readonly CloudServer.CloudServer _cloud = CloudStandIn.Server;
        private readonly global::SharedLibrary.Product.Services.Clients.LibraryClient _client = StandInLibrary.Client();

        [Fact]
        public void DestinationsAreListedByTheirActionsAndRemoved()
        {
            var drive = StandInLibrary.AddDestination("Drive").DestinationId;
            var gallery = StandInLibrary.AddDestination("Gallery").DestinationId;

            // A Drive destination is listed for Write and Destination and a Gallery is not. Both
            // show up for List and Publish, otherwise First below would throw.
            var writable = _client.GetUserDestinations(DestinationAction.Write, DestinationAction.Destination);
            Assert.Contains(writable, d => d.DestinationId == drive && d.AccountName == _cloud.Users[0].Email);
            Assert.DoesNotContain(writable, d => d.DestinationId == gallery);
            var listed = _client.GetUserDestinations(DestinationAction.List, DestinationAction.Publish);
            Assert.Contains(listed, d => d.DestinationId == drive);

            var places = _client.GetCloudPlaces(new[] { DestinationAction.Write, DestinationAction.Destination });
            // Comparing against an ordered copy shows that places come back sorted by name. The
            // Drive logo must also download with some bytes.
            Assert.Equal(places.Select(p => p.Name).OrderBy(n => n), places.Select(p => p.Name));
            Assert.Contains(places, p => p.Name == "Drive" && new WebClient().DownloadData(p.LogoLocation).Length > 0);

            _client.RemoveDestination(listed.First(d => d.DestinationId == gallery));
            Assert.DoesNotContain(_client.GetUserDestinations(DestinationAction.List), d => d.DestinationId == gallery);
        }

        [Fact]
        public async Task AnUploadIsStoredPutIntoItsFolderAndDownloadedWithItsCredentials()
        {
            var destination = StandInLibrary.AddDestination("Drive");
            var folder = _client.ListPublishes(destination).Publishes.Single(p => p.PublishType == PublishType.Folder);
            // 200 KiB of random bytes, 204800 in all, seeded with 7 so every run uploads the same
            // data. Progress is expected to be reported more than once for this size.
            var bytes = new byte[200 * 1024];
            new Random(7).NextBytes(bytes);
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            var progress = new List<UploadProgressEventArgs>();
            _client.OnStorageUploadProgressChanged += (s, e) => progress.Add(e);

            // With true, the source file is expected to be deleted after upload, as the next
            // assert checks.
            var file = await _client.UploadFileToStorageAsync(path, "clip.mp4", true, CancellationToken.None);
            Assert.False(File.Exists(path));
            Assert.True(progress.Count > 1);
            // Every event reports the full 204800 bytes as total, and the last reports all of them
            // sent.
            Assert.All(progress, p => Assert.Equal(bytes.Length, p.TotalBytes));
            Assert.Equal(bytes.Length, progress.Last().BytesSent);

            var job = _client.PutFileInDestination(file, destination.DestinationId, folder.PublishId);
            var updates = new List<JobUpdate> { _client.GetJobUpdate(job) };
            // Polling stops at Done or after five updates. The expected run is exactly Queued,
            // Processing, Done, one status per call.
            while (updates.Last().JobStatus != JobStatus.Done && updates.Count < 5)
            {
                updates.Add(_client.GetJobUpdate(job));
            }
            Assert.Equal(new[] { JobStatus.Queued, JobStatus.Processing, JobStatus.Done }, updates.Select(u => u.JobStatus).ToArray());
            var done = updates.Last();
            Assert.Contains(_client.ListNestedPublishes(destination, folder).Publishes, p => p.PublishId == done.PublishId && p.FileName == "clip.mp4");

            var detail = _client.GetPublishDetail(done.DestinationId, done.PublishId);
            Assert.Equal(bytes.Length, detail.Size);
            using (var web = new WebClient())
            {
                // The publish URL needs the detail's Credentials in the Authorization header:
                // without them the download fails with 401. The ShareUrl serves the same bytes
                // with no header.
                web.Headers[HttpRequestHeader.Authorization] = detail.Credentials;
                Assert.Equal(bytes, web.DownloadData(detail.Url));
            }
            var refused = Assert.Throws<WebException>(() => new WebClient().DownloadData(detail.Url));
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
            Assert.Equal(bytes, new WebClient().DownloadData(detail.ShareUrl));
        }

        [Fact]
        public void ACancelledUploadEndsCancelled()
        {
            var path = Path.GetTempFileName();
            // The token is already cancelled. Wait throws an AggregateException, and the task ends
            // as cancelled rather than faulted.
            var upload = _client.UploadFileToStorageAsync(path, "a.txt", false, new CancellationToken(true));
            Assert.Throws<AggregateException>(() => upload.Wait(10000));
            Assert.True(upload.IsCanceled);
        }

        [Fact]
        public void StaleCredentialsAskForRenewalAtThePageTheLibraryNames()
        {
            var destination = StandInLibrary.AddDestination("Drive");
            _cloud.MarkCredentialsStale(destination.DestinationId);

            // Stale credentials make listing throw UpdateAuthCredentialsException, with the
            // renewal page's Uri in Data under LibraryApi.UpdateAuthenticationUriKey.
            var stale = Assert.Throws<UpdateAuthCredentialsException>(() => _client.ListPublishes(destination));
            var renewal = (Uri)stale.Data[LibraryApi.UpdateAuthenticationUriKey];
            Assert.Equal(new Uri(_cloud.BaseUri, "Destinations/UpdateAuth/" + destination.DestinationId), renewal);

            // The renewal page, signed in by a sign-in token, ends on the destination's show page.
            var page = new WebClient().DownloadString(renewal + "?signintoken=" + _client.GetSignInToken());
            var renewed = new WebClient().DownloadString(new Uri(_cloud.BaseUri, Regex.Match(page, "href=\"([^\"]+)\"").Groups[1].Value));
            Assert.Contains("url=/Destinations/Show/" + destination.DestinationId, renewed);
            // After renewal, listing succeeds again for the same destination.
            Assert.NotEmpty(_client.ListPublishes(destination).Publishes);
        }

        [Fact]
        public void RefusedRequestsBecomeServicesProviderExceptions()
        {
            // A client made with "wrong", and a destination id the server does not know, both
            // surface as ServicesProviderException.
            Assert.Throws<ServicesProviderException>(() => StandInLibrary.Client("wrong").GetUserDestinations(DestinationAction.List));
            Assert.Throws<ServicesProviderException>(() => _client.ListPublishes(new Destination { DestinationId = "missing" }));
        }
    }
}
