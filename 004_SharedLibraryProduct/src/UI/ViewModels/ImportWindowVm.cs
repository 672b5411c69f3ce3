/*
 * Drives a window where the user browses a cloud destination and picks a file to import, and hands
 * its PublishDetail to the caller. Destinations are loaded through the library client on
 * construction, falling back to the new-destination panel when there are none. The current
 * destination is whichever CloudDestinationVm has IsSelected set, and LoadedControl shows its
 * panel. Import fetches the file's details, checks temporary-folder space, stores PublishDetail
 * and raises OnCloseWindow; Cancel raises the same event with PublishDetail still null.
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
using ObsaDex.CloudServices.Api.Apis.Errors;

namespace SharedLibrary.Product.UI.ViewModels
{
    public class ImportWindowVm : ViewModelBase
    {
        private readonly ILibraryClient _servicesProvider;
        private readonly IUiConfiguration _uiConfiguration;
        private Brush _destinationsTitleBackground;
        /// <summary>
        /// Panel shown beside the list: the selected destination's control, a
        /// NewDestinationControlVm while adding, or null.
        /// </summary>
        private DestinationControlVm _loadedControl;
        private bool _isADestinationSelected;

        /// <summary>
        /// Raised by both Import and Cancel; handlers read PublishDetail to tell them apart.
        /// </summary>
        public event EventHandler OnCloseWindow;

        public ImportWindowVm(ILibraryClient servicesProvider, IUiConfiguration uiConfiguration)
        {
            _servicesProvider = servicesProvider;
            _uiConfiguration = uiConfiguration;
            PublishDetail = null;
            DestinationsTitleBackground = new SolidColorBrush(uiConfiguration.HeaderColor);
            Destinations = new ObservableCollection<CloudDestinationVm>();
            LoadedControl = null;
            IsADestinationSelected = false;
            // Must follow the creation of Destinations, which RefreshDestinations clears and
            // fills; no destinations opens the new-destination panel.
            RefreshDestinations();
            if (Destinations.Count == 0)
            {
                AddADestination();
            }
        }

        /// <summary>
        /// Null until Import succeeds; a null after closing means the user cancelled.
        /// </summary>
        public PublishDetail PublishDetail { get; private set; }

        public Brush DestinationsTitleBackground
        {
            get { return _destinationsTitleBackground; }
            set
            {
                // Equal values return early so bindings get no redundant change notifications.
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
        /// Invoked through the command every CloudDestinationVm receives in RefreshDestinations;
        /// shows the panel of the entry whose IsSelected is set.
        /// </summary>
        private void DestinationSelected()
        {
            var selectedDestination = GetSelectedDestination();
            IsADestinationSelected = true;
            LoadedControl = selectedDestination.DestinationControlVm;
        }

        /// <summary>
        /// A missing file selection stops before any server call; the details fetch must come
        /// before the space check, which needs them.
        /// </summary>
        private void Import()
        {
            var selectedDestination = GetSelectedDestination();
            if (!selectedDestination.IsFileSelected)
            {
                MessageBox.Show(Resources.Resources.NoImportFileSelectedMessage, Resources.Resources.ImportFileMessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            PublishDetail publishDetail = null;
            try
            {
                publishDetail = _servicesProvider.GetPublishDetail(selectedDestination.Destination, selectedDestination.CurrentFileSelection.PublishSummary);
            }
            catch (UpdateAuthCredentialsException ex)
            {
                if (selectedDestination.HandleAuthCredentialException(ex))
                {
                    return;
                }

                // Unhandled credential errors propagate with their original stack trace.
                throw;
            }

            if (!DiskSpaceChecker.TempFolderHasSpaceForCopy(publishDetail, 2))
            {
                MessageBox.Show(Resources.Resources.InsufficientDiskSpaceDownloadErrorMessage, Resources.Resources.ImportFileMessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Set before CloseWindow so OnCloseWindow handlers already see the result.
            PublishDetail = publishDetail;
            CloseWindow();
        }

        /// <summary>
        /// Deselects the current destination so the list matches the new panel. An already loaded
        /// new-destination panel is kept rather than replaced and subscribed twice.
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
            // A newly added destination triggers a full reload, which also clears LoadedControl.
            newDestinationControlVm.OnNewDestinationAdded += RefreshDestinations;
            LoadedControl = newDestinationControlVm;
        }

        /// <summary>
        /// Nothing changes unless the user answers Yes. Then the client removal runs before the
        /// local panel and list entry are cleared.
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
        /// Commands are built on first read and cached so bindings share one instance.
        /// </summary>
        private ICommand _cancelCommand;
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel));

        private ICommand _removeADestinationCommand;
        public ICommand RemoveADestinationCommand => _removeADestinationCommand ?? (_removeADestinationCommand = new RelayCommand(RemoveADestination));

        private ICommand _addADestinationCommand;
        public ICommand AddADestinationCommand => _addADestinationCommand ?? (_addADestinationCommand = new RelayCommand(AddADestination));

        private ICommand _importCommand;
        public ICommand ImportCommand => _importCommand ?? (_importCommand = new RelayCommand(Import));

        private ICommand _destinationSelectedCommand;
        public ICommand DestinationSelectedCommand => _destinationSelectedCommand ?? (_destinationSelectedCommand = new RelayCommand(DestinationSelected));
        #endregion

        public void RefreshDestinations()
        {
            RefreshDestinations(null, null);
        }

        /// <summary>
        /// Usable as an OnNewDestinationAdded handler; its arguments are ignored. Rebuilds the list
        /// from the client's Export and Upload destinations and clears LoadedControl so no stale
        /// panel remains. The last constructor argument is true here where the export window passes
        /// false.
        /// </summary>
        public void RefreshDestinations(object sender, EventArgs eventArgs)
        {
            Destinations.Clear();
            LoadedControl = null;
            foreach (var destination in _servicesProvider.GetUserDestinations(DestinationAction.Export, DestinationAction.Upload))
            {
                var newDestination = new CloudDestinationVm(_servicesProvider, destination, _uiConfiguration, DestinationSelectedCommand, null, true);

                // Each iteration's callback captures its own newDestination. After credentials
                // change it rebuilds the control and sets IsSelected false then true, so a change
                // is raised even when it was already selected. It then shows that control.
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
        /// First entry with IsSelected set, or null; Import and RemoveADestination use the result
        /// without a null check.
        /// </summary>
        private CloudDestinationVm GetSelectedDestination()
        {
            return Destinations.FirstOrDefault(x => x.IsSelected);
        }
    }
}
