/*
 * Talks to the library's HTTP API as the signed-in user. Each public call builds a path and query
 * relative to the configured server address and goes through SendAsync. SendAsync gets a bearer
 * token from the token provider, sends on one HttpClient shared by all instances, and turns the
 * JSON body into the result type or an exception. The synchronous calls block on SendAsync, while
 * the storage upload awaits it with content that streams the file in chunks and raises the
 * progress event per chunk. Ping and the sign-in token take their own routes.
 */
namespace SharedLibrary.Product.Services.Clients
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using ObsaDex.CloudServices.Api;
    using ObsaDex.CloudServices.Api.Apis.Errors;
    using ObsaDex.CloudServices.Api.Apis.Library.Model;
    using ObsaDex.CloudServices.Api.Clients.Upload;
    using ObsaDex.CloudServices.Api.OAuth;
    using SharedLibrary.Product.Services.Configuration;
    using SharedLibrary.Product.Services.Exceptions;
    using SharedLibrary.Product.Services.Model;

    /// <summary>
    /// ILibraryClient over the library's HTTP API at the configured server, as the signed-in user.
    /// </summary>
    public class LibraryClient : ILibraryClient
    {
        /// <summary>
        /// Static, so every instance shares one connection pool; it has no default headers, and
        /// each request sets its own Authorization.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        private readonly ServerConfiguration _configuration;
        /// <summary>
        /// The password-grant or refreshing-token provider, chosen by which public constructor ran.
        /// It is asked for a token before every request.
        /// </summary>
        private readonly IOauth2AccessTokenProvider _provider;

        /// <summary>Signs in with the configuration's user name and password (password grant).</summary>
        public LibraryClient(ServerConfiguration configuration)
            : this(configuration, new PasswordAccessTokenProvider(configuration.UserName, configuration.Password, configuration.TokenRequestConfig))
        {
        }

        /// <summary>Uses a token the product already holds, refreshed once it has expired.</summary>
        public LibraryClient(ServerConfiguration configuration, ObsaDexAccessToken token)
            : this(configuration, new RefreshingAccessTokenProvider(token, configuration.TokenRequestConfig))
        {
        }

        private LibraryClient(ServerConfiguration configuration, IOauth2AccessTokenProvider provider)
        {
            _configuration = configuration;
            _provider = provider;
        }

        public event EventHandler<UploadProgressEventArgs> OnStorageUploadProgressChanged;

        public bool PingServer()
        {
            try
            {
                // This request carries no token, so it only tests that the server answers.
                // Relative resolution keeps the base path only when it ends in a slash: /api/ plus
                // Ping gives /api/Ping, while /api gives /Ping.
                using (var response = Client.GetAsync(new Uri(_configuration.ServerUri, "Ping")).GetAwaiter().GetResult())
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (HttpRequestException)
            {
                // Only transport failures map to false; a cancelled or timed-out request throws
                // out of here.
                return false;
            }
        }

        public string GetApiBaseUrl()
        {
            return _configuration.ServerUri.AbsoluteUri;
        }

        public string GetSignInToken()
        {
            try
            {
                // Goes through the API library's sign-in token call instead of SendAsync, so only
                // HttpRequestException is wrapped.
                return new SignInTokenApi(_provider, GetApiBaseUrl()).GetSignInToken().Token;
            }
            catch (HttpRequestException e)
            {
                throw new ServicesProviderException(e.Message, e);
            }
        }

        public List<Destination> GetUserDestinations(params DestinationAction[] actions)
        {
            // The actions are joined with commas; with none, the query ends in actions= with an
            // empty value.
            return Send<List<Destination>>(HttpMethod.Get, "Destinations?actions=" + string.Join(",", actions));
        }

        public void RemoveDestination(Destination destination)
        {
            // The object result type discards any body that comes back, but a refusal still
            // throws.
            Send<object>(HttpMethod.Delete, "Destinations/" + destination.DestinationId);
        }

        /// <summary>The destinations that allow every given action, by name.</summary>
        public List<ICloudPlace> GetCloudPlaces(DestinationAction[] actions)
        {
            // Sorted by Name with the current culture's default string comparison.
            return GetUserDestinations(actions).OrderBy(d => d.Name)
                .Select(d => (ICloudPlace)new CloudPlace { Name = d.Name, LogoLocation = d.Logo }).ToList();
        }

        public PublishSummaries ListPublishes(Destination destination)
        {
            return Send<PublishSummaries>(HttpMethod.Get, "Destinations/" + destination.DestinationId + "/Publishes");
        }

        public PublishSummaries ListNestedPublishes(Destination destination, PublishSummary folder)
        {
            // A root folder needs no folder query, so this falls back to the plain listing.
            if (IsRoot(folder.PublishId))
            {
                return ListPublishes(destination);
            }
            return Send<PublishSummaries>(HttpMethod.Get, "Destinations/" + destination.DestinationId + "/Publishes?folder=" + folder.PublishId);
        }

        /// <summary>
        /// Sends the file's bytes to storage under targetFileName, raising OnStorageUploadProgressChanged
        /// as they go; the file is deleted afterwards when deleteWhenDone is set.
        /// </summary>
        public async Task<ObsaDexFile> UploadFileToStorageAsync(string filePath, string targetFileName, bool deleteWhenDone, CancellationToken cancellationToken)
        {
            try
            {
                // The cancellation token is given both to the content, which stops the chunk
                // reads, and to the send.
                using (var content = new UploadContent(filePath, this, cancellationToken))
                {
                    // The name is percent-escaped because it may hold spaces, & or #; for example,
                    // a b&c becomes a%20b%26c.
                    return await SendAsync<ObsaDexFile>(HttpMethod.Post, "Storage?name=" + Uri.EscapeDataString(targetFileName), content, cancellationToken).ConfigureAwait(false);
                }
            }
            finally
            {
                // Runs after success, failure or cancellation alike, so the file is removed
                // whatever happens; File.Delete does nothing when the file is already gone.
                if (deleteWhenDone)
                {
                    File.Delete(filePath);
                }
            }
        }

        /// <summary>Starts the job that puts a stored file into the destination, in a folder when publishId names one.</summary>
        public CreateJobResponse PutFileInDestination(ObsaDexFile file, string destinationId, string publishId = null)
        {
            // For a root publishId the conditional gives null, which concatenates as empty, so the
            // query ends in folder= with no value.
            return Send<CreateJobResponse>(HttpMethod.Post, "Destinations/" + destinationId + "/Jobs?fileId=" + file.FileId + "&folder=" + (IsRoot(publishId) ? null : publishId));
        }

        /// <summary>A folder whose PublishId is null, empty or Guid.Empty is the destination's root.</summary>
        private static bool IsRoot(string publishId)
        {
            Guid id;
            // Text that is not a GUID, such as a name, is not root and is sent as the folder id as
            // it stands.
            return string.IsNullOrEmpty(publishId) || (Guid.TryParse(publishId, out id) && id == Guid.Empty);
        }

        public JobUpdate GetJobUpdate(CreateJobResponse job)
        {
            return Send<JobUpdate>(HttpMethod.Get, "Jobs/" + job.JobId);
        }

        public PublishDetail GetPublishDetail(string destinationId, string publishId)
        {
            return Send<PublishDetail>(HttpMethod.Get, "Destinations/" + destinationId + "/Publishes/" + publishId);
        }

        public PublishDetail GetPublishDetail(Destination destination, PublishSummary publishSummary)
        {
            return GetPublishDetail(destination.DestinationId, publishSummary.PublishId);
        }

        private T Send<T>(HttpMethod method, string pathAndQuery)
        {
            // Blocks the caller on the async send; every await inside SendAsync itself uses
            // ConfigureAwait(false), so those continuations do not need the blocked caller's
            // context.
            return SendAsync<T>(method, pathAndQuery, null, CancellationToken.None).GetAwaiter().GetResult();
        }

        private async Task<T> SendAsync<T>(HttpMethod method, string pathAndQuery, HttpContent content, CancellationToken cancellationToken)
        {
            try
            {
                // Asked per request, so the provider can replace an expired token before it is
                // used.
                var token = await _provider.GetAccessTokenAsync().ConfigureAwait(false);
                // Content is null for every call except the upload, which gives a request with no
                // body.
                var request = new HttpRequestMessage(method, new Uri(_configuration.ServerUri, pathAndQuery)) { Content = content };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);
                using (var response = await Client.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    // Read before the status check because both the result and the error are
                    // parsed from this body.
                    var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        // An empty body deserializes to default(T), which is null for the list and
                        // object results.
                        return JsonConvert.DeserializeObject<T>(body);
                    }
                    // A body that parses to null, such as an empty one, still gives an error
                    // object, with a null Error. A body that is not JSON throws JsonException,
                    // which the catch below wraps.
                    var error = JsonConvert.DeserializeObject<LibraryError>(body) ?? new LibraryError();
                    // Checked before the general case, so a refusal that carries a
                    // re-authentication address never becomes a ServicesProviderException.
                    if (error.UpdateAuthenticationUri != null)
                    {
                        throw new UpdateAuthCredentialsException(error.Error, error.UpdateAuthenticationUri);
                    }
                    // For example, error text Not found with status 404 gives "Not found (404 Not
                    // Found)".
                    throw new ServicesProviderException(string.Format("{0} ({1} {2})", error.Error, (int)response.StatusCode, response.ReasonPhrase));
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is JsonException)
            {
                // Wraps only transport and parse failures. ServicesProviderException thrown above
                // passes through unchanged, and cancellation still surfaces as
                // OperationCanceledException.
                throw new ServicesProviderException(e.Message, e);
            }
        }

        /// <summary>The library's answer to a refused request.</summary>
        private class LibraryError
        {
            /// <summary>
            /// These are the JSON field names as the server sends them; a missing field stays null.
            /// </summary>
            [JsonProperty("error")]
            public string Error { get; set; }

            [JsonProperty("update_authentication_uri")]
            public Uri UpdateAuthenticationUri { get; set; }
        }

        /// <summary>A file's bytes sent in chunks, reporting each chunk to the client's progress event.</summary>
        private sealed class UploadContent : HttpContent
        {
            private readonly string _filePath;
            private readonly LibraryClient _client;
            private readonly CancellationToken _cancellationToken;

            public UploadContent(string filePath, LibraryClient client, CancellationToken cancellationToken)
            {
                _filePath = filePath;
                _client = client;
                _cancellationToken = cancellationToken;
            }

            /// <summary>
            /// HttpClient calls this when it writes the body, so the file is opened only then and
            /// must still exist at that point.
            /// </summary>
            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                using (var file = File.OpenRead(_filePath))
                {
                    // The file is sent in 64 KiB chunks. With full reads, a 200 KiB file reports
                    // 64, 128, 192 and then 200 KiB, each against the full length.
                    var buffer = new byte[64 * 1024];
                    long sent = 0;
                    int read;
                    while ((read = await file.ReadAsync(buffer, 0, buffer.Length, _cancellationToken).ConfigureAwait(false)) > 0)
                    {
                        await stream.WriteAsync(buffer, 0, read, _cancellationToken).ConfigureAwait(false);
                        sent += read;
                        // Raised on whatever thread the send continues on, which need not be the
                        // UI thread. The ?. skips it when nothing is subscribed.
                        _client.OnStorageUploadProgressChanged?.Invoke(_client, new UploadProgressEventArgs(sent, file.Length));
                    }
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                // Declaring the length lets HttpClient send a Content-Length header instead of
                // chunked transfer encoding.
                length = new FileInfo(_filePath).Length;
                return true;
            }
        }
    }
}
