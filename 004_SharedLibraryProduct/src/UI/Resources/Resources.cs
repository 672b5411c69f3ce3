/*
 * Looks up the dialogs' texts by name through one shared ResourceManager. Each static property
 * passes its own name to Get, which returns the string of that name in the current UI culture. A
 * property name must match an entry name in the resource set exactly, because nameof supplies the
 * key.
 */
namespace SharedLibrary.Product.UI.Resources
{
    using System.Resources;

    /// <summary>The dialogs' texts and messages (Resources.resx) in the current UI culture.</summary>
    public class Resources
    {
        /// <summary>
        /// The base name must match the embedded resource's full name in this assembly; if it
        /// doesn't, every GetString call throws MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager("SharedLibrary.Product.UI.Resources.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Each property reads the resource again on every access, so after the thread's UI culture
        /// changes, the next read returns the text in the new language.
        /// </summary>
        public static string ConnectionFailedErrorMessage => Get(nameof(ConnectionFailedErrorMessage));
        public static string ConnectionToDestinationFailedErrorMessage => Get(nameof(ConnectionToDestinationFailedErrorMessage));
        public static string DestinationListTitle => Get(nameof(DestinationListTitle));
        public static string DestinationPublishDescription => Get(nameof(DestinationPublishDescription));
        public static string DownloadFailedErrorMessage => Get(nameof(DownloadFailedErrorMessage));
        public static string DownloadFileDescription => Get(nameof(DownloadFileDescription));
        public static string EmptyFileNameMessage => Get(nameof(EmptyFileNameMessage));
        public static string ExportFileMessageBoxTitle => Get(nameof(ExportFileMessageBoxTitle));
        public static string ExportingProgressWindowTitle => Get(nameof(ExportingProgressWindowTitle));
        public static string FileNotFoundErrorMessage => Get(nameof(FileNotFoundErrorMessage));
        public static string IllegalCharactersFoundErrorMessage => Get(nameof(IllegalCharactersFoundErrorMessage));
        public static string ImportFileMessageBoxTitle => Get(nameof(ImportFileMessageBoxTitle));
        public static string ImportingProgressWindowTitle => Get(nameof(ImportingProgressWindowTitle));
        public static string InsufficientDiskSpaceDownloadErrorMessage => Get(nameof(InsufficientDiskSpaceDownloadErrorMessage));
        public static string InsufficientDiskSpaceOperationErrorMessage => Get(nameof(InsufficientDiskSpaceOperationErrorMessage));
        public static string NoImportFileSelectedMessage => Get(nameof(NoImportFileSelectedMessage));
        public static string PromptToOverwriteFile => Get(nameof(PromptToOverwriteFile));
        public static string RemoveADestinationConfirmationText => Get(nameof(RemoveADestinationConfirmationText));
        public static string RemoveADestinationMessageTitle => Get(nameof(RemoveADestinationMessageTitle));
        public static string StorageUploadDescription => Get(nameof(StorageUploadDescription));
        public static string UploadFailedErrorMessage => Get(nameof(UploadFailedErrorMessage));

        /// <summary>
        /// Labels and button captions, read the same way as the messages above.
        /// </summary>
        public static string ShareLocationWindowTitle => Get(nameof(ShareLocationWindowTitle));
        public static string FileNameLabelText => Get(nameof(FileNameLabelText));
        public static string UpdateAuthCredentialsText => Get(nameof(UpdateAuthCredentialsText));
        public static string AddADestinationButtonText => Get(nameof(AddADestinationButtonText));
        public static string RemoveADestinationButtonText => Get(nameof(RemoveADestinationButtonText));
        public static string ExportButtonText => Get(nameof(ExportButtonText));
        public static string ImportButtonText => Get(nameof(ImportButtonText));
        public static string SelectButtonText => Get(nameof(SelectButtonText));
        public static string CancelButtonText => Get(nameof(CancelButtonText));
        public static string CloseButtonText => Get(nameof(CloseButtonText));

        /// <summary>
        /// GetString uses the current thread's UI culture and falls back through its parent
        /// cultures to the neutral resources; a name found in none of them gives null.
        /// </summary>
        private static string Get(string name)
        {
            return ResourceManager.GetString(name);
        }
    }
}
