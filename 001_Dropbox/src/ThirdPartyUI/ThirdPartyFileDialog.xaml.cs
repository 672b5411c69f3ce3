using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ThirdPartyUI.Interfaces;
using ThirdPartyUI.ViewModels;

namespace ThirdPartyUI
{
    /// <summary>
    /// Picks a folder from the tree the import manager gives; the folders below load as the tree
    /// selects or expands them.
    /// </summary>
    public partial class ThirdPartyFileDialog : Window
    {
        public enum ThirdPartyApi
        {
            Dropbox
        }

        public enum DialogMode
        {
            FolderSelection,
            FolderOpen
        }

        public enum FileDialogResult
        {
            Ok,
            Cancel
        }

        public ThirdPartyFileDialog(IImportManager manager, string userEmail, string initialPath, ThirdPartyApi api)
        {
            InitializeComponent();
            Result = FileDialogResult.Cancel;
            SelectedItems = new List<ThirdPartyFolderViewModel>();
            UserEmail.Text = userEmail;
            FolderTree.ItemsSource = new[] { new ThirdPartyFolderViewModel(Dropbox.Properties.Resources.LoadingTempString, "", ThirdPartyFolderViewModel.FileType.None) { IsLoadingPlaceholder = true } };

            // The hierarchy is asked for once the window shows, so the placeholder is seen meanwhile.
            Loaded += (s, a) => Dispatcher.BeginInvoke(new Action(() =>
            {
                var roots = manager.GetFullDriveHierarchy();
                FolderTree.ItemsSource = roots;
                var selected = Flatten(roots).FirstOrDefault(f => !f.IsLoadingPlaceholder && f.Id == initialPath) ?? roots.FirstOrDefault();
                if (selected == null)
                    return;
                for (var parent = selected.Parent; parent != null; parent = parent.Parent)
                    parent.IsExpanded = true;
                selected.IsSelected = true;
            }), DispatcherPriority.Background);
        }

        public SelectionMode FileSelectionMode { get; set; }
        public DialogMode FileDialogMode { get; set; }
        public FileDialogResult Result { get; private set; }
        public List<ThirdPartyFolderViewModel> SelectedItems { get; private set; }

        private static IEnumerable<ThirdPartyFolderViewModel> Flatten(IEnumerable<ThirdPartyFolderViewModel> items)
        {
            return items.SelectMany(item => new[] { item }.Concat(Flatten(item.Items)));
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            var folder = FolderTree.SelectedItem as ThirdPartyFolderViewModel;
            if (folder == null || folder.IsLoadingPlaceholder)
                return;
            SelectedItems.Add(folder);
            Result = FileDialogResult.Ok;
            Close();
        }
    }
}
