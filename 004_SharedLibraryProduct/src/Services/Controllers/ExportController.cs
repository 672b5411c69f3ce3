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
    /// Class for exporting a file to a service.
    /// </summary>
    /// <seealso cref = "SharedLibrary.Product.Services.Controllers.UploadController" />
    /// <seealso cref = "SharedLibrary.Product.Services.Controllers.IExportController" />
    public class ExportController : UploadController, IExportController
    {
        /// <summary>
        /// Kept so every dialog opened by this controller uses the same product configuration and
        /// language.
        /// </summary>
        private readonly IUiConfiguration _uiConfiguration;

        /// <summary>
        /// One client is built per controller and reused by the dialog and the upload, so both run
        /// under the same credentials.
        /// </summary>
        private readonly ILibraryClient _libraryClient;

        /// <summary>
        /// Set only inside ExportFile; the upload notifications read it, so ExportFile must run
        /// before any upload starts.
        /// </summary>
        private IExportProductCallback _exportProductCallback;

        /// <summary>
        /// Null until the first ExportFile; after that it keeps the last dialog's view model,
        /// including its UploadLocation.
        /// </summary>
        private ExportWindowVm _exportWindowVm;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ExportController" /> class for the given format using the credentials
        ///     for ObsaDex Identity Service
        /// </summary>
        /// <param name="uiConfiguration">Configuration for the specific product.</param>
        /// <param name="username">username to login with</param>
        /// <param name="password">password to login with</param>
        public ExportController(IUiConfiguration uiConfiguration, string username, string password)
            : base(uiConfiguration)
        {
            this._uiConfiguration = uiConfiguration;
            // The culture is set before any dialog is built, so dialogs and messages appear in the
            // configured language.
            ConfigurationHelper.SetCurrentUiCulture(this._uiConfiguration.LanguageCode);

            var serverConfigurationFactory = ConfigurationHelper.MakeServerConfigurationFactory(
                this._uiConfiguration.ProductConfiguration.TargetServer, 
                username, 
                password);
            // With this constructor the client signs in with the given user name and password, not
            // with a token.
            this._libraryClient = new LibraryClient(serverConfigurationFactory.MakeServerConfiguration());
            this._exportWindowVm = null;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ExportController" /> class for the given format using the credentials
        ///     for ObsaDex Identity Service and token
        /// </summary>
        /// <param name="uiConfiguration">Configuration for the specific product.</param>
        /// <param name="token">established authentication token for client to use</param>
        public ExportController(IUiConfiguration uiConfiguration, IToken token)
            : base(uiConfiguration)
        {
            this._uiConfiguration = uiConfiguration;
            ConfigurationHelper.SetCurrentUiCulture(this._uiConfiguration.LanguageCode);

            var serverConfigurationFactory = ConfigurationHelper.MakeServerConfigurationFactory(
                this._uiConfiguration.ProductConfiguration.TargetServer);
            // With this constructor the client uses an existing token, so no user name or password
            // is needed.
            this._libraryClient = new LibraryClient(
                serverConfigurationFactory.MakeServerConfiguration(), 
                token.ToObsaDexAccessToken());
            this._exportWindowVm = null;
        }

        /// <summary>
        /// Exports the final file to the user-selected cloud service.  Called in Coach.
        /// </summary>
        /// <param name="parentWindow">The Window that should own this export dialog.</param>
        /// <param name="fileToExport">File to export.</param>
        /// <param name="exportProductCallback">Export callback.</param>
        /// <returns>boolean, true if file was exported, false if not</returns>
        public bool ExportFile(Window parentWindow, string fileToExport, IExportProductCallback exportProductCallback)
        {
            // A single controller runs one transfer at a time; a second start while one is running
            // throws instead of queuing.
            if (this.IsUploading() || this.IsPublishing())
            {
                throw new InvalidOperationException(
                    "The upload instance cannot start a new upload with one already in progress.");
            }

            var result = false;
            try
            {
                // The callback must be stored before UploadAsync, because the upload notifications
                // call it.
                this._exportProductCallback = exportProductCallback;
                this._exportWindowVm = new ExportWindowVm(this._libraryClient, this._uiConfiguration, fileToExport);
                var exportWindow = new ExportWindow(this._exportWindowVm) { Owner = parentWindow };

                // The view model closes the dialog through this event, so it does not hold a
                // reference to the window.
                this._exportWindowVm.OnCloseWindow += (s, e) => { exportWindow.Close(); };

                // Modal: the method blocks here until the user closes the dialog.
                exportWindow.ShowDialog();

                // UploadLocation stays null when the user cancels, so a cancelled dialog returns
                // false and uploads nothing.
                if (this._exportWindowVm.UploadLocation != null)
                {
                    // Only starts the transfer; true means an upload began, not that it finished.
                    // Completion comes through OnUploadCompleted.
                    this.UploadAsync(fileToExport, this._libraryClient, this._exportWindowVm.UploadLocation);
                    result = true;
                }
            }
            catch (ServicesProviderException exception)
            {
                // Service errors from the dialog or from starting the upload are shown to the user
                // here and not rethrown, so the method returns false.
                MessageBox.Show(
                    exception.Message, 
                    Resources.DestinationListTitle, 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Error);
            }
            finally
            {
                if (this._exportWindowVm != null)
                {
                    // Runs on every exit path, including errors, so the view model's window is
                    // always asked to close.
                    this._exportWindowVm.CloseWindow();
                }
            }

            return result;
        }

        /// <summary>
        /// Exports the final file to the user-selected cloud service.  Called in OneLaunch.
        /// </summary>
        /// <param name="parentHandle">Window handle of parent.</param>
        /// <param name="fileToExport">File to export.</param>
        /// <param name="exportProductCallback">Export callback.</param>
        /// <returns>boolean, true if file was exported, false if not</returns>
        public bool ExportFile(IntPtr parentHandle, string fileToExport, IExportProductCallback exportProductCallback)
        {
            if (this.IsUploading() || this.IsPublishing())
            {
                throw new InvalidOperationException(
                    "The upload instance cannot start a new upload with one already in progress.");
            }

            var result = false;
            try
            {
                this._exportProductCallback = exportProductCallback;
                this._exportWindowVm = new ExportWindowVm(this._libraryClient, this._uiConfiguration, fileToExport);
                var exportWindow = new ExportWindow(this._exportWindowVm);
                // Without a WPF parent window, the native handle is set as owner so the dialog
                // stays above the host window.
                var interopHelper = new WindowInteropHelper(exportWindow);
                interopHelper.Owner = parentHandle;

                this._exportWindowVm.OnCloseWindow += (s, e) => { exportWindow.Close(); };

                exportWindow.ShowDialog();

                if (this._exportWindowVm.UploadLocation != null)
                {
                    this.UploadAsync(fileToExport, this._libraryClient, this._exportWindowVm.UploadLocation);
                    result = true;
                }
            }
            catch (ServicesProviderException exception)
            {
                MessageBox.Show(
                    exception.Message,
                    Resources.DestinationListTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            finally
            {
                if (this._exportWindowVm != null)
                {
                    this._exportWindowVm.CloseWindow();
                }
            }

            return result;
        }

        /// <summary>
        /// Cancel the Export task.  This cancels any ongoing upload of the exported file.
        /// </summary>
        /// <returns>True if cancel succeeds, false if cancel fails.</returns>
        public bool CancelExport()
        {
            try
            {
                // The base class throws InvalidOperationException when there is nothing to cancel;
                // that case becomes false.
                this.CancelCurrentUpload();
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Invoked when an upload is started.  Notifies the user of the file name that is being uploaded.
        /// </summary>
        /// <param name="targetFileName">Name of file to be uploaded.</param>
        protected override void OnUploadStarted(string targetFileName)
        {
            // Relies on ExportFile having set the callback; this throws if the callback was never
            // set.
            this._exportProductCallback.OnExportStarted(targetFileName);
        }

        /// <summary>
        /// Invoked when an upload is canceled.  Notifies the user that the export has been canceled.
        /// </summary>
        /// <param name="targetFileName">Name of file being exported.</param>
        protected override void OnUploadCanceled(string targetFileName)
        {
            this._exportProductCallback.OnExportCancel(targetFileName);
        }

        /// <summary>
        /// Invoked when an upload makes progress.  Allows the client to reflect progress of the upload in a progress bar.
        /// </summary>
        /// <param name="targetFileName">Name of file being exported.</param>
        /// <param name="progressPercentage">
        /// Number from 0 to 100 representing the percent complete the upload is.  Client may use
        /// this number to draw a progress bar.
        /// </param>
        protected override void OnUploadProgressChanged(string targetFileName, int progressPercentage)
        {
            this._exportProductCallback.OnExportProgressChanged(targetFileName, progressPercentage);
        }

        /// <summary>
        /// Invoked on completion of an upload.  Allows the client to reflect that the export has finished.
        /// </summary>
        /// <param name="targetFileName">Name of file that has been exported.</param>
        /// <param name="shareUrl">
        /// Unused in this class. Normally the static URL for accessing an upload, but this
        /// is not supported in an Export context (inherited from UploadController).
        /// </param>
        protected override void OnUploadCompleted(string targetFileName, string shareUrl)
        {
            // The share URL is dropped because the export callback has no parameter for it.
            this._exportProductCallback.OnExportComplete(targetFileName);
        }
    }
}
