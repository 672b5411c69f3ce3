namespace SharedLibrary.Product.UI.Interfaces
{
    /// <summary>
    /// Where a file goes: a destination, the folder's PublishId (empty for the root), the file's
    /// name there, and, once shared, its share URL.
    /// </summary>
    public interface IUploadLocation
    {
        string DestinationId { get; set; }

        string PublishId { get; set; }

        string TargetFileName { get; set; }

        string TargetFolderName { get; set; }

        string ShareUrl { get; set; }
    }
}
