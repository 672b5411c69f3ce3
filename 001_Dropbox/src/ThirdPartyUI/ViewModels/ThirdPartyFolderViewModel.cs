using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ThirdPartyUI.ViewModels
{
    /// <summary>
    /// A node of the file dialog's tree; the tree binds IsSelected and IsExpanded, which raise
    /// FolderSelected and FolderExpanded.
    /// </summary>
    public class ThirdPartyFolderViewModel : INotifyPropertyChanged
    {
        public enum FileType
        {
            None,
            Folder
        }

        private bool _isSelected;
        private bool _isExpanded;

        public ThirdPartyFolderViewModel(string name, string id, FileType type)
        {
            Name = name;
            Id = id;
            Type = type;
            Items = new ObservableCollection<ThirdPartyFolderViewModel>();
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public FileType Type { get; set; }
        public ThirdPartyFolderViewModel Parent { get; set; }
        public string LastModifiedDate { get; set; }
        public bool IsLoadingPlaceholder { get; set; }
        public ObservableCollection<ThirdPartyFolderViewModel> Items { get; private set; }

        public event EventHandler FolderSelected;
        public event EventHandler FolderExpanded;
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
                if (value && FolderSelected != null)
                    FolderSelected(this, EventArgs.Empty);
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
                if (value && FolderExpanded != null)
                    FolderExpanded(this, EventArgs.Empty);
            }
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
