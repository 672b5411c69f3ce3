/*
 * Drives a window where the user picks or adds a cloud destination and a target name for a local
 * file, and produces an UploadLocation for the caller. The constructor loads the user's
 * destinations through the library client. When there are none, it falls back to the
 * new-destination panel. The current destination is whichever CloudDestinationVm has IsSelected
 * set, and LoadedControl holds the panel shown for it. Export stores UploadLocation only when
 * every check passes, then raises OnCloseWindow; Cancel raises the same event with UploadLocation
 * left null, so the caller tells the outcomes apart by that property.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Implementation;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.Resources;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels
{
    public class ExportWindowVm : ViewModelBase
    {
        private readonly ILibraryClient _servicesProvider;
        private readonly IUiConfiguration _uiConfiguration;
        private Brush _destinationsTitleBackground;
        /// <summary>
        /// Panel shown beside the list: the selected destination's control, a
        /// NewDestinationControlVm while adding, or null.
        /// </summary>
        private DestinationControlVm _loadedControl;
        /// <summary>
        /// Local file being exported; used only by the disk-space and overwrite checks in Export.
        /// </summary>
        private readonly string _fileToExport;
        private bool _isADestinationSelected;

        /// <summary>
        /// Raised by both Export and Cancel; handlers should read UploadLocation to learn which one
        /// happened.
        /// </summary>
        public event EventHandler OnCloseWindow;

        public ExportWindowVm(ILibraryClient servicesProvider, IUiConfiguration uiConfiguration, string fileToExport)
        {
            _servicesProvider = servicesProvider;
            _uiConfiguration = uiConfiguration;
            _fileToExport = fileToExport;
            UploadLocation = null;
            DestinationsTitleBackground = new SolidColorBrush(uiConfiguration.HeaderColor);
            Destinations = new ObservableCollection<CloudDestinationVm>();
            LoadedControl = null;
            IsADestinationSelected = false;
            // Must follow the creation of Destinations, since RefreshDestinations clears and fills
            // it; an empty result opens the window on the new-destination panel.
            RefreshDestinations();
            if (Destinations.Count == 0)
            {
                AddADestination();
            }
        }

        /// <summary>
        /// Stays null unless Export passes all its checks, so a null here after closing means the
        /// user cancelled.
        /// </summary>
        public IUploadLocation UploadLocation { get; private set; }

        public Brush DestinationsTitleBackground
        {
            get { return _destinationsTitleBackground; }
            set
            {
                // Returning on equal values keeps the view from receiving redundant
                // PropertyChanged notifications; the other setters follow the same pattern.
                if (Equals(_destinationsTitleBackground, value))
                {
                    return;
                }
                _destinationsTitleBackground = value;
                OnPropertyChanged(nameof(DestinationsTitleBackground));
            }
        }

        public ObservableCollection<CloudDestinationVm> Destinations { get; private set; }

        public DestinationControlVm LoadedControl
        {
            get { return _loadedControl; }
            set
            {
                if (_loadedControl == value)
                {
                    return;
                }
                _loadedControl = value;
                OnPropertyChanged(nameof(LoadedControl));
            }
        }

        public bool IsADestinationSelected
        {
            get { return _isADestinationSelected; }
            set
            {
                if (_isADestinationSelected == value)
                {
                    return;
                }
                _isADestinationSelected = value;
                OnPropertyChanged(nameof(IsADestinationSelected));
            }
        }

        /// <summary>
        /// Run through DestinationSelectedCommand, which RefreshDestinations hands to every
        /// CloudDestinationVm; it finds the selection by IsSelected and shows that destination's
        /// panel.
        /// </summary>
        private void DestinationSelected()
        {
            var selectedDestination = GetSelectedDestination();
            IsADestinationSelected = true;
            LoadedControl = selectedDestination.DestinationControlVm;
        }

        /// <summary>
        /// Checks run in order: server reachable, non-blank name, temporary-folder space, legal
        /// file name, overwrite confirmation. The first failure returns with the window still open,
        /// so a blank name, for example, never reaches the overwrite check.
        /// </summary>
        private void Export()
        {
            if (!_servicesProvider.PingServer())
            {
                MessageBox.Show(Resources.Resources.ConnectionFailedErrorMessage, Resources.Resources.ExportFileMessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            
            var selectedDestination = GetSelectedDestination();
            if (string.IsNullOrWhiteSpace(selectedDestination.ExportFileName))
            {
                MessageBox.Show(Resources.Resources.EmptyFileNameMessage, Resources.Resources.ExportFileMessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (!DiskSpaceChecker.TempFolderHasSpaceForCopy(_fileToExport, 2))
            {
                MessageBox.Show(Resources.Resources.InsufficientDiskSpaceOperationErrorMessage, Resources.Resources.ExportFileMessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // No message is shown in this method for this case; a true result only returns.
            if (FileNameChecker.IsFilenameIllegalDisplayErrorMessage(selectedDestination.ExportFileName))
            {
                return;   
            }

            // A false result returns without building a location or closing.
            if (!FileNameChecker.CheckForExistingFileAndConfirmOverwrite(selectedDestination, _fileToExport))
            {
                return;
            }
            var uploadLocation = new UploadLocation
            {
                DestinationId = selectedDestination.Destination.DestinationId,
                TargetFileName = selectedDestination.ExportFileName
            };
            // Without a folder selection the location carries empty PublishId and TargetFolderName
            // rather than nulls.
            if (selectedDestination.CurrentFolderSelection != null)
            {
                uploadLocation.PublishId = selectedDestination.CurrentFolderSelection.PublishSummary.PublishId;
                uploadLocation.TargetFolderName = selectedDestination.CurrentFolderSelection.PublishSummaryTitle;
            }
            else
            {
                uploadLocation.PublishId = "";
                uploadLocation.TargetFolderName = "";
            }
            // Set before CloseWindow so OnCloseWindow handlers already see the result.
            UploadLocation = uploadLocation;
            CloseWindow();
        }

        /// <summary>
        /// Deselects any current destination first so the list and IsADestinationSelected match the
        /// new panel. Returning early when the new-destination panel is already loaded avoids
        /// creating and subscribing a second instance.
        /// </summary>
        private void AddADestination()
        {
            var selectedDestination = GetSelectedDestination();
            if (selectedDestination != null)
            {
                selectedDestination.IsSelected = false;
                IsADestinationSelected = false;
            }
            var isAlreadyShowingNewDestinationControlVm = (LoadedControl is NewDestinationControlVm);
            if (isAlreadyShowingNewDestinationControlVm)
            {
                return;
            }
            var newDestinationControlVm = new NewDestinationControlVm(_servicesProvider.GetApiBaseUrl(), _servicesProvider.GetSignInToken());
            // When the panel reports a new destination, the whole list is reloaded, which also
            // clears LoadedControl.
            newDestinationControlVm.OnNewDestinationAdded += RefreshDestinations;
            LoadedControl = newDestinationControlVm;
        }

        /// <summary>
        /// Asks before removing; on Yes the client removal happens first, then the panel is cleared
        /// and the entry dropped from the local list.
        /// </summary>
        private void RemoveADestination()
        {
            var selectedDestination = GetSelectedDestination();
            var result = MessageBox.Show(Resources.Resources.RemoveADestinationConfirmationText, Resources.Resources.RemoveADestinationMessageTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            _servicesProvider.RemoveDestination(selectedDestination.Destination);
            LoadedControl = null;
            Destinations.Remove(selectedDestination);
            IsADestinationSelected = false;
        }

        private void Cancel()
        {
            CloseWindow();
        }

        #region Commands

        /// <summary>
        /// Each command is built on first read and cached, so every binding gets the same instance.
        /// </summary>
        private ICommand _cancelCommand;
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel));

        private ICommand _removeADestinationCommand;
        public ICommand RemoveADestinationCommand => _removeADestinationCommand ?? (_removeADestinationCommand = new RelayCommand(RemoveADestination));

        private ICommand _addADestinationCommand;
        public ICommand AddADestinationCommand => _addADestinationCommand ?? (_addADestinationCommand = new RelayCommand(AddADestination));

        private ICommand _exportCommand;
        public ICommand ExportCommand => _exportCommand ?? (_exportCommand = new RelayCommand(Export));

        private ICommand _destinationSelectedCommand;
        public ICommand DestinationSelectedCommand => _destinationSelectedCommand ?? (_destinationSelectedCommand = new RelayCommand(DestinationSelected));
        #endregion

        public void RefreshDestinations()
        {
            RefreshDestinations(null, null);
        }

        /// <summary>
        /// The (sender, args) shape lets this be attached to OnNewDestinationAdded; both arguments
        /// are ignored. Clearing LoadedControl keeps a panel from a discarded entry off screen.
        /// Destinations for Export or Upload actions are fetched, and the last constructor argument
        /// is false here where the import window passes true.
        /// </summary>
        public void RefreshDestinations(object sender, EventArgs eventArgs)
        {
            Destinations.Clear();
            LoadedControl = null;
            foreach (var destination in _servicesProvider.GetUserDestinations(DestinationAction.Export, DestinationAction.Upload))
            {
                var newDestination = new CloudDestinationVm(_servicesProvider, destination, _uiConfiguration, DestinationSelectedCommand, null, false);
                // Declared inside the loop, so each callback captures its own newDestination.
                // After credentials change it rebuilds the destination's control and sets
                // IsSelected false then true, so a change is raised even if it was already
                // selected. It then shows the rebuilt control.
                CloudDestinationVm.AuthCredentialsUpdated authCredentialsUpdated = () =>
                {
                    newDestination.ResetAuthCredentialsDestinationControlVm();
                    newDestination.IsSelected = false;
                    newDestination.IsSelected = true;
                    LoadedControl = newDestination.DestinationControlVm;
                    return;
                };
                newDestination.SetAuthCredentialsDestinationControlVm(authCredentialsUpdated);
                Destinations.Add(newDestination);
            }
        }

        public void CloseWindow()
        {
            OnCloseWindow?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// First entry with IsSelected set, or null when nothing is selected; callers other than
        /// AddADestination use the result without a null check.
        /// </summary>
        private CloudDestinationVm GetSelectedDestination()
        {
            return Destinations.FirstOrDefault(x => x.IsSelected);
        }
    }
}
