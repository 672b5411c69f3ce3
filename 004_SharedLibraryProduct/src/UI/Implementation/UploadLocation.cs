/*
 * A plain settable holder for IUploadLocation's destination, folder, file name and share address
 * values; every property starts null.
 */
namespace SharedLibrary.Product.UI.Implementation
{
    using SharedLibrary.Product.UI.Interfaces;

    public class UploadLocation : IUploadLocation
    {
        public string DestinationId { get; set; }

        public string PublishId { get; set; }

        public string TargetFileName { get; set; }

        public string TargetFolderName { get; set; }

        public string ShareUrl { get; set; }
    }
}
