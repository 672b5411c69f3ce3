namespace SharedLibrary.Product.UI.Interfaces
{
    /// <summary>What an export tells the product.</summary>
    public interface IExportProductCallback
    {
        void OnExportStarted(string targetFileName);

        void OnExportProgressChanged(string targetFileName, int progressPercentage);

        void OnExportCancel(string targetFileName);

        void OnExportComplete(string targetFileName);
    }

    /// <summary>What an import tells the product; the completed file is in the temp folder.</summary>
    public interface IImportProductCallback
    {
        void OnImportStarted(string originalFileName);

        void OnImportProgressChanged(string originalFileName, int progressPercentage);

        void OnImportCancel(string originalFileName);

        void OnImportComplete(string originalFileName, string downloadedFilePath);
    }

    /// <summary>What a share tells the product.</summary>
    public interface IShareProductCallback
    {
        void OnShareLocationSelected(IUploadLocation uploadLocation);

        void OnShareStarted(string targetFileName);

        void OnShareProgressChanged(string targetFileName, int progressPercentage);

        void OnShareCancel(string targetFileName);

        void OnShareComplete(string targetFileName, string shareUrl);
    }
}
