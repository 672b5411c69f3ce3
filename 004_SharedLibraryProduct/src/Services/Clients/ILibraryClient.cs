namespace SharedLibrary.Product.Services.Clients
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using ObsaDex.CloudServices.Api;
    using ObsaDex.CloudServices.Api.Apis.Library.Model;
    using ObsaDex.CloudServices.Api.Clients.Upload;
    using SharedLibrary.Product.Services.Model;

    /// <summary>
    /// The user's library in the cloud: destinations, their publishes, storage uploads and the jobs
    /// that put stored files into destinations. Failures throw ServicesProviderException; a
    /// destination whose credentials must be renewed throws UpdateAuthCredentialsException.
    /// </summary>
    public interface ILibraryClient
    {
        event EventHandler<UploadProgressEventArgs> OnStorageUploadProgressChanged;

        bool PingServer();

        string GetApiBaseUrl();

        string GetSignInToken();

        List<Destination> GetUserDestinations(params DestinationAction[] actions);

        void RemoveDestination(Destination destination);

        List<ICloudPlace> GetCloudPlaces(DestinationAction[] actions);

        PublishSummaries ListPublishes(Destination destination);

        PublishSummaries ListNestedPublishes(Destination destination, PublishSummary folder);

        Task<ObsaDexFile> UploadFileToStorageAsync(string filePath, string targetFileName, bool deleteWhenDone, CancellationToken cancellationToken);

        CreateJobResponse PutFileInDestination(ObsaDexFile file, string destinationId, string publishId = null);

        JobUpdate GetJobUpdate(CreateJobResponse job);

        PublishDetail GetPublishDetail(string destinationId, string publishId);

        PublishDetail GetPublishDetail(Destination destination, PublishSummary publishSummary);
    }
}
