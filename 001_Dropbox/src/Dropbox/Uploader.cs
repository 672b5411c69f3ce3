/*
 * Uploads a capture file to a Dropbox folder in 1 MiB chunks, then puts the file's share link on
 * the clipboard and shows a toast. BeginUpload starts the progress display and checks the upload
 * folder and any name clash on the calling thread. It then hands the transfer to a
 * BackgroundWorker: _worker_DoWork sends the chunks and _worker_RunWorkerCompleted reports the
 * outcome. Progress goes to the host's status reporter when the output comes from the editor, and
 * to a separate ProgressBar window otherwise. Each exit path hands the local file to
 * CDropbox.DeleteConditionally, with a condition that is false for videos.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Resources;
using Dropbox.Properties;
using DropNet;
using DropNet.Exceptions;
using DropNet.Models;
using RestSharp;
using SNAGITLib;
using ThirdPartyUI;
using ThirdPartyUI.Interfaces;
using ThirdPartyUI.ViewModels;
using ObsaDex.WPF;
using CommonUtilAssembly;

using System.Windows.Controls;
using Clipboard = System.Windows.Forms.Clipboard;
using DataObject = System.Windows.Forms.DataObject;

namespace Dropbox
{
    public class Uploader
    {

        #region CallbackFunctions

        /// <summary>
        /// Empty callbacks satisfy the signature of DeleteAsync, so the outcome of the remote
        /// delete is ignored.
        /// </summary>
        static void MeasureCompleted(IRestResponse response) {}
        static void MeasureError(DropboxException exception) {}

        #endregion

        /// <summary>
        /// An optional host object; while it is null, StartAsync and FinishAsync do nothing.
        /// </summary>
        SNAGITLib.ISnagItAsyncOutput _asyncOutput;

        public void SetAsyncOutput(SNAGITLib.ISnagItAsyncOutput asyncOutput)
        {
            _asyncOutput = asyncOutput;
        }

        void StartAsync()
        {
            if (_asyncOutput != null)
            {
                _asyncOutput.StartAsyncOutput();
            }
        }

        void FinishAsync(bool success)
        {
            if (_asyncOutput != null)
            {
                _asyncOutput.FinishAsyncOutput(success);
            }
        }

        bool _isFromEditor;
        SNAGITLib.ISnagitStatusReporterOutput _statusReporter;

        /// <summary>
        /// Start and progress go to the reporter only when a reporter is set and bOutputFromEditor
        /// is true. FinishOutputProgress notifies the reporter whenever one is set.
        /// </summary>
        public void SetStatusReporter(SNAGITLib.ISnagitStatusReporterOutput statusReporter, bool bOutputFromEditor)
        {
            _statusReporter = statusReporter;
            _isFromEditor = bOutputFromEditor;
        }

        void StartOutputProgress()
        {
            if (_statusReporter != null && _isFromEditor)
            {
                _statusReporter.StartOutputProgress(true, true);
            }
            else
            {
                _progressBar = new ProgressBar();
                // Cancel here only raises the flag and hides the window. The worker sees the flag
                // before its next chunk, and the completion handler closes the window.
                _progressBar.Cancel.Click += (s, a) =>
                {
                    _uploadCanceled = true;
                    FinishAsync(true);
                    _progressBar.Hide();
                };
                _progressBar.Show();
            }
        }

        void ReportOutputProgress(int progress)
        {
            if (_statusReporter != null && _isFromEditor)
            {
                _statusReporter.ReportOutputProgress(progress);
            }
            else if (_progressBar != null)
            {
                _progressBar.ReportProgress(progress);
            }
        }

        /// <summary>
        /// Finishes whichever targets are present. _progressBar is cleared so a second call does
        /// not close it again.
        /// </summary>
        void FinishOutputProgress(bool success, string outputUrl = "")
        {
            if (_statusReporter != null)
            {
                string captureLink = outputUrl;
                _statusReporter.FinishOutputProgress(success, ref captureLink);
            }
            if (_progressBar != null)
            {
                _progressBar.Close();
                _progressBar = null;
            }
        }

        void ShowToaster()
        {
            var thumbnailPath = CDropbox.PackageDirectory;
            var fullThumbnailPath = Path.Combine(thumbnailPath, "Dropbox.ico");
            var readyToPaste = Resources.ToasterReadyToPaste;
            if (_statusReporter != null)
            {
                string title = Resources.ToasterUploadSuccess;
                string message = readyToPaste;
                string icon = fullThumbnailPath;
                string link = _captureLink;
                // The reporter takes ref strings, so local copies are passed. Without a reporter,
                // the toaster wrapper gets ToasterClicked as its click callback, which opens the
                // link.
                _statusReporter.ShowToaster(ref title, ref message, ref icon, true, ref link);
            }
            else
            {
                CommonUtilAssembly.ToasterWrapper.DisplayToaster(Resources.ToasterUploadSuccess, readyToPaste, fullThumbnailPath, ToasterClicked);
            }
        }

        string _filePath;
        /// <summary>
        /// Static, so the static ToasterClicked and clipboard helper can read the link of the most
        /// recent upload; it is shared by all Uploader instances.
        /// </summary>
        static string _captureLink;
        bool _isVideo;
        /// <summary>
        /// Set by the progress window's Cancel or by CancelUpload, and checked by the worker loop
        /// before each chunk; BeginUpload clears it.
        /// </summary>
        bool _uploadCanceled;
        bool _uploadCommitted;
        DropNetClient _client;
        string _fullPath;
        public UploaderReturn Result { get; private set; }

        /// <summary>
        /// RetryUploadSettings is set when the name-clash dialog returns Button2, and BeginUpload
        /// then keeps the local file. Done covers every other ending.
        /// </summary>
        public enum UploaderReturn
        {
            None,
            RetryUploadSettings,
            Done,
        }

        public void CancelUpload()
        {
            // Stops the worker loop at its next check and ends the host progress as failed, while
            // FinishAsync is reported as successful.
            this._uploadCanceled = true;
            FinishOutputProgress(false, "");
            FinishAsync(true);
        }

        public void BeginUpload(string filePath, string fileName, DropNetClient client, bool isVideo)
        {
            this._filePath = filePath;
            this._isVideo = isVideo;
            this._uploadCanceled = false;
            _client = client;

            StartAsync();
            // Progress starts before the folder check so that the early returns below can close it
            // with FinishOutputProgress.
            StartOutputProgress();
            bool ok = EnsureUploadFolderExists(); // returns false on error or if user defers prompting
            if (!ok)
            {
                CDropbox.DeleteConditionally(!_isVideo, _filePath);
                FinishAsync(true);
                FinishOutputProgress(false);
                Result = UploaderReturn.Done;
                return;
            }

            var prefs = PreferencesManager.Preferences;
            // The local file's extension is appended. For example, "capture" with "C:\tmp\a.png"
            // becomes "capture.png", and with the folder "/Shots" _fullPath becomes
            // "/Shots/capture.png".
            fileName = fileName + Path.GetExtension(filePath);
            _fullPath = prefs.UploadFolderPath + "/" + fileName;

            // Set to Done before the name check, which may change it to RetryUploadSettings. That
            // value decides below whether the local file is kept.
            Result = UploaderReturn.Done;
            ok = HandleFileNameExists(fileName, client);
            if (!ok)
            {
                CDropbox.DeleteConditionally(Result == UploaderReturn.Done && !_isVideo, _filePath);
                FinishAsync(true);
                FinishOutputProgress(false);
                return;
            }

            // A new worker is made for each upload. ProgressChanged and RunWorkerCompleted are
            // raised through the synchronization context of the thread that called RunWorkerAsync,
            // such as the UI thread.
            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.ProgressChanged += (sender, args) => ReportOutputProgress(args.ProgressPercentage);
            _worker.DoWork += _worker_DoWork;
            _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Returns true to go ahead. It lists the folder and looks for a live file with the same
        /// name, skipping folders and deleted entries. If the listing fails, folderData stays null
        /// and the upload proceeds.
        /// </summary>
        bool HandleFileNameExists(string fileName, DropNetClient client)
        {
            var prefs = PreferencesManager.Preferences;
            MetaData folderData = null;
            try
            {
                RequestManager.DoRequest(() => folderData = client.GetMetaData(prefs.UploadFolderPath, null, false, false));
            }
            catch (DropboxException)
            {
                return true; // give up
            }
            if (folderData != null && folderData.Contents != null && folderData.Contents.Any(file => file.Name == fileName && !file.Is_Dir && !file.Is_Deleted))
            {
                var result = ErrorMessageBox.ShowMessageBox(Resources.ErrorFileExistsFormTitle, Resources.ErrorFileExistsHeader, string.Format(Resources.ErrorFileExistsBody, fileName), Resources.ButtonTextRename, Resources.ButtonTextOverwrite);
                // Gear or a programmatic close abandons the upload, and Button2 asks for new
                // settings. Any other answer falls through, and the upload proceeds to the same
                // path.
                if (result == ReturnType.Gear || result == ReturnType.ProgrammaticClose)
                {
                    Result = UploaderReturn.Done;
                    return false;
                }
                else if (result == ReturnType.Button2)
                {
                    Result = UploaderReturn.RetryUploadSettings;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when the configured folder exists, or when the user picks a new one, which
        /// is saved to preferences at once. Returns false if the request still fails after its
        /// retries, the user declines, or the picker is canceled. A DropboxException counts as
        /// success, so the upload still tries the stored path.
        /// </summary>
        bool EnsureUploadFolderExists()
        {
            var prefs = PreferencesManager.Preferences;

            try
            {
                MetaData data = null;
                bool ok = RequestManager.DoRequest(() => data = _client.GetMetaData(prefs.UploadFolderPath, null, false, false));
                if (!ok)
                    return false;
                if (data == null || !data.Is_Dir || data.Is_Deleted)
                {
                    var dialogResult = ErrorMessageBox.ShowMessageBox(Resources.ErrorFormTitle, Resources.ErrorFolderNotFoundHeader, Resources.ErrorFolderNotFoundBody, Resources.ButtonTextSelectFolder);
                    if (dialogResult != ReturnType.Button2)
                    {
                        return false;
                    }
                    var folderDialog = new ThirdPartyFileDialog(DropboxFolderManager.Instance, prefs.UserEmail, "", ThirdPartyFileDialog.ThirdPartyApi.Dropbox)
                    {
                        FileSelectionMode = System.Windows.Controls.SelectionMode.Single, FileDialogMode = ThirdPartyFileDialog.DialogMode.FolderOpen
                    };
                    folderDialog.ShowDialog();

                    if (folderDialog.Result == ThirdPartyFileDialog.FileDialogResult.Ok)
                    {
                        // Single selection mode makes the first item the only one. Its Id becomes
                        // the folder path used for _fullPath.
                        var folderModel = folderDialog.SelectedItems.First();
                        prefs.UploadFolderPath = folderModel.Id;
                        prefs.UploadFolderName = folderModel.Name;
					    PreferencesManager.Write();
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (DropboxException)
            {
                // give up
            }
            return true;
        }

        /// <summary>
        /// ExternalException is raised when the clipboard cannot be opened, commonly because
        /// another process holds it. With retries = 2 from PutOnClipboard, this gives three
        /// attempts before the message box. Passing true to SetDataObject keeps the text after the
        /// application exits.
        /// </summary>
        static void PutOnClipboardHelper(int retries)
        {
            try
            {
                var data = new DataObject();
                data.SetText(_captureLink);
                Clipboard.SetDataObject(data, true);
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                if (retries > 0) PutOnClipboardHelper(retries - 1);
                else MessageBox.Show(Resources.ErrorUploadSuccessClipboardFail);
            }
        }

        public static void ToasterClicked()
        {
            if (!string.IsNullOrEmpty(_captureLink))
            {
                Process.Start(_captureLink);
            }
        }

        BackgroundWorker _worker;
        private ProgressBar _progressBar;

        void PutOnClipboard()
        {
            PutOnClipboardHelper(2);
        }

        void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The size is read before the file is opened, so a failure here leaves no stream open.
            // An empty file skips the loop, so nothing is started or committed, and is reported as
            // an error.
            int fileSize = File.ReadAllBytes(_filePath).Length;
            if (fileSize == 0)
                e.Result = Resources.ErrorGeneral;
            var inf = new System.IO.FileStream(_filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            var reader = new System.IO.BinaryReader(inf);
            var isFirstIteration = true;
            var uploadProgress = 0;
            // One MiB per chunk.
            var chunkSize = 1048576;
            ChunkedUpload upload = null;

            try
            {
                while (uploadProgress < fileSize && !_uploadCanceled)
                {
                    // For a 2,621,440-byte file, the passes reach 1,048,576 and 2,097,152 bytes.
                    // The third pass overshoots and is clamped to 2,621,440, with a last chunk of
                    // 2,621,440 % 1,048,576 = 524,288 bytes. A file that is an exact multiple of
                    // the chunk size never overshoots.
                    uploadProgress += chunkSize;
                    if (uploadProgress > fileSize)
                    {
                        uploadProgress = fileSize;
                        chunkSize = fileSize % chunkSize;
                    }
                    var data = reader.ReadBytes(chunkSize);
                    // On the first pass we start the chunk session
                    // on responses after the first, we continue it.
                    if (isFirstIteration)
                    {
                        upload = _client.StartChunkedUpload(data);
                        isFirstIteration = false;
                    }
                    else
                    {
                        upload = _client.AppendChunkedUpload(upload, data);
                    }

                    if (uploadProgress == fileSize)
                    {
                        // The commit and the request for a shortened share link happen only after
                        // the last chunk has been sent.
                        _client.CommitChunkedUpload(upload, _fullPath, true);
                        _uploadCommitted = true;
                        ShareResponse response = _client.GetShare(_fullPath, shortUrl: true);
                        _captureLink = response.Url;
                    }
                    // Progress is the share of bytes read so far: 40, 80, then 100 for the example
                    // above.
                    _worker.ReportProgress((int)((uploadProgress * 1.0 / fileSize) * 100));
                }
            }
            catch
            {
                // reported as an error when the worker completes
                e.Result = Resources.ErrorGeneral;
            }
            // Closing here releases the local file before the completion handler may delete it.
            inf.Close();
        }

        void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string errorMessage = null;
            // e.Error holds an exception that escaped DoWork, such as failing to open the file.
            // e.Result holds the message that DoWork set itself. Either one shows the error and
            // ends progress as failed.
            if (e.Error != null)
            {
                errorMessage = Resources.ErrorGeneral;
            }
            else if(e.Result != null)
            {
                errorMessage = e.Result.ToString();
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBox.Show(errorMessage, Resources.ErrorFormTitle);
                FinishOutputProgress(false);
                FinishAsync(false);
            }
            else if (!_uploadCanceled)
            {
                // The link reaches the clipboard before the toast appears and before the reporter
                // receives it as the capture link.
                PutOnClipboard();
                ShowToaster();
                FinishOutputProgress(true, _captureLink);
                FinishAsync(true);
            }
            else
            {
                // A canceled upload closes the hidden progress window. Only a committed upload asks
                // the service to delete the remote path; before the commit, an existing file there
                // is still the user's.
                if (_progressBar != null)
                    _progressBar.Close();
                if (_uploadCommitted)
                    _client.DeleteAsync(_fullPath, MeasureCompleted, MeasureError);
            }

            // Runs on every outcome, including errors and cancel.
            CDropbox.DeleteConditionally(!_isVideo, _filePath);

            _worker = null;
        }
    }
}
