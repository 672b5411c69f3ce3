/*
 * Uploads a local file in two phases and reports start, progress, cancel and completion to a
 * subclass through abstract hooks. UploadAsync checks the inputs and pings the server, then under
 * a lock marks the instance as uploading, adjusts the target name and shows an optional progress
 * window. DoStorageUploadWork copies the file to temp and starts the storage upload task, with a
 * background worker waiting for it. On the UI dispatcher, StorageUploadWorkCompleted inspects the
 * task and, on success, moves to publishing and runs a second worker that creates a job, polls it
 * and fetches the share URL. Only the storage phase can be cancelled.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Implementation;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.ViewModels;
using SharedLibrary.Product.UI.Windows;
using ObsaDex.CloudServices.Api;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using ObsaDex.CloudServices.Api.Clients.Upload;

namespace SharedLibrary.Product.Services.Controllers
{
    public abstract class UploadController
    {
        private readonly IUiConfiguration _uiConfiguration;
        private readonly Dispatcher _uiDispatcher;
        private readonly object _lock = new object();

        /// <summary>
        /// Set per upload and read by the worker threads and completion handlers until the publish
        /// phase ends.
        /// </summary>
        private ILibraryClient _libraryClient;
        private IUploadLocation _uploadLocation;
        private ProgressWindowVm _progressWindowVm;
        /// <summary>
        /// Storage upload task; its result is the uploaded file handed to the publish worker.
        /// </summary>
        private Task<ObsaDexFile> _tscFileTask;
        /// <summary>
        /// Created anew for each upload; its token goes to the storage upload so the cancel button
        /// can stop it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// _isUploading covers the storage phase and _isPublishing the job phase. Both are switched
        /// together under the lock, so at most one is true at a time.
        /// </summary>
        private bool _isUploading;
        private bool _isPublishing;

        protected UploadController(IUiConfiguration uiConfiguration)
        {
            _uiConfiguration = uiConfiguration;
            // Dispatcher of the constructing thread; the storage completion is posted to it, and
            // the publish worker is started from it.
            _uiDispatcher = Dispatcher.CurrentDispatcher;
            _isUploading = false;
            _isPublishing = false;
        }

        protected bool IsUploading()
        {
            lock (_lock)
            {
                return _isUploading;
            }
        }

        /// <summary>
        /// While true, the upload can no longer be cancelled and no new upload can start.
        /// </summary>
        protected bool IsPublishing()
        {
            lock (_lock)
            {
                return _isPublishing;
            }
        }

        protected abstract void OnUploadStarted(string targetFileName);

        protected abstract void OnUploadCanceled(string targetFileName);

        protected abstract void OnUploadProgressChanged(string targetFileName, int progressPercentage);

        protected abstract void OnUploadCompleted(string targetFileName, string shareUrl);

        /// <summary>
        /// Every argument check and the server ping come before the lock. A failing check therefore
        /// throws without changing the instance's state or calling any hook.
        /// </summary>
        protected void UploadAsync(string fileToUpload,ILibraryClient libraryClient, IUploadLocation uploadLocation)
        {
            if (string.IsNullOrWhiteSpace(fileToUpload))
            {
                throw new ArgumentNullException("fileToUpload");
            }
            if (!File.Exists(fileToUpload))
            {
                throw new FileNotFoundException(UI.Resources.Resources.FileNotFoundErrorMessage);
            }

            if (uploadLocation == null)
            {
                throw new ArgumentNullException("uploadLocation");
            }

            if (String.IsNullOrWhiteSpace(uploadLocation.TargetFileName))
            {
                throw new UI.Exceptions.FileNameNullException("Target file name cannot be null.");
            }

            if (libraryClient == null)
            {
                throw new ArgumentNullException("libraryClient");
            }

            //Iliigal characters for a filename/extension where only shown in target name
            if (FileNameChecker.IsFilenameIllegal(uploadLocation.TargetFileName))
            {
                throw new UI.Exceptions.IllegalCharactersFoundException(
                    UI.Resources.Resources.IllegalCharactersFoundErrorMessage + Environment.NewLine + FileNameChecker.GetIllegalCharactersStringToDisplay());
            }
            // A false ping becomes a ServicesProviderException carrying the connection-failed
            // message.
            if (!libraryClient.PingServer())
            {
                throw new Services.Exceptions.ServicesProviderException(UI.Resources.Resources.ConnectionFailedErrorMessage);
            }

            lock (_lock)
            {
                if (_isUploading || _isPublishing)
                {
                    throw new InvalidOperationException("The upload instance cannot start a new upload with one already in progress.");
                }

                _isUploading = true;
                _libraryClient = libraryClient;
                _uploadLocation = uploadLocation;
                _cancellationTokenSource = new CancellationTokenSource();

                // The result of FileNameChecker is written back into the caller's uploadLocation,
                // so every later hook and the storage call see the adjusted TargetFileName.
                _uploadLocation.TargetFileName = FileNameChecker.EnsureDestinationFileExtensionMatchesSource(_uploadLocation.TargetFileName, fileToUpload);

                // The bar starts determinate at 0; it only turns indeterminate in the publish
                // phase or for an out-of-range job percentage.
                _progressWindowVm = new ProgressWindowVm(UI.Resources.Resources.ExportingProgressWindowTitle)
                {
                    Description = UI.Resources.Resources.StorageUploadDescription,
                    MinimumValue = 0,
                    MaximumValue = 100,
                    CurrentValue = 0,
                    CanCancel = true,
                    IsIndeterminate = false
                };

                if (_uiConfiguration.ShowProgressWindows)
                {
                    // Create the ProgressWindow here, which hooks up to the ViewModel
                    var progressWindow = new ProgressWindow(_progressWindowVm)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                    _progressWindowVm.OnCloseWindow += (s, e) =>
                    {
                        progressWindow.Close();
                    };

                    // A click when no upload can be cancelled makes CancelCurrentUpload throw
                    // InvalidOperationException; it is swallowed so the click does nothing.
                    _progressWindowVm.OnCancel += (s, e) =>
                    {
                            try
                            {
                                CancelCurrentUpload();
                            }
                            catch (InvalidOperationException)
                            {
                            }
                    };

                    progressWindow.Show();
                }
            }

            // Called outside the lock, so OnUploadStarted inside it runs without the lock held.
            DoStorageUploadWork(fileToUpload);
        }

        /// <summary>
        /// Allowed only in the storage phase: once publishing has begun, the job cannot be stopped
        /// here and InvalidOperationException is thrown. Repeated clicks after the first request do
        /// nothing.
        /// </summary>
        protected void CancelCurrentUpload()
        {
            lock (_lock)
            {
                if (!_isUploading)
                {
                    throw new InvalidOperationException("The upload instance is not currently uploading.");
                }

                if (_isPublishing)
                {
                    throw new InvalidOperationException("The upload cannot be cancel in its current state.");
                }

                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource.Cancel();
                }
            }
        }

        /// <summary>
        /// Order matters. The progress handler is attached before the task is created, so progress
        /// from the start reaches the window. The task must exist before the worker runs, because
        /// the worker waits on _tscFileTask.
        /// </summary>
        private void DoStorageUploadWork(string fileToUpload)
        {
            OnUploadStarted(_uploadLocation.TargetFileName);
            // The copy keeps the target's extension: a TargetFileName of "notes.docx" gives a
            // random temp name ending in ".docx".
            var postfix = Path.ChangeExtension(Path.GetRandomFileName(), Path.GetExtension(_uploadLocation.TargetFileName));
            var preparedFile = Path.Combine(Path.GetTempPath(), postfix);
            // A temp copy under the target's extension is uploaded, so the source can change while
            // the upload runs; the copy is deleted once the upload task has ended.
            File.Copy(fileToUpload, preparedFile, true);

            var storageUploadWork = new BackgroundWorker();
            // Runs on a pool thread: it waits for the storage task, ignoring any failure, and then
            // deletes the temp copy in every outcome.
            storageUploadWork.DoWork += (s, e) => { WaitOnFileTask(); File.Delete(preparedFile); };
            storageUploadWork.RunWorkerCompleted += (s, e) => _uiDispatcher.BeginInvoke(new Action(StorageUploadWorkCompleted));
            // The handler is added on each upload and removed when the storage upload completes.
            _libraryClient.OnStorageUploadProgressChanged += StorageUploadProgressChanged;
            _tscFileTask = _libraryClient.UploadFileToStorageAsync(preparedFile, _uploadLocation.TargetFileName, true, _cancellationTokenSource.Token);
            storageUploadWork.RunWorkerAsync();
        }

        private void WaitOnFileTask()
        {
            try
            {
                _tscFileTask.Wait();
            }
            catch (Exception)
            {
                // Some kind of error occurred uploading the file to Storage
                // These same errors occur during publish, and will be reported to the user there.
            }
        }

        /// <summary>
        /// The window shows the raw storage percentage, but the subclass gets half of it, since
        /// storage is the first half of the whole operation: 80 of 100 bytes shows 80 and reports
        /// 40.
        /// </summary>
        private void StorageUploadProgressChanged(object sender, UploadProgressEventArgs eventArgs)
        {
            var percent = (int)((double)eventArgs.BytesSent / eventArgs.TotalBytes * 100);
            _progressWindowVm.CurrentValue = percent;
            OnUploadProgressChanged(_uploadLocation.TargetFileName, percent / 2);
        }

        /// <summary>
        /// Runs on the UI dispatcher after the storage task has ended. The progress handler is
        /// detached first so it does not pile up across uploads. The task is then checked for
        /// cancelled, then faulted or empty; only a real result leads on to publishing.
        /// </summary>
        private void StorageUploadWorkCompleted()
        {
            _libraryClient.OnStorageUploadProgressChanged -= StorageUploadProgressChanged;
            lock (_lock)
            {
                // Cancelling is switched off before the task is inspected, as the storage phase is
                // over by this point.
                _progressWindowVm.CanCancel = false;
            }
            Thread.Sleep(500);
            if (_tscFileTask.IsCanceled)
            {
                // In case the user clicked cancel at exactly the last moment
                var targetFileName = _uploadLocation.TargetFileName;
                lock (_lock)
                {
                    _isUploading = false;
                    _progressWindowVm.CloseWindow();
                }
                OnUploadCanceled(targetFileName);
                return;
            }
            // Result is read only once IsFaulted is false, because reading Result of a faulted
            // task throws.
            if (_tscFileTask.IsFaulted || _tscFileTask.Result == null)
            {
                var targetFileName = _uploadLocation.TargetFileName;
                lock (_lock)
                {
                    _isUploading = false;
                    _progressWindowVm.CloseWindow();
                }
                // A task that ended without a file and without a fault is shown as a failed upload.
                HandleException((Exception)_tscFileTask.Exception ?? new UploadFailedException(UI.Resources.Resources.UploadFailedErrorMessage));
                OnUploadCanceled(targetFileName);
                return;
            }

            // Both flags change in one locked step, so the instance never looks idle between the
            // two phases.
            lock (_lock)
            {
                _isUploading = false;
                _isPublishing = true;
            }
            _progressWindowVm.Description = UI.Resources.Resources.DestinationPublishDescription;
            _progressWindowVm.CanCancel = false;
            _progressWindowVm.IsIndeterminate = true;

            // Started from the UI dispatcher, so ProgressChanged and RunWorkerCompleted are raised
            // back on that thread.
            var doTheWork = new BackgroundWorker() { WorkerReportsProgress = true };
            doTheWork.DoWork += DoPublishWork;
            doTheWork.ProgressChanged += PublishProgressChanged;
            doTheWork.RunWorkerCompleted += PublishWorkCompleted;
            doTheWork.RunWorkerAsync(_tscFileTask.Result);
        }

        /// <summary>
        /// Runs on a pool thread. It creates the destination job, passing the publish id when one
        /// is set, and polls every 250 ms until the job is Done, reporting PercentComplete each
        /// time. A Failed status throws UploadFailedException, which the worker passes to
        /// PublishWorkCompleted as its error.
        /// </summary>
        private void DoPublishWork(object sender, DoWorkEventArgs eventArgs)
        {
            var doTheWorker = sender as BackgroundWorker;
            if (doTheWorker == null)
            {
                throw new ArgumentNullException("sender");
            }

            var tscFile = (ObsaDexFile)eventArgs.Argument;
            if (tscFile == null)
            {
                throw new ArgumentException("Publish work argument is null.");
            }

            CreateJobResponse response;
            if (_uploadLocation.PublishId == null)
            {
                response = _libraryClient.PutFileInDestination(tscFile, _uploadLocation.DestinationId);
            }
            else
            {
                response = _libraryClient.PutFileInDestination(tscFile, _uploadLocation.DestinationId, _uploadLocation.PublishId);
            }

            var jobStatus = _libraryClient.GetJobUpdate(response);
            while (jobStatus.JobStatus != JobStatus.Done)
            {
                if (jobStatus.JobStatus == JobStatus.Failed)
                {
                    throw new UploadFailedException(UI.Resources.Resources.UploadFailedErrorMessage);
                }

                doTheWorker.ReportProgress(jobStatus.PercentComplete);
                Thread.Sleep(250);
                jobStatus = _libraryClient.GetJobUpdate(response);
            }

            var details = _libraryClient.GetPublishDetail(jobStatus.DestinationId, jobStatus.PublishId);
            // Written on the worker thread and read by PublishWorkCompleted once the worker has
            // ended.
            _uploadLocation.ShareUrl = details.ShareUrl.AbsoluteUri;
        }

        /// <summary>
        /// Values outside 0..100 turn the bar indeterminate. Valid values fill the window directly
        /// and map to the second half for the subclass: 60 gives 50 + 30 = 80.
        /// </summary>
        private void PublishProgressChanged(object sender, ProgressChangedEventArgs eventArgs)
        {
            if (eventArgs.ProgressPercentage < 0 || eventArgs.ProgressPercentage > 100)
            {
                _progressWindowVm.IsIndeterminate = true;
                return;
            }
            _progressWindowVm.IsIndeterminate = false;
            _progressWindowVm.CurrentValue = eventArgs.ProgressPercentage;
            OnUploadProgressChanged(_uploadLocation.TargetFileName, 50 + eventArgs.ProgressPercentage / 2);
        }

        /// <summary>
        /// The window closes on both outcomes. A publish error is shown through HandleException
        /// before OnUploadCanceled, which is not reached if HandleException rethrows.
        /// </summary>
        private void PublishWorkCompleted(object sender, RunWorkerCompletedEventArgs eventArgs)
        {
            var targetFileName = _uploadLocation.TargetFileName;
            var shareUrl = _uploadLocation.ShareUrl;
            lock (_lock)
            {
                _isPublishing = false;
                _progressWindowVm.CloseWindow();
            }
            if (eventArgs.Error != null)
            {
                HandleException(eventArgs.Error);
                OnUploadCanceled(targetFileName);
                return;
            }

            OnUploadCompleted(targetFileName, shareUrl);
        }

        /// <summary>
        /// Unwraps an AggregateException and stays silent for task cancellation. Shows the
        /// exception's own message for upload failures, remaining aggregates, service errors and
        /// missing files. Timeouts and web connect or name-resolution failures get the
        /// connect-failed text. Other web errors and every other type are rethrown.
        /// </summary>
        protected virtual void HandleException(Exception exception)
        {
            // First check and see if the exception is being thrown as a result of a user cancelling the task is cancelled
            Exception baseException = exception;
            if (exception is AggregateException)
            {
                var aggregateException = (AggregateException)exception;
                baseException = aggregateException.GetBaseException();
            }
            if (baseException is TaskCanceledException || baseException is AggregateException && baseException.InnerException is TaskCanceledException)
            {
                // Because this is a boring case I do not notify the user
                return;
            }

            if (baseException is UploadFailedException || baseException is AggregateException)
            {
                MessageBox.Show(baseException.Message, UI.Resources.Resources.ExportFileMessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (baseException is TimeoutException)
            {
                MessageBox.Show(UI.Resources.Resources.ConnectionFailedErrorMessage, UI.Resources.Resources.ExportFileMessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (baseException is Services.Exceptions.ServicesProviderException || baseException is FileNotFoundException)
            {
                MessageBox.Show(baseException.Message, UI.Resources.Resources.ExportFileMessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (baseException is System.Net.WebException)
            {
                var webException = (System.Net.WebException)baseException;
                if (webException.Status == System.Net.WebExceptionStatus.ConnectFailure || webException.Status == System.Net.WebExceptionStatus.NameResolutionFailure || webException.Status == System.Net.WebExceptionStatus.ProxyNameResolutionFailure)
                {
                    MessageBox.Show(UI.Resources.Resources.ConnectionFailedErrorMessage, UI.Resources.Resources.ExportFileMessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    throw baseException;
                }
            }
            else
            {
                throw baseException;
            }
        }
    }
}
