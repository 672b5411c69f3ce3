namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    using System;

    /// <summary>How much of a storage upload has been sent.</summary>
    public class UploadProgressEventArgs : EventArgs
    {
        public UploadProgressEventArgs(long bytesSent, long totalBytes)
        {
            BytesSent = bytesSent;
            TotalBytes = totalBytes;
        }

        public long BytesSent { get; private set; }

        public long TotalBytes { get; private set; }
    }
}
