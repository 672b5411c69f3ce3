namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    using System;
    using System.Collections.Generic;

    /// <summary>What a destination lets its user do.</summary>
    public enum DestinationAction
    {
        Write,
        Destination,
        Export,
        Upload,
        List,
        Publish
    }

    /// <summary>A place in the library where a user's files are published (a service account).</summary>
    public class Destination
    {
        public string DestinationId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Logo { get; set; }
        public string AccountName { get; set; }
    }

    public enum PublishType
    {
        File,
        Folder
    }

    /// <summary>One file or folder of a destination; a folder's FileName and Title are its name.</summary>
    public class PublishSummary
    {
        public string FileName { get; set; }
        public string PublishId { get; set; }
        public PublishType PublishType { get; set; }
        public string Title { get; set; }
    }

    public class PublishSummaries
    {
        public List<PublishSummary> Publishes { get; set; }
    }

    /// <summary>
    /// A published file: Url serves its bytes to a request whose Authorization header is
    /// Credentials; ShareUrl is the address to hand to others.
    /// </summary>
    public class PublishDetail
    {
        public string FileName { get; set; }
        public Uri Url { get; set; }
        public string Credentials { get; set; }
        public Uri ShareUrl { get; set; }
        public long Size { get; set; }
    }

    /// <summary>The job that puts a stored file into a destination.</summary>
    public class CreateJobResponse
    {
        public string JobId { get; set; }
    }

    public enum JobStatus
    {
        Queued,
        Processing,
        Done,
        Failed
    }

    /// <summary>A job's state; DestinationId and PublishId name the publish once it is Done.</summary>
    public class JobUpdate
    {
        public JobStatus JobStatus { get; set; }
        public int PercentComplete { get; set; }
        public string DestinationId { get; set; }
        public string PublishId { get; set; }
    }
}
