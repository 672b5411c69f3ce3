/*
 * Backs the upload settings dialog. The constructor fills labels and flags from saved preferences,
 * then hands folder loading to AsyncHelper.Invoke. On a first run the loader creates a default
 * folder or falls back to root; otherwise it checks the saved path against Dropbox metadata. The
 * upload path and FolderName are shared state, set by that loader and by the folder picker, and
 * copied back into preferences only when OK runs. Until loading ends, FolderName holds a
 * placeholder and DoneLoadingFolders stays false.
 */
using System;
using System.Linq;
using System.Windows;
using DropNet;
using DropNet.Exceptions;
using DropNet.Helpers;
using DropNet.Models;
using ObsaDex.WPF;
using ThirdPartyUI;
using Dropbox.Properties;

namespace Dropbox
{
    public class DropboxUploadSettingsVm : UploadSettingsVm
    {
        private string _uploadFolderPath;
        private readonly DropNetClient _client;

        private RelayCommand _okCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _selectFolderCommand;

        public DropboxUploadSettingsVm(bool promptForFileName, DropNetClient client, string defaultName = "")
        {
            // These nine characters are exactly the ones Windows forbids in file names.
            InvalidCharacters = new[] { '\\', '/', ':', '?', '*', '<', '>', '"', '|' };

            var preferences = PreferencesManager.Preferences;

            _uploadFolderPath = preferences.UploadFolderPath;
            FileName = defaultName;
            FolderName = Resources.LoadingFoldersTempString;
            WindowTitle = promptForFileName ? Resources.UploadingWindowTitle : Resources.UploadSettingsOptionsFormTitle;
            ShowFileNamePrompt = promptForFileName;
            DoneLoadingFolders = false;
            PromptForSettings = preferences.PromptForSettings;
            OkButtonText = ShowFileNamePrompt ? Resources.ButtonTextUpload : Resources.ButtonTextOk;

            // Assigned before the loader is started below, because SelectDefaultFolder calls
            // GetMetaData on it.
            _client = client;

            if (preferences.FirstRun)
            {
                AsyncHelper.Invoke(HandleFirstRun);
            }
            else
            {
                AsyncHelper.Invoke(SelectDefaultFolder);
            }
        }

        private void HandleFirstRun()
        {
            // On success the path is read back from preferences rather than set here; on failure
            // the root folder "/" is used.
            if (DropboxFolderManager.Instance.CreateAndSelectObsaDexFolder())
            {
                FolderName = "ObsaDex";
                _uploadFolderPath = PreferencesManager.Preferences.UploadFolderPath;
            }
            else
            {
                FolderName = Resources.RootFolderName;
                _uploadFolderPath = "/";
            }

            // Clearing FirstRun and writing preferences sends later dialogs down the
            // SelectDefaultFolder path instead.
            var prefs = PreferencesManager.Preferences;
            prefs.FirstRun = false;
            prefs.PreviousUsers.Add(prefs.UserId);
            PreferencesManager.Write();

            DoneLoadingFolders = true;
        }

        private void SelectDefaultFolder()
        {
            try
            {
                MetaData fileInfo = null;

                var success = RequestManager.DoRequest(() =>
                {
                    fileInfo = _client.GetMetaData(_uploadFolderPath);
                });

                // If DoRequest reports failure the method returns at once: no error box, no reset
                // to root, and DoneLoadingFolders stays false.
                if (!success)
                {
                    return;
                }

                // Only an existing, undeleted folder is kept; a missing path, a file or a deleted
                // folder falls through to the error box and the root fallback.
                if (fileInfo != null && fileInfo.Is_Dir && !fileInfo.Is_Deleted)
                {
                    FolderName = fileInfo.Name == "" ? Resources.RootFolderName : fileInfo.Name;
                    DoneLoadingFolders = true;

                    return;
                }
            }
            catch (DropboxException)
            {
                //error loading folder, may not be on dropbox
            }

            // The message box is raised through the UI thread dispatcher, since this method is
            // started through AsyncHelper.
            CDropbox.UIThreadDispatcher.Invoke(new Action(() =>
            {
                ErrorMessageBox.ShowMessageBox(
                    Resources.ErrorFormTitleFolderNotFound,
                    Resources.ErrorFolderNotFoundHeader,
                    Resources.ErrorFolderNotFoundBody);
            }));

            _uploadFolderPath = "/";
            FolderName = Resources.RootFolderName;
            DoneLoadingFolders = true;
        }

        public override RelayCommand OkCommand
        {
            // Each command is built on first access and then cached; the command parameter is
            // ignored.
            get { return _okCommand ?? (_okCommand = new RelayCommand(unused => OnOkCommand())); }
        }

        public override RelayCommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(unused => OnCancelCommand())); }
        }

        public override RelayCommand SelectFolderCommand
        {
            get { return _selectFolderCommand ?? (_selectFolderCommand = new RelayCommand(unused => OnSelectFolderCommand())); }
        }

        /// <summary>
        /// Copies the dialog state into preferences and writes them before setting DialogResult,
        /// which closes a window opened with ShowDialog.
        /// </summary>
        private void OnOkCommand()
        {
            var prefs = PreferencesManager.Preferences;
            prefs.UploadFolderPath = _uploadFolderPath;
            prefs.UploadFolderName = FolderName;
            prefs.PromptForSettings = PromptForSettings;
            prefs.FileName = FileName;
            PreferencesManager.Write();
            ((Window)CDropbox.UploadSettingsWindow).DialogResult = true;
        }

        /// <summary>
        /// Closes without writing, so preferences keep their earlier values.
        /// </summary>
        private void OnCancelCommand()
        {
            ((Window)CDropbox.UploadSettingsWindow).Close();
        }

        private void OnSelectFolderCommand()
        {
            var win = new ThirdPartyFileDialog(DropboxFolderManager.Instance, PreferencesManager.Preferences.UserEmail, _uploadFolderPath, ThirdPartyFileDialog.ThirdPartyApi.Dropbox)
            {
                Owner = (Window)CDropbox.UploadSettingsWindow,
                FileSelectionMode = System.Windows.Controls.SelectionMode.Single,
                FileDialogMode = ThirdPartyFileDialog.DialogMode.FolderSelection
            };

            // Blocks until the picker closes; any result other than Ok leaves the folder
            // unchanged.
            win.ShowDialog();

            if (win.Result == ThirdPartyFileDialog.FileDialogResult.Ok)
            {
                // In single selection mode the first item is the chosen folder; its Id becomes the
                // upload path and its Name the label.
                var selectedFolder = win
                    .SelectedItems
                    .First();

                FolderName = selectedFolder.Name;
                _uploadFolderPath = selectedFolder.Id;
            }
        }
    }
}
