namespace SharedLibrary.Product.Services.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Interop;
    using SharedLibrary.Product.Services.Clients;
    using SharedLibrary.Product.Services.Configuration;
    using SharedLibrary.Product.Services.Exceptions;
    using SharedLibrary.Product.Services.Model;
    using SharedLibrary.Product.Services.NativeInterop;
    using SharedLibrary.Product.UI.Implementation;
    using SharedLibrary.Product.UI.Interfaces;
    using SharedLibrary.Product.UI.Resources;
    using SharedLibrary.Product.UI.ViewModels;
    using SharedLibrary.Product.UI.Windows;

    /// <summary>
    /// Class for dealing with sharing URLS. Calling class needs to give us the URL (short and long), UI class that
    /// implements the relevant interface must watch for notifications on during the upload and when it is completed
    /// </summary>
    public class ShareController : UploadController, IShareController
    {
        private readonly IUiConfiguration _uiConfiguration;

        /// <summary>
        /// One client per controller, shared by every dialog, the place lookup and the upload.
        /// </summary>
        private readonly LibraryClient _libraryClient;

        /// <summary>
        /// Set only in the no-dialog ShareFileToLocation overload, which every upload in this class
        /// passes through, so the notifications have a target.
        /// </summary>
        private IShareProductCallback _shareProductCallback;

        /// <summary>
        /// Shared by SelectShareLocation and ShareFileToLocation, so it always holds the most
        /// recently opened dialog.
        /// </summary>
        private ShareLocationWindowVm _shareLocationWindowVm;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShareController" /> class for the given AssetFormat
        /// using the credentials for ObsaDex Identity Service
        /// </summary>
        /// <param name="uiConfiguration">Configuration for the specific product.</param>
        /// <param name="username">username to login with</param>
        /// <param name="password">password to login with</param>
        public ShareController(IUiConfiguration uiConfiguration, string username, string password)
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
            this._shareLocationWindowVm = null;
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="ShareController" /> class for the given AssetFormat
        /// using the credentials for ObsaDex Identity Service and token
        /// </summary>
        /// <param name="uiConfiguration">Configuration for the specific product.</param>
        /// <param name="token">established authentication token for client to use</param>
        public ShareController(IUiConfiguration uiConfiguration, IToken token)
            : base(uiConfiguration)
        {
            this._uiConfiguration = uiConfiguration;
            ConfigurationHelper.SetCurrentUiCulture(this._uiConfiguration.LanguageCode);

            var serverConfigurationFactory = ConfigurationHelper.MakeServerConfigurationFactory(
                this._uiConfiguration.ProductConfiguration.TargetServer);
            this._libraryClient = new LibraryClient(
                serverConfigurationFactory.MakeServerConfiguration(), 
                token.ToObsaDexAccessToken());
            this._shareLocationWindowVm = null;
        }

        /// <summary>
        /// Displays the cloud place management dialog.  Called in Coach.
        /// </summary>
        public void ManageCloudPlaces(Window parentWindow)
        {
            // Declared outside the try block so the finally block can close it; it stays null if
            // construction throws.
            ManageDestinationsWindowVm viewModel = null;
            try
            {
                viewModel = new ManageDestinationsWindowVm(this._libraryClient, this._uiConfiguration);
                var manageDestinationsWindow = new ManageDestinationsWindow(viewModel) { Owner = parentWindow };

                // The view model closes the dialog through this event, so it does not hold a
                // reference to the window.
                viewModel.OnCloseWindow += (s, e) => { manageDestinationsWindow.Close(); };

                manageDestinationsWindow.ShowDialog();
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
                if (viewModel != null)
                {
                    viewModel.CloseWindow();
                }
            }
        }

        /// <summary>
        /// Displays the cloud place management dialog.  Called in OneLaunch.
        /// </summary>
        /// <param name="parentHandle">Window handle of parent.</param>
        public void ManageCloudPlaces(IntPtr parentHandle)
        {
            ManageDestinationsWindowVm viewModel = null;
            try
            {
                viewModel = new ManageDestinationsWindowVm(this._libraryClient, this._uiConfiguration);
                var manageDestinationsWindow = new ManageDestinationsWindow(viewModel);

                // Without a WPF parent window, the native handle is set as owner so the dialog
                // stays above the host window.
                var interopHelper = new WindowInteropHelper(manageDestinationsWindow);
                interopHelper.Owner = parentHandle;

                viewModel.OnCloseWindow += (s, e) => { manageDestinationsWindow.Close(); };

                manageDestinationsWindow.ShowDialog();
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
                if (viewModel != null)
                {
                    viewModel.CloseWindow();
                }
            }
        }

        /// <summary>
        ///     Gets the sharable cloud places for this user.
        /// </summary>
        /// <returns>List of ICloudPlaces</returns>
        public List<ICloudPlace> GetCloudPlaces()
        {
            List<ICloudPlace > sortedListResult = null;
            try
            {
                // This only gets back ICloudPlaces that implement action 'Write', i.e. are sharable.
                var sortedList = this._libraryClient.GetCloudPlaces(
                    new[] { ObsaDex.CloudServices.Api.Apis.Library.Model.DestinationAction.Write, ObsaDex.CloudServices.Api.Apis.Library.Model.DestinationAction.Destination });
                // Each place's logo is registered under its Name, so a later place with the same
                // Name and a different logo depends on what AddLogoFromUri does with duplicates.
                foreach (var item in sortedList)
                {
                    // RelativeOrAbsolute accepts both kinds of logo path; a malformed path throws
                    // UriFormatException, which this catch block does not handle.
                    LogoDictionary.AddLogoFromUri(item.Name, new Uri(item.LogoLocation, UriKind.RelativeOrAbsolute));
                }

                // Only set after every logo has been added, so a failure partway through the logo
                // loop returns an empty list, not a partial one.
                sortedListResult = sortedList;
            }
            catch (ServicesProviderException)
            {
                // cannot get destinations at this time. Return an empty list.
                sortedListResult = new List<ICloudPlace>();
            }

            return sortedListResult;
        }

        /// <summary>
        /// Opens ShareLocationWindow for Coach
        /// </summary>
        /// <param name="parentWindow">The Window that should own this share dialog.</param>
        /// <param name="shareProductCallback">Callback when user has selected a share location</param>
        /// <returns>True if a location was successfully selected by the user; false if the window was cancelled.</returns>
        public bool SelectShareLocation(Window parentWindow, IShareProductCallback shareProductCallback)
        {
            // A null destinationId preselects the last used destination.
            return this.SelectShareLocation(parentWindow, shareProductCallback, null);
        }

        /// <summary>
        /// Opens ShareLocationWindow for OneLaunch
        /// </summary>
        /// <param name="parentHandle">Window handle of parent.</param>
        /// <param name="shareProductCallback">Callback when user has selected a share location</param>
        /// <returns>True if a location was successfully selected by the user; false if the window was cancelled.</returns>
        public bool SelectShareLocation(IntPtr parentHandle, IShareProductCallback shareProductCallback)
        {
            return this.SelectShareLocation(parentHandle, shareProductCallback, null);
        }

        /// <summary>
        /// Opens ShareLocationWindow for Coach
        /// </summary>
        /// <param name="parentWindow">The Window that should own this share dialog.</param>
        /// <param name="shareProductCallback">Callback when user has selected a share location</param>
        /// <param name="destinationId">If not null, then instead of the last used share destination, the specific share destination with this id will be preselected</param>
        /// <returns>True if a location was successfully selected by the user; false if the window was cancelled.</returns>
        public bool SelectShareLocation(Window parentWindow, IShareProductCallback shareProductCallback, string destinationId)
        {
            var result = false;
            try
            {
                // A null file means the dialog only picks a location; no file is checked or
                // uploaded here.
                this._shareLocationWindowVm = new ShareLocationWindowVm(this._libraryClient, this._uiConfiguration, destinationId, null);
                var shareLocationWindow = new ShareLocationWindow(this._shareLocationWindowVm) { Owner = parentWindow };
                this._shareLocationWindowVm.OnCloseWindow += (s, e) => { shareLocationWindow.Close(); };

                shareLocationWindow.ShowDialog();

                // Null UploadLocation means the user cancelled; the callback then is not called
                // and the method returns false.
                if (this._shareLocationWindowVm.UploadLocation != null)
                {
                    // Nothing is uploaded here; the product receives the location and decides what
                    // to do with it.
                    shareProductCallback.OnShareLocationSelected(this._shareLocationWindowVm.UploadLocation);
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
                if (this._shareLocationWindowVm != null)
                {
                    this._shareLocationWindowVm.CloseWindow();
                }
            }

            return result;
        }

        /// <summary>
        /// Opens ShareLocationWindow for OneLaunch
        /// </summary>
        /// <param name="parentHandle">Window handle of parent</param>
        /// <param name="shareProductCallback">Callback when user has selected a share location</param>
        /// <param name="destinationId">If not null, then instead of the last used share destination, the specific share destination with this id will be preselected</param>
        /// <returns>True if a location was successfully selected by the user; false if the window was cancelled.</returns>
        public bool SelectShareLocation(IntPtr parentHandle, IShareProductCallback shareProductCallback, string destinationId)
        {
            var result = false;
            try
            {
                this._shareLocationWindowVm = new ShareLocationWindowVm(this._libraryClient, this._uiConfiguration, destinationId, null);
                var shareLocationWindow = new ShareLocationWindow(this._shareLocationWindowVm);
                // Without a WPF parent window, the native handle is set as owner so the dialog
                // stays above the host window.
                var interopHelper = new WindowInteropHelper(shareLocationWindow);
                interopHelper.Owner = parentHandle;
                this._shareLocationWindowVm.OnCloseWindow += (s, e) => { shareLocationWindow.Close(); };

                shareLocationWindow.ShowDialog();

                if (this._shareLocationWindowVm.UploadLocation != null)
                {
                    shareProductCallback.OnShareLocationSelected(this._shareLocationWindowVm.UploadLocation);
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
                if (this._shareLocationWindowVm != null)
                {
                    this._shareLocationWindowVm.CloseWindow();
                }
            }

            return result;
        }

        /// <summary>
        /// Share a file to a specific destination.  Only used in Coach.
        /// </summary>
        /// <param name="parentWindow">The Window that should own this share dialog.</param>
        /// <param name="productCallback">Share notification callbacks.</param>
        /// <param name="destinationId">
        /// The ID of the cloud destination to share to. Present the cloud destination management UI first
        /// until one is available.
        /// </param>
        /// <param name="fileToShare">Target file suitable for sharing to cloud destination.</param>
        /// <returns>True if the file was successfully shared and viewed; false if the user did not see the file being shared.</returns>
        public bool ShareFileToLocation(Window parentWindow, IShareProductCallback productCallback, string destinationId, string fileToShare)
        {
            // Checked before the dialog opens, so the user is not asked for a location that cannot
            // be used.
            if (this.IsUploading() || this.IsPublishing())
            {
                throw new InvalidOperationException(
                    "The upload instance cannot start a new upload with one already in progress.");
            }

            var result = false;
            try
            {
                // Passing the file lets the dialog work with the actual file being shared, not
                // just a location.
                this._shareLocationWindowVm = new ShareLocationWindowVm(this._libraryClient, this._uiConfiguration, destinationId, fileToShare);
                var shareLocationWindow = new ShareLocationWindow(this._shareLocationWindowVm) { Owner = parentWindow };

                this._shareLocationWindowVm.OnCloseWindow += (s, e) => { shareLocationWindow.Close(); };

                shareLocationWindow.ShowDialog();

                if (this._shareLocationWindowVm.UploadLocation != null)
                {
                    // Goes through the no-dialog overload, which checks the busy state again and
                    // checks disk space. If space is short, it shows a message and returns without
                    // uploading, so true only when the upload has started.
                    this.ShareFileToLocation(fileToShare, this._shareLocationWindowVm.UploadLocation, productCallback);
                    result = this.IsUploading();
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
                if (this._shareLocationWindowVm != null)
                {
                    this._shareLocationWindowVm.CloseWindow();
                }
            }

            return result;
        }

        /// <summary>
        /// Share a file to a specific destination.  Only used in OneLaunch.
        /// </summary>
        /// <param name="parentHandle">Window handle of parent.</param>
        /// <param name="productCallback">Share notification callbacks.</param>
        /// <param name="destinationId">
        /// The ID of the cloud destination to share to. Present the cloud destination management UI first
        /// until one is available.
        /// </param>
        /// <param name="fileToShare">Target file suitable for sharing to cloud destination.</param>
        /// <returns>True if the file was successfully shared and viewed; false if the user did not see the file being shared.</returns>
        public bool ShareFileToLocation(IntPtr parentHandle, IShareProductCallback productCallback, string destinationId, string fileToShare)
        {
            if (this.IsUploading() || this.IsPublishing())
            {
                throw new InvalidOperationException(
                    "The upload instance cannot start a new upload with one already in progress.");
            }

            var result = false;
            try
            {
                this._shareLocationWindowVm = new ShareLocationWindowVm(this._libraryClient, this._uiConfiguration, destinationId, fileToShare);
                var shareLocationWindow = new ShareLocationWindow(this._shareLocationWindowVm);
                // Without a WPF parent window, the native handle is set as owner so the dialog
                // stays above the host window.
                var interopHelper = new WindowInteropHelper(shareLocationWindow);
                interopHelper.Owner = parentHandle;

                this._shareLocationWindowVm.OnCloseWindow += (s, e) => { shareLocationWindow.Close(); };

                shareLocationWindow.ShowDialog();

                if (this._shareLocationWindowVm.UploadLocation != null)
                {
                    this.ShareFileToLocation(fileToShare, this._shareLocationWindowVm.UploadLocation, productCallback);
                    result = this.IsUploading();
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
                if (this._shareLocationWindowVm != null)
                {
                    this._shareLocationWindowVm.CloseWindow();
                }
            }

            return result;
        }

        /// <summary>
        /// Share file using raw locations and no UI.
        /// </summary>
        /// <param name="fileToShare">Target file suitable for sharing to cloud destination.</param>
        /// <param name="uploadLocation"> The location to upload the file to.</param>
        /// <param name="shareProductCallback">Share notification callbacks.</param>
        public void ShareFileToLocation(string fileToShare, IUploadLocation uploadLocation, IShareProductCallback shareProductCallback)
        {
            // Checked again here because this overload can be called directly, without a dialog.
            if (this.IsUploading() || this.IsPublishing())
            {
                throw new InvalidOperationException(
                    "The upload instance cannot start a new upload with one already in progress.");
            }

            // check for sufficient disk space
            const int MinimumFilesNeededInBytes = 2;
            // The check needs room in the temp folder to copy fileToShare; the constant is passed
            // as the check's second argument, whose meaning is set by DiskSpaceChecker.
            if (!DiskSpaceChecker.TempFolderHasSpaceForCopy(fileToShare, MinimumFilesNeededInBytes))
            {
                MessageBox.Show(
                    Resources.InsufficientDiskSpaceOperationErrorMessage, 
                    Resources.DestinationListTitle, 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Information);
                // Returns without any callback, so the product is never told that the share did
                // not start.
                return;
            }

            try
            {
                // Stored before UploadAsync so the started notification finds the callback.
                this._shareProductCallback = shareProductCallback;
                // Only starts the transfer; the result arrives through the OnUpload overrides
                // below.
                this.UploadAsync(fileToShare, this._libraryClient, uploadLocation);
            }
            catch (ServicesProviderException exception)
            {
                MessageBox.Show(
                    exception.Message, 
                    Resources.DestinationListTitle, 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        ///  Checks the target path for possible overwrite conditions.  For example, if the user has selected a file with the
        /// same name as another, this method pops up the overwrite confirmation dialog.
        /// </summary>
        /// <param name="fileToShare">Target file suitable for sharing to cloud destination.</param>
        /// <param name="uploadLocation">The location to upload the file to.</param>
        /// <returns>True if we can proceed with sharing, false if we cannot.</returns>
        /// <exception cref="System.ArgumentNullException">Throws exception if uploadLocation is null</exception>
        /// <exception cref="System.ArgumentNullException">Throws exception if fileToShare is null</exception>
        public bool CheckTargetPath(string fileToShare, IUploadLocation uploadLocation)
        {
            // Both arguments are checked before any dialog or service call.
            if (uploadLocation == null)
            {
                throw new ArgumentNullException("uploadLocation");
            }

            if (fileToShare == null)
            {
                throw new ArgumentNullException("fileToShare");
            }

            // target name is empty, not allowed, return false
            if (string.IsNullOrWhiteSpace(uploadLocation.TargetFileName))
            {
                return false;
            }

            // target name is not reasonable, return false
            if (FileNameChecker.IsFilenameIllegalDisplayErrorMessage(uploadLocation.TargetFileName))
            {
                return false;
            }

            // otherwise, check for existing files of the same name and confirm overwrite if so.
            var result = false;
            try
            {
                // May show an overwrite prompt and call the service; true means there is no clash
                // or the user agreed to overwrite.
                result = FileNameChecker.CheckForExistingFileAndConfirmOverwrite(
                    this._libraryClient, 
                    fileToShare, 
                    uploadLocation);
            }
            catch (ServicesProviderException exception)
            {
                MessageBox.Show(
                    exception.Message, 
                    Resources.DestinationListTitle, 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Error);
                // A service failure counts as "cannot proceed", after the message is shown.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Cancel the Share task.  This cancels any ongoing upload of the shared file.
        /// </summary>
        /// <returns>True if cancel succeeds, false if cancel fails.</returns>
        public bool CancelShare()
        {
            try
            {
                // The base class throws InvalidOperationException when no upload is running; that
                // case becomes false.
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
            // Throws if no upload went through the no-dialog ShareFileToLocation, because the
            // callback is only set there.
            this._shareProductCallback.OnShareStarted(targetFileName);
        }

        /// <summary>
        /// Invoked when an upload is canceled.  Notifies the user that the share has been canceled.
        /// </summary>
        /// <param name="targetFileName">file whose upload we are canceling. (from base)</param>
        protected override void OnUploadCanceled(string targetFileName)
        {
            this._shareProductCallback.OnShareCancel(targetFileName);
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
            this._shareProductCallback.OnShareProgressChanged(targetFileName, progressPercentage);
        }

        /// <summary>
        /// Invoked on completion of an upload.  Allows the client to reflect that the share has finished.
        /// </summary>
        /// <param name="targetFileName">Name of file to be uploaded.</param>
        /// <param name="shareUrl">URL to share (static URL for accessing the upload).</param>
        protected override void OnUploadCompleted(string targetFileName, string shareUrl)
        {
            // Unlike export, sharing passes the share URL on to the product.
            this._shareProductCallback.OnShareComplete(targetFileName, shareUrl);
        }
    }
}
