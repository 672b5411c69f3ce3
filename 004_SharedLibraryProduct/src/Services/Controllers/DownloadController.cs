/*
 * Downloads one published file at a time from its URL into the temp folder and reports start,
 * progress, cancel and completion to a subclass through four abstract hooks. DownloadAsync checks
 * the input and marks the instance busy under a lock. It then builds the progress view model and
 * an optional window, and StartDownload launches an asynchronous WebClient transfer. Progress
 * events update the window and the subclass. The completion event is posted to the dispatcher
 * captured at construction, where DownloadWorkCompleted clears the busy flag, closes the window,
 * disposes the client and takes the cancel, error or success path.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using SharedLibrary.Product.UI.Exceptions;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.ViewModels;
using SharedLibrary.Product.UI.Windows;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.Services.Controllers
{
    public abstract class DownloadController
    {
        private readonly IUiConfiguration _uiConfiguration;
        /// <summary>
        /// Dispatcher of the thread that ran the constructor; the completion callback is posted
        /// here, so closing the window, message boxes and the hooks on that path run on that
        /// thread.
        /// </summary>
        private readonly Dispatcher _uiDispatcher;
        /// <summary>
        /// Guards _isDownloading and _webClient, which the caller, the window's cancel button and
        /// the completion callback all touch.
        /// </summary>
        private readonly object _lock = new object();

        private ProgressWindowVm _progressWindowVm;
        private PublishDetail _publishDetail;
        private WebClient _webClient;
        private bool _isDownloading;

        protected DownloadController(IUiConfiguration uiConfiguration)
        {
            _uiConfiguration = uiConfiguration;
            _uiDispatcher = Dispatcher.CurrentDispatcher;
            _isDownloading = false;
        }

        /// <summary>
        /// True from the moment DownloadAsync takes the instance until DownloadWorkCompleted runs,
        /// or until a failed start resets it.
        /// </summary>
        protected bool IsDownloading()
        {
            lock (_lock)
            {
                return _isDownloading;
            }
        }

        protected abstract void OnDownloadStarted(string originalFileName);

        protected abstract void OnDownloadCanceled(string originalFileName);

        protected abstract void OnDownloadProgressChanged(string originalFileName, int progressPercentage);

        protected abstract void OnDownloadCompleted(string originalFileName, string downloadedFilePath);

        /// <summary>
        /// Returns without waiting; results arrive only through the abstract hooks. A call while a
        /// download runs throws InvalidOperationException. If starting fails, the exception from
        /// StartDownload is rethrown and no hook is called.
        /// </summary>
        protected void DownloadAsync(PublishDetail publishDetail)
        {
            if (publishDetail == null)
            {
                throw new ArgumentNullException("publishDetail");
            }

            lock (_lock)
            {
                if (_isDownloading)
                {
                    throw new InvalidOperationException("The download instance cannot start a new download with one already in progress.");
                }

                _isDownloading = true;
                _publishDetail = publishDetail;

                // The bar starts indeterminate and only becomes determinate once a progress event
                // yields a percentage between 1 and 100.
                _progressWindowVm = new ProgressWindowVm(UI.Resources.Resources.ImportingProgressWindowTitle)
                {
                    Description = UI.Resources.Resources.DownloadFileDescription,
                    MinimumValue = 0,
                    MaximumValue = 100,
                    CurrentValue = 0,
                    CanCancel = true,
                    IsIndeterminate = true
                };

                // Create the ProgressWindow here
                if (_uiConfiguration.ShowProgressWindows)
                {
                    var progressWindow = new ProgressWindow(_progressWindowVm)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                    _progressWindowVm.OnCloseWindow += (s, e) =>
                    {
                        progressWindow.Close();
                    };

                    // A click when nothing is downloading makes CancelCurrentDownload throw
                    // InvalidOperationException; it is swallowed so such a click does nothing.
                    _progressWindowVm.OnCancel += (s, e) =>
                    {
                            try
                            {
                                CancelCurrentDownload();
                            }
                            catch (InvalidOperationException)
                            {
                            }
                    };

                    progressWindow.Show();
                }

                // If StartDownload throws, the instance is made free again, the window closed and
                // the client released before the failure is passed on.
                try
                {
                    StartDownload();
                }
                catch (Exception)
                {
                    _isDownloading = false;
                    _progressWindowVm.CloseWindow();
                    _webClient.Dispose();
                    throw;
                }
            }

            // Called after the lock is released, so subclass code in this hook runs without
            // holding it.
            OnDownloadStarted(_publishDetail.FileName);
        }

        /// <summary>
        /// Only asks the client to stop; the client then completes with Cancelled set, and all
        /// cleanup happens in DownloadWorkCompleted.
        /// </summary>
        protected void CancelCurrentDownload()
        {
            lock (_lock)
            {
                if (!_isDownloading)
                {
                    throw new InvalidOperationException("The download instance is not currently uploading.");
                }

                _webClient.CancelAsync();
            }
        }

        /// <summary>
        /// Saves to a random file name in the temp folder that keeps the published file's
        /// extension, so FileName "plan.pdf" gives a random name ending in ".pdf". Setup failures
        /// become DownloadFailedException: timeouts get the connection message, everything else the
        /// generic one.
        /// </summary>
        private void StartDownload()
        {
            var postfix = Path.ChangeExtension(Path.GetRandomFileName(), Path.GetExtension(_publishDetail.FileName));
            var importedFilePath = Path.Combine(Path.GetTempPath(), postfix);

            try
            {
                _webClient = new WebClient();
                _webClient.DownloadProgressChanged += DownloadProgressChanged;
                // The temp path is captured here so the completion handler knows which file to
                // hand over or delete.
                _webClient.DownloadFileCompleted += (s, e) => _uiDispatcher.BeginInvoke(new Action(() => DownloadWorkCompleted(s, e, importedFilePath)));
                _webClient.Headers[HttpRequestHeader.Authorization] = _publishDetail.Credentials;
                _webClient.DownloadFileAsync(_publishDetail.Url, importedFilePath);
            }
            catch (TimeoutException)
            {
                throw new DownloadFailedException(UI.Resources.Resources.ConnectionToDestinationFailedErrorMessage);
            }
            catch (Exception)
            {
                // WebClient doesn't give us enough information to really tell what's going on.
                throw new DownloadFailedException(UI.Resources.Resources.DownloadFailedErrorMessage);
            }
        }

        /// <summary>
        /// Turns bytes into a whole percentage: 512 of 2048 bytes gives 25. When no length is
        /// known, TotalBytesToReceive is -1 and the result is negative. That result, or 0, falls
        /// outside 1..100, so the bar goes indeterminate and the subclass is not told.
        /// </summary>
        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs eventArgs)
        {
            var percent = (int)((double)eventArgs.BytesReceived / eventArgs.TotalBytesToReceive * 100);
            if (percent > 0 && percent <= 100)
            {
                _progressWindowVm.IsIndeterminate = false;
                _progressWindowVm.CurrentValue = percent;
                OnDownloadProgressChanged(_publishDetail.FileName, percent);
            }
            else
            {
                _progressWindowVm.IsIndeterminate = true;
            }
        }

        /// <summary>
        /// Runs on the UI dispatcher. State is reset before the outcome is checked, so the hooks
        /// below see the instance as free. A cancelled or failed transfer deletes the partial temp
        /// file. On success the file stays in temp and its path passes to the subclass.
        /// </summary>
        private void DownloadWorkCompleted(object sender, AsyncCompletedEventArgs eventArgs, string importedFilePath)
        {
            var originalFileName = _publishDetail.FileName;
            lock (_lock)
            {
                _isDownloading = false;
                _progressWindowVm.CloseWindow();
                _webClient.Dispose();
            }

            if (eventArgs.Cancelled)
            {
                File.Delete(importedFilePath);
                OnDownloadCanceled(originalFileName);
                return;
            }

            if (eventArgs.Error != null)
            {
                File.Delete(importedFilePath);
                // If HandleException rethrows an unrecognised exception, OnDownloadCanceled below
                // is not reached.
                HandleException(eventArgs.Error);
                OnDownloadCanceled(originalFileName);
                return;
            }

            OnDownloadCompleted(originalFileName, importedFilePath);
        }

        /// <summary>
        /// Unwraps an AggregateException to its base exception. Shows a message box for download,
        /// missing-file and service errors with their own text, and for timeouts with the
        /// connection text. Web failures get the connect-failed text for connect and
        /// name-resolution errors and the connection text otherwise. Any other type is rethrown.
        /// </summary>
        protected virtual void HandleException(Exception exception)
        {
            Exception baseException = exception;
            if (exception is AggregateException)
            {
                var aggregateException = (AggregateException)exception;
                baseException = aggregateException.GetBaseException();
            }

            if (baseException is DownloadFailedException || baseException is FileNotFoundException || baseException is Services.Exceptions.ServicesProviderException)
            {
                MessageBox.Show(baseException.Message, UI.Resources.Resources.ImportFileMessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (baseException is TimeoutException)
            {
                MessageBox.Show(UI.Resources.Resources.ConnectionToDestinationFailedErrorMessage, UI.Resources.Resources.ImportFileMessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (baseException is WebException)
            {
                var webException = (WebException)baseException;
                if (webException.Status == WebExceptionStatus.ConnectFailure || webException.Status == WebExceptionStatus.NameResolutionFailure || webException.Status == WebExceptionStatus.ProxyNameResolutionFailure)
                {
                    MessageBox.Show(UI.Resources.Resources.ConnectionFailedErrorMessage, UI.Resources.Resources.ImportFileMessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show(UI.Resources.Resources.ConnectionToDestinationFailedErrorMessage, UI.Resources.Resources.ImportFileMessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                throw baseException;
            }
        }
    }
}
