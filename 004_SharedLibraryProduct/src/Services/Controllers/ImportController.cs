namespace SharedLibrary.Product.Services.Controllers
{
    using System;
    using System.Windows;
    using System.Windows.Interop;
    using SharedLibrary.Product.Services.Clients;
    using SharedLibrary.Product.Services.Configuration;
    using SharedLibrary.Product.Services.Exceptions;
    using SharedLibrary.Product.Services.Model;
    using SharedLibrary.Product.UI.Interfaces;
    using SharedLibrary.Product.UI.Resources;
    using SharedLibrary.Product.UI.ViewModels;
    using SharedLibrary.Product.UI.Windows;

    /// <summary>
    ///  Class for downloading a file to a target computer.
    /// </summary>
    /// <seealso cref = "SharedLibrary.Product.Services.Controllers.DownloadController" />
    /// <seealso cref = "SharedLibrary.Product.Services.Controllers.IImportController" />
    public class ImportController : DownloadController, IImportController
    {
        private readonly IUiConfiguration _uiConfiguration;

        /// <summary>
        /// Shared by the import dialog and the download, so both use the same sign-in.
        /// </summary>
        private readonly LibraryClient _libraryClient;

        /// <summary>
        /// Set only inside ImportFile; the download notifications read it.
        /// </summary>
        private IImportProductCallback _importProductCallback;

        private ImportWindowVm _importWindowVm;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportController" /> class for the given format using the
        /// credentials
        /// for ObsaDex Identity Service
        /// </summary>
        /// <param name="uiConfiguration">Configuration for the specific product.</param>
        /// <param name="username">username to login with</param>
        /// <param name="password">password to login with</param>
        public ImportController(IUiConfiguration uiConfiguration, string username, string password)
            : base(uiConfiguration)
        {
            this._uiConfiguration = uiConfiguration;
            // The culture is set before any dialog is built, so the dialogs use the configured
            // language.
            ConfigurationHelper.SetCurrentUiCulture(this._uiConfiguration.LanguageCode);

            var serverConfigurationFactory = ConfigurationHelper.MakeServerConfigurationFactory(
                this._uiConfiguration.ProductConfiguration.TargetServer, 
                username, 
                password);
            this._libraryClient = new LibraryClient(serverConfigurationFactory.MakeServerConfiguration());
            this._importWindowVm = null;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ImportController" /> class for the given format using the credentials
        ///     for ObsaDex Identity Service and token
        /// </summary>
        /// <param name="uiConfiguration">Configuration for the specific product.</param>
        /// <param name="token">established authentication token for client to use</param>
        public ImportController(IUiConfiguration uiConfiguration, IToken token)
            : base(uiConfiguration)
        {
            this._uiConfiguration = uiConfiguration;
            ConfigurationHelper.SetCurrentUiCulture(this._uiConfiguration.LanguageCode);

            var serverConfigurationFactory = ConfigurationHelper.MakeServerConfigurationFactory(
                this._uiConfiguration.ProductConfiguration.TargetServer);
            this._libraryClient = new LibraryClient(
                serverConfigurationFactory.MakeServerConfiguration(), 
                token.ToObsaDexAccessToken());
            this._importWindowVm = null;
        }

        /// <summary>
        /// Downloads the final file to the user-selected cloud downloadSource. Called in Coach.
        /// </summary>
        /// <param name="parentWindow">The Window that should own this import dialog.</param>
        /// <param name="importProductCallback">Class to notify the product of download state.</param>
        /// <returns>boolean, false if import was not completed, either by failure or user action, True if import succeeds.</returns>
        public bool ImportFile(Window parentWindow, IImportProductCallback importProductCallback)
        {
            // A single controller runs one download at a time; a second start throws instead of
            // queuing.
            if (this.IsDownloading())
            {
                throw new InvalidOperationException(
                    "The download instance cannot start a new download with one already in progress.");
            }

            var result = false;
            try
            {
                // The callback must be stored before DownloadAsync, because the download
                // notifications call it.
                this._importProductCallback = importProductCallback;
                this._importWindowVm = new ImportWindowVm(this._libraryClient, this._uiConfiguration);
                var importWindow = new ImportWindow(this._importWindowVm) { Owner = parentWindow };

                this._importWindowVm.OnCloseWindow += (s, e) => { importWindow.Close(); };

                // Modal: blocks until the user picks a file or closes the dialog.
                importWindow.ShowDialog();

                // PublishDetail stays null when the user cancels, so nothing is downloaded and the
                // method returns false.
                if (this._importWindowVm.PublishDetail != null)
                {
                    // Only starts the download; true means the download began, not that the file
                    // has arrived.
                    this.DownloadAsync(this._importWindowVm.PublishDetail);
                    result = true;
                }
            }
            catch (ServicesProviderException notImplementedException)
            {
                // Service errors are shown to the user here and not rethrown, so the method
                // returns false.
                MessageBox.Show(
                    notImplementedException.Message, 
                    Resources.DestinationListTitle, 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Error);
            }
            finally
            {
                if (this._importWindowVm != null)
                {
                    // Runs on every exit path, so the view model's window is always asked to
                    // close.
                    this._importWindowVm.CloseWindow();
                }
            }

            return result;
        }

        /// <summary>
        /// Downloads the final file to the user-selected cloud service. Called in OneLaunch.
        /// </summary>
        /// <param name="parentHandle">Window handle of parent.</param>
        /// <param name="importProductCallback">Class to notify the product of download state.</param>
        /// <returns>boolean, false if import was not completed, either by failure or user action, True if import succeeds.</returns>
        public bool ImportFile(IntPtr parentHandle, IImportProductCallback importProductCallback)
        {
            if (this.IsDownloading())
            {
                throw new InvalidOperationException(
                    "The download instance cannot start a new download with one already in progress.");
            }

            var result = false;
            try
            {
                this._importProductCallback = importProductCallback;
                this._importWindowVm = new ImportWindowVm(this._libraryClient, this._uiConfiguration);
                var importWindow = new ImportWindow(this._importWindowVm);
                // Without a WPF parent window, the native handle is set as owner so the dialog
                // stays above the host window.
                var interopHelper = new WindowInteropHelper(importWindow);
                interopHelper.Owner = parentHandle;

                this._importWindowVm.OnCloseWindow += (s, e) => { importWindow.Close(); };

                importWindow.ShowDialog();

                if (this._importWindowVm.PublishDetail != null)
                {
                    this.DownloadAsync(this._importWindowVm.PublishDetail);
                    result = true;
                }
            }
            catch (ServicesProviderException notImplementedException)
            {
                MessageBox.Show(
                    notImplementedException.Message,
                    Resources.DestinationListTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            finally
            {
                if (this._importWindowVm != null)
                {
                    this._importWindowVm.CloseWindow();
                }
            }

            return result;
        }

        /// <summary>
        /// Cancel's the Import task (i.e. cancels the download of the imported file). 
        /// </summary>
        public void CancelImport()
        {
            try
            {
                // Nothing to cancel is not treated as an error, and the caller gets no result
                // either way, unlike CancelExport and CancelShare.
                this.CancelCurrentDownload();
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Called when the download process is started, either immediately on invocation of ImportFile(), or after user
        /// selects an import location.
        /// </summary>
        /// <param name="originalFileName">Name of file being imported.</param>
        protected override void OnDownloadStarted(string originalFileName)
        {
            // Relies on ImportFile having set the callback; this throws if the callback was never
            // set.
            this._importProductCallback.OnImportStarted(originalFileName);
        }

        /// <summary>
        /// Invoked when the download is canceled for any reason by the user or the application.
        /// </summary>
        /// <param name="originalFileName">Name of the file that is being downloaded.</param>
        protected override void OnDownloadCanceled(string originalFileName)
        {
            this._importProductCallback.OnImportCancel(originalFileName);
        }

        /// <summary>
        /// Invoked when the download proceeds, gives a percentage complete and allows the product to change the UI.
        /// </summary>
        /// <param name="originalFileName">Name of the file being downloaded.</param>
        /// <param name="progressPercentage">
        /// Number from 0 to 100 representing the percent complete the upload is.  Client may use
        /// this number to draw a progress bar.
        /// </param>
        protected override void OnDownloadProgressChanged(string originalFileName, int progressPercentage)
        {
            this._importProductCallback.OnImportProgressChanged(originalFileName, progressPercentage);
        }

        /// <summary>
        /// Invoked when the download is completed. Allows the client to open the file.
        /// </summary>
        /// <param name="originalFileName">Name of the original file agreed to with the service.</param>
        /// <param name="downloadedFilePath">
        /// Path to the final file on the local file system that has been downloaded from the
        /// service.
        /// </param>
        protected override void OnDownloadCompleted(string originalFileName, string downloadedFilePath)
        {
            // The downloaded path can differ from the original name, so both are passed to the
            // product.
            this._importProductCallback.OnImportComplete(originalFileName, downloadedFilePath);
        }
    }
}
