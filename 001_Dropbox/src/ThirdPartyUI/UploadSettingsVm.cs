using System.ComponentModel;
using System.Linq;
using ObsaDex.WPF;

namespace ThirdPartyUI
{
    /// <summary>
    /// View model of UploadSettingsDialog. The setters may run on worker threads; the dialog's
    /// bindings take the change notices from there.
    /// </summary>
    public abstract class UploadSettingsVm : INotifyPropertyChanged
    {
        private string _fileName;
        private string _folderName;
        private string _windowTitle;
        private bool _showFileNamePrompt;
        private bool _doneLoadingFolders;
        private bool _promptForSettings;
        private string _okButtonText;

        /// <summary>
        /// Characters that a file name may not hold; FileName drops them.
        /// </summary>
        public char[] InvalidCharacters { get; set; }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = InvalidCharacters == null ? value : new string(value.Where(c => !InvalidCharacters.Contains(c)).ToArray()); OnPropertyChanged("FileName"); }
        }

        public string FolderName
        {
            get { return _folderName; }
            set { _folderName = value; OnPropertyChanged("FolderName"); }
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
            set { _windowTitle = value; OnPropertyChanged("WindowTitle"); }
        }

        public bool ShowFileNamePrompt
        {
            get { return _showFileNamePrompt; }
            set { _showFileNamePrompt = value; OnPropertyChanged("ShowFileNamePrompt"); }
        }

        public bool DoneLoadingFolders
        {
            get { return _doneLoadingFolders; }
            set { _doneLoadingFolders = value; OnPropertyChanged("DoneLoadingFolders"); }
        }

        public bool PromptForSettings
        {
            get { return _promptForSettings; }
            set { _promptForSettings = value; OnPropertyChanged("PromptForSettings"); }
        }

        public string OkButtonText
        {
            get { return _okButtonText; }
            set { _okButtonText = value; OnPropertyChanged("OkButtonText"); }
        }

        public abstract RelayCommand OkCommand { get; }
        public abstract RelayCommand CancelCommand { get; }
        public abstract RelayCommand SelectFolderCommand { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
