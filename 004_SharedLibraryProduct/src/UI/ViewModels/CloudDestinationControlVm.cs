/*
 * Tracks a drill-down browse of a cloud library as a stack of open tree levels, with the root at
 * index 0 and each expanded folder after it. Selecting a folder through its command trims every
 * open level at or beyond that folder's Depth and then pushes it. Selecting a file trims the same
 * way and records the file, its name and its parent folder. LoadRootPublishSummaries must run
 * before any selection, because the collapse logic indexes the stack by depth and throws when that
 * level is not open.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.Services.Exceptions;
using SharedLibrary.Product.UI.Interfaces;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using SharedLibrary.Product.UI.Resources;

namespace SharedLibrary.Product.UI.ViewModels
{
	public class CloudDestinationControlVm : DestinationControlVm
	{
		private readonly bool _isImporting;
        private readonly IUiConfiguration _uiConfiguration;
        /// <summary>
        /// Optional handler for auth failures raised while opening a folder; when it is null, those
        /// exceptions propagate to the caller.
        /// </summary>
        private readonly IAuthCredentialExceptionHandler _iExceptionHandler;
		private string _fileNameControlText;
		private ICommand _filePublishTreeItemSelectedCommand;
		private ICommand _folderPublishTreeItemSelectedCommand;

        public CloudDestinationControlVm(bool isImporting, IUiConfiguration uiConfiguration, IAuthCredentialExceptionHandler exHandler)
		{
			_isImporting = isImporting;
            _uiConfiguration = uiConfiguration;
            _iExceptionHandler = exHandler;

            // Starts as empty text rather than null, so the bound file name box shows nothing.
            FileNameControlText = "";
            CurrentFileSelection = null;
            CurrentFolderSelection = null;

            OpenPublishTreeItems = new ObservableCollection<PublishTreeItemVm>();
		}

        /// <summary>
        /// Ensures the Publish Tree has two full rows worth of space when Importing files
        /// </summary>
        public int PublishTreeRowSpan
        {
            get { return _isImporting ? 2 : 1; }
        }

		/// <summary>
		/// Note: Setter is used by View to update VM
		/// </summary>
		public string FileNameControlText
		{
			get
			{
				return _fileNameControlText;
			}
			set
			{
				if (_fileNameControlText == value)
					return;

				_fileNameControlText = value;
				OnPropertyChanged("FileNameControlText");
			}
		}

		public FilePublishVm CurrentFileSelection { get; private set; }
		public FolderPublishVm CurrentFolderSelection { get; private set; }
		public ObservableCollection<PublishTreeItemVm> OpenPublishTreeItems { get; private set; }

		private void FolderPublishTreeItemSelected(FolderPublishVm selection)
		{
			// Trimming before the push keeps the stack a single path from the root, with no
			// sibling branches left open.
			CollapsePublishTreeItems(selection.Depth);

            try
            {
                // A service error here undoes the partial open: the folder's children are reset,
                // and the stack is trimmed to its depth again, which also drops the folder if it
                // was already added.
                selection.IsExpanded = true;
            OpenPublishTreeItems.Add(selection);

                CurrentFileSelection = null;
                CurrentFolderSelection = selection;

            }
            catch (ServicesProviderException e)
            {
                MessageBox.Show(e.Message, Resources.Resources.DestinationListTitle,
                                                             MessageBoxButton.OK, MessageBoxImage.Error);

                selection.ClearChildrenAndReset();
                CollapsePublishTreeItems(selection.Depth);
            }
			catch(UpdateAuthCredentialsException ex)
			{
				if (_iExceptionHandler == null || !_iExceptionHandler.HandleAuthCredentialException(ex)) 
					throw;
			}

		}

		private void FilePublishTreeItemSelected(FilePublishVm selection)
		{
			// The parent becomes the current folder, so the overwrite check in FileNameChecker
			// compares the file name against that folder's children.
			CollapsePublishTreeItems(selection.Depth);
			CurrentFileSelection = selection;
			FileNameControlText = selection.FileName;
			CurrentFolderSelection = selection.Parent as FolderPublishVm;
		}

		public ICommand FilePublishTreeItemSelectedCommand
		{
			// Created once on first access and cached, so every binding gets the same command
			// instance.
			get { return _filePublishTreeItemSelectedCommand ?? (_filePublishTreeItemSelectedCommand = new RelayCommand<FilePublishVm>(FilePublishTreeItemSelected)); }
		}

		public ICommand FolderPublishTreeItemSelectedCommand
		{
			get { return _folderPublishTreeItemSelectedCommand ?? (_folderPublishTreeItemSelectedCommand = new RelayCommand<FolderPublishVm>(FolderPublishTreeItemSelected)); }
		}

		public void LoadRootPublishSummaries(ILibraryClient servicesProvider, Destination destination)
		{
			// The root is built only once; after OpenPublishTreeItems is cleared, the next call
			// builds a fresh root.
			if (OpenPublishTreeItems.Count > 0)
				return;

            var rootVm = new PublishTreeRootVm(servicesProvider, destination, _uiConfiguration);
		    OpenPublishTreeItems.Add(rootVm);
			rootVm.IsExpanded = true;
		}

		private void CollapsePublishTreeItems(int depth)
		{
			// depth must name an open level, because index depth - 1 is treated as the parent
			// level. For example, depth 2 with three open levels collapses the children at index 1
			// and removes every item whose Depth is 2 or more.
			if (depth < 1 || depth > OpenPublishTreeItems.Count)
				throw new ArgumentOutOfRangeException("depth");

			foreach (var child in OpenPublishTreeItems[depth - 1].Children)
			{
				child.IsExpanded = false;
			}

			var itemsToCollapse = OpenPublishTreeItems.Where(x => x.Depth >= depth).ToList();

			foreach (var itemToCollapse in itemsToCollapse)
			{
				foreach (var child in itemToCollapse.Children)
				{
					child.IsSelected = false;
					child.IsExpanded = false;
				}
				OpenPublishTreeItems.Remove(itemToCollapse);
			}
		}

		public void CollapseAndDeselectAllItems()
		{
			if (OpenPublishTreeItems.Count == 0)
			{
				return;
			}

			// Relies on the root at index 0 surviving this call, since its direct children are
			// deselected next.
			CollapsePublishTreeItems(1);

			foreach (var child in OpenPublishTreeItems[0].Children)
			{
				child.IsSelected = false;
			}

			CurrentFileSelection = null;
			CurrentFolderSelection = null;
			FileNameControlText = "";
		}
	}
}
