/*
 * Uploads the selected capture from the host application to Dropbox through its COM output
 * interfaces. InitializeComponent and SetComponentCategoryPreferences store the host object,
 * window, dispatcher and directories in static fields, so all instances share them. Output or menu
 * item 1 runs DoOutput. DoOutput gets a file, checks its size, the login, the upload settings and
 * the account quota, then hands the file to an Uploader until it reports Done. A temporary image
 * file is deleted on each early exit after it has been written.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CommonUtilAssembly;
using DropNet;
using DropNet.Models;
using SNAGITLib;
using ThirdPartyUI.ViewModels;
using ObsaDex.Forms;
using ObsaDex.WPF;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Dropbox
{
    /// <summary>
    /// ClassInterfaceType.None means COM callers reach this class only through the host interfaces
    /// it implements.
    /// </summary>
    [ComVisible(true)]
    [Guid("F7CA46A9-ACA5-45A6-967E-03FF5A282D01")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CDropbox : MarshalByRefObject, IComponentInitialize, IComponentTerminate, IOutput2, IOutput, IOutputMenu, IPackageOptionsUI, IComponentWantsCategoryPreferences
    {
        /// <summary>
        /// Root-level folder that DropboxFolderManager looks up, or creates, as the default upload
        /// target.
        /// </summary>
        public const string ObsaDexFolderName = "ObsaDex";
        private static ISnagIt _snagit;
        public static string PackageDirectory { get; private set; }
        /// <summary>
        /// Host top-level window, used as the owner of the account form and the login browser.
        /// </summary>
        public static Win32HWndWrapper SnagitWindow;
        public static System.Windows.Threading.Dispatcher UIThreadDispatcher;
        /// <summary>
        /// Uploader from the most recent DoOutput run; CancelOutput forwards to it.
        /// </summary>
        public static Uploader _uploader;

        #region ISnagItCOM Methods

        /// <summary>
        /// Must run before the other methods, because DoOutput and its helpers read _snagit. It
        /// also applies the UI culture that AsyncHelper captured.
        /// </summary>
        [ComVisible(true)]
        public void InitializeComponent(object obj, IComponent component, componentInitializeType type)
        {
            _snagit = obj as ISnagIt;
            SnagitWindow = new Win32HWndWrapper(new IntPtr(_snagit.TopLevelHWnd));
            UIThreadDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            AsyncHelper.SetThreadCultureInfo();
        }

        [ComVisible(true)]
        public void TerminateComponent(componentTerminateType termType)
        {
        }

        [ComVisible(true)]
        public string GetOutputMenuData()
        {
            // The ids 1, 2 and 3 are the strings that SelectOutputMenuItem switches on. Ids not
            // listed there do nothing.
            return @"<menu> <menuitem label=""" + Properties.Resources.UploadingWindowTitle + @""" id=""1"" /><menuseparator /> <menuitem label=""" + Properties.Resources.MenuItemAccount + @""" id=""2"" /> <menuitem label=""" + Properties.Resources.MenuItemOptions + @""" id=""3"" /></menu>";
        }

        [ComVisible(true)]
        public void SelectOutputMenuItem(string id)
        {
            switch (id)
            {
                case "1":
                    DoOutput();
                    break;
                case "2":
                    ShowAccountForm();
                    break;
                case "3":
                    ShowPackageOptionsUI();
                    break;
            }
        }

        [ComVisible(true)]
        public void ShowPackageOptionsUI()
        {
            DropNetClient client;
            // The options dialog opens only after a successful login, with no file-name prompt.
            if (AuthenticateIfNecessary(out client))
            {
                ShowUploadSettingsDialog(false, client, "");
            }
        }

        [ComVisible(true)]
        public void SetComponentCategoryPreferences(SnagItOutputPreferences prefs)
        {
            PackageDirectory = prefs.PackageDir;
            PreferencesManager.Directory = prefs.PreferencesDir;
        }

        [ComVisible(true)]
        public void Output()
        {
            DoOutput();
        }

        [ComVisible(true)]
        public void CancelOutput()
        {
            _uploader.CancelUpload();
        }

        [ComVisible(true)]
        public void ToasterClicked()
        {
            Uploader.ToasterClicked();
        }

        #endregion


        /// <summary>
        /// Runs synchronously on the calling thread. At the first failed check it returns early,
        /// usually after showing a warning.
        /// </summary>
        private static void DoOutput()
        {
            var isVideo = _snagit.SelectedDocument.DocumentType == snagDocumentType.sdtVideo;
            var isImage = _snagit.SelectedDocument.DocumentType == snagDocumentType.sdtImage;
            string filePath;
            // If the type is neither video nor image, or the matching export gives no path, the
            // warning below is shown. A failed video export also ends here, because isImage is
            // false for video.
            if (!isVideo || !GetVideoFilePath(out filePath))
            {
                if (!isImage || !GetImageFilePath(out filePath))
                {
                    MessageBox.Show(Properties.Resources.ErrorNoFilePath, Properties.Resources.UploadingWindowTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            var fileInfo = new FileInfo(filePath);
            // Rejects files longer than 10,737,418,240 bytes (10 × 1024³) before any network
            // request.
            if (fileInfo.Length > 10737418240)
            {
                // Only images are deleted, because GetImageFilePath wrote a new temporary copy for
                // this upload.
                DeleteConditionally(isImage, filePath);
                MessageBox.Show(Properties.Resources.ErrorFileTooLarge, Properties.Resources.UploadingWindowTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            DropNetClient client;
            if (!AuthenticateIfNecessary(out client))
            {
                DeleteConditionally(isImage, filePath);
                return;
            }

            //If we are editing a capture, get the original file name.
            var uploadFileName = GetUploadFileName(filePath);

            var prefs = PreferencesManager.Preferences;
            // After the user confirms the dialog, the name is taken from prefs.FileName. An empty
            // name becomes the localized default.
            if (prefs.PromptForSettings)
            {
                if (!ShowUploadSettingsDialog(true, client, uploadFileName))
                {
                    DeleteConditionally(isImage, filePath);
                    return;
                }
                uploadFileName = prefs.FileName == "" ? Properties.Resources.DefaultEmptyFileName : prefs.FileName;
            }

            // Hosts that do not implement ISnagIt2 count as not coming from the editor.
            var isFromEditor = _snagit is ISnagIt2 && ((ISnagIt2)_snagit).IsFromEditor;
            AccountInfo userInfo = null;
            if (!RequestManager.DoRequest(() =>
            {
                userInfo = client.AccountInfo();
            }))
            {
                DeleteConditionally(isImage, filePath);
                MessageBox.Show(Properties.Resources.ErrorDropboxCommunicatingBody, Properties.Resources.ErrorDropboxCommunicatingHeader, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Uses only current usage. For example, normal 6 plus shared 5 against a quota of 10
            // gives 11 > 10, so the upload is refused.
            if (userInfo.quota_info.normal + userInfo.quota_info.shared > userInfo.quota_info.quota)
            {
                DeleteConditionally(isImage, filePath);
                MessageBox.Show(Properties.Resources.ErrorDropboxNoSpace, Properties.Resources.ErrorFormTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A new Uploader is created for each run. It gets the host's async-output and status
            // interfaces, or null where the host lacks them.
            _uploader = new Uploader();
            _uploader.SetAsyncOutput(_snagit as ISnagItAsyncOutput);
            _uploader.SetStatusReporter(_snagit as ISnagitStatusReporterOutput, isFromEditor);

            Uploader.UploaderReturn result = Uploader.UploaderReturn.None;
            // Result is read right after BeginUpload returns. Any result other than Done starts
            // another attempt with the same file. RetryUploadSettings first reopens the dialog so
            // a new name can be chosen.
            while (result != Uploader.UploaderReturn.Done)
            {
                _uploader.BeginUpload(filePath, uploadFileName, client, isVideo);
                result = _uploader.Result;
                if (result == Uploader.UploaderReturn.RetryUploadSettings)
                {
                    if (!ShowUploadSettingsDialog(true, client, uploadFileName) == true)
                    {
                        DeleteConditionally(isImage, filePath);
                        return;
                    }
                    uploadFileName = prefs.FileName == "" ? Properties.Resources.DefaultEmptyFileName : prefs.FileName;
                }
            }
        }

        #region UIElements

        public static UploadSettingsDialog UploadSettingsWindow { get; private set; }

        /// <summary>
        /// Resets RequestManager, then shows the dialog modally. Returns true only if it closed
        /// with DialogResult true; null counts as false. The Closed handler clears
        /// UploadSettingsWindow, which HasOpenWindow and CloseAllWindows test, and sets result
        /// before ShowDialog returns.
        /// </summary>
        private static bool ShowUploadSettingsDialog(bool promptForFileName, DropNetClient client, string fileName = "")
        {
            var result = false;
            RequestManager.Reset();

            var settingsVm = new DropboxUploadSettingsVm(promptForFileName, client, fileName);
            UploadSettingsWindow = new UploadSettingsDialog(settingsVm);
            UploadSettingsWindow.Closed += (s, a) =>
            {
                result = UploadSettingsWindow.DialogResult == true;
                UploadSettingsWindow = null;
            };
            UploadSettingsWindow.ShowDialog();

            return result;
        }

        /// <summary>
        /// Reopens the same form after every result except Cancel.
        /// </summary>
        private static void ShowAccountForm()
        {
            var accountForm = new AccountForm();
            var result = System.Windows.Forms.DialogResult.Retry;
            while (result != System.Windows.Forms.DialogResult.Cancel)
            {
                result = accountForm.ShowDialog(SnagitWindow);
            }
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Reads preferences and builds an OAuthHelper from any stored token. The browser login
        /// runs only when no token and secret are present, and a successful login saves its tokens
        /// to the preferences. On login failure, client is null and false is returned. Otherwise
        /// the shared DropboxFolderManager is bound to this client.
        /// </summary>
        public static bool AuthenticateIfNecessary(out DropNetClient client)
        {
            PreferencesManager.Read();
            var prefs = PreferencesManager.Preferences;
            var authHelper = new OAuthHelper(prefs);
            if (!authHelper.IsAuthenticated)
            {
                if (!authHelper.Login())
                {
                    client = null;
                    return false;
                }
                authHelper.SaveLoginInfo();
                PreferencesManager.Write();
            }

            client = authHelper.Client;
            DropboxFolderManager.Instance.Initialize(client);

            return authHelper.IsAuthenticated;
        }

        public static void DeleteConditionally(bool condition, string filePath)
        {
            if (condition)
                File.Delete(filePath);
        }

        public static bool HasOpenWindow()
        {
            return (UploadSettingsWindow != null);
        }

        /// <summary>
        /// Closing goes through the window's own dispatcher, so this can be called from a thread
        /// that does not own the window.
        /// </summary>
        public static void CloseAllWindows()
        {
            if (UploadSettingsWindow != null)
            {
                UploadSettingsWindow.Dispatcher.Invoke(new Action(() => UploadSettingsWindow.Close()));
            }
        }

        /// <summary>
        /// Uses the document's own path when the host provides one, otherwise the exported file,
        /// and drops the extension. A GUID name, such as those made by GetImageFilePath, or a file
        /// directly in the temp folder is replaced by the file's creation time as
        /// year-month-day_hour-minute-second.
        /// </summary>
        private static string GetUploadFileName(string filePath)
        {
            //If we're editing a capture, we want to use the original document file name.
            var snagItDocument = _snagit.SelectedDocument as ISnagItDocument2;
            if (snagItDocument != null)
            {
                var documentPath = snagItDocument.DocumentPath;
                if (!string.IsNullOrEmpty(documentPath))
                    filePath = documentPath;
            }

            var uploadFileName = Path.GetFileNameWithoutExtension(filePath);
            // Path.GetTempPath ends with a backslash, so one is appended before comparing. Files
            // in subfolders of temp do not match.
            var isTempFile = Path.GetDirectoryName(filePath) + @"\" == Path.GetTempPath();
            Guid throwAway;
            if (Guid.TryParse(uploadFileName, out throwAway) || isTempFile)
            {
                //If the file name we are uploading is a GUID or a temp file, use a timestamp instead.
                var fileInfo = new FileInfo(filePath);
                uploadFileName = fileInfo.CreationTime.ToString("yyyy'-'MM'-'dd'_'HH'-'mm'-'ss");
            }
            return uploadFileName;
        }

        /// <summary>
        /// An empty path after the MP4 export, or a document that is not a video, means failure.
        /// </summary>
        private static bool GetVideoFilePath(out string filePath)
        {
            filePath = string.Empty;
            var videoDocument = _snagit.SelectedDocument as ISnagItVideoDocument;
            if (videoDocument != null)
            {
                videoDocument.GetFile(ref filePath, snagVideoFileType.svftMP4, null);
            }
            return !string.IsNullOrEmpty(filePath);
        }

        /// <summary>
        /// Saves the image under a new GUID name in the temp folder, using the host's current
        /// output type and options. An unmapped type returns false with a null path.
        /// </summary>
        private static bool GetImageFilePath(out string filePath)
        {
            var imageDocument = _snagit.SelectedDocument as ISnagItImageDocument;
            var imageDocumentSave = imageDocument as ISnagItImageDocumentSave;

            var options = _snagit.CurrentOutputOptions as ISnagItOutputImageOptions;
            var imageType = options.FileType;
            var fileTypeOptions = options.FileTypeOptions;

            var extension = GetExtensionForFileType(imageType);
            if (string.IsNullOrEmpty(extension))
            {
                filePath = null;
                return false;
            }

            filePath = Path.GetTempPath() + Guid.NewGuid() + extension;
            imageDocumentSave.SaveToFile(ref filePath, imageType, fileTypeOptions);
            return true;
        }

        /// <summary>
        /// Types not listed here return null, which GetImageFilePath treats as unsupported.
        /// </summary>
        private static string GetExtensionForFileType(snagImageFileType imageFileType)
        {
            switch (imageFileType)
            {
                case snagImageFileType.siftBMP:
                    return ".bmp";
                case snagImageFileType.siftGIF:
                    return ".gif";
                case snagImageFileType.siftJPEG:
                    return ".jpg";
                case snagImageFileType.siftPNG:
                    return ".png";
                case snagImageFileType.siftTIFF:
                    return ".tif";
                case snagImageFileType.siftEMF:
                    return ".emf";
                case snagImageFileType.siftEPS:
                    return ".eps";
                case snagImageFileType.siftWMF:
                    return ".wmf";
                case snagImageFileType.siftTGA:
                    return ".tga";
                case snagImageFileType.siftRAS:
                    return ".ras";
                case snagImageFileType.siftOS2:
                    return ".os2";
                case snagImageFileType.siftWFX:
                    return ".wfx";
                case snagImageFileType.siftPSD:
                    return ".psd";
                case snagImageFileType.siftICO:
                    return ".ico";
                case snagImageFileType.siftCUR:
                    return ".cur";
                case snagImageFileType.siftPDF:
                    return ".pdf";
                case snagImageFileType.siftSNAG:
                    return ".snag";
                case snagImageFileType.siftMHT:
                    return ".mht";
                case snagImageFileType.siftWPG:
                    return ".wpg";
            }
            return null;
        }
        #endregion

    }
}
