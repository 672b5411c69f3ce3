/*
 * Holds the share dialog's state. The constructor asks the client for the user's destinations with
 * the Write and Destination actions and wraps each one in a CloudDestinationVm. It then preselects
 * one, or opens the add-destination control if the list is empty. LoadedControl shows the selected
 * destination's control. Share checks the file name, builds an UploadLocation from the destination
 * and its current folder, stores the destination id in a static field, and raises OnCloseWindow.
 * RefreshDestinations clears the list, the shown control and the selection flag before reloading;
 * it runs again whenever the add control reports a new destination.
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
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels
{
    /// <summary>
    /// View model for the share dialog: the user picks a destination that can be written to, a
    /// folder and a file name. UploadLocation stays null unless Share passed every check; the
    /// chosen destination is preselected the next time no destination is given.
    /// </summary>
    public class ShareLocationWindowVm : ViewModelBase
    {
        /// <summary>
        /// Static, so it outlives this instance and is shared by every share dialog in the process;
        /// only a completed Share sets it.
        /// </summary>
        private static string _lastUsedDestinationId;
        private readonly ILibraryClient _servicesProvider;
        private readonly IUiConfiguration _uiConfiguration;
        /// <summary>
        /// May be null; Share then skips the overwrite check.
        /// </summary>
        private readonly string _fileToShare;
        private DestinationControlVm _loadedControl;
        private bool _isADestinationSelected;

        public event EventHandler OnCloseWindow;

        public ShareLocationWindowVm(ILibraryClient servicesProvider, IUiConfiguration uiConfiguration, string destinationId, string fileToShare)
        {
            _servicesProvider = servicesProvider;
            _uiConfiguration = uiConfiguration;
            _fileToShare = fileToShare;
            // HeaderColor is read once here, so a later change in the configuration doesn't
            // repaint the title.
            DestinationsTitleBackground = new SolidColorBrush(uiConfiguration.HeaderColor);
            Destinations = new ObservableCollection<CloudDestinationVm>();
            RefreshDestinations();
            if (Destinations.Count == 0)
            {
                // With nothing to choose from, the dialog opens straight on the add-destination
                // control and skips preselection.
                AddADestination();
                return;
            }

            // An explicit destinationId wins over the remembered one. For example, null with a
            // remembered "d1" looks up "d1"; if no destination matches, nothing is selected.
            var preselected = Destinations.FirstOrDefault(x => x.Destination.DestinationId == (destinationId ?? _lastUsedDestinationId));
            if (preselected != null)
            {
                // Selecting loads the destination's tree; a failure to load leaves it unselected.
                preselected.IsSelected = true;
                if (preselected.IsSelected)
                {
                    DestinationSelected();
                }
            }
        }

        public IUploadLocation UploadLocation { get; private set; }

        public Brush DestinationsTitleBackground { get; private set; }

        public ObservableCollection<CloudDestinationVm> Destinations { get; private set; }

        public DestinationControlVm LoadedControl
        {
            get { return _loadedControl; }
            set
            {
                // An unchanged value raises no PropertyChanged, so bindings aren't refreshed for
                // nothing.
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

        private void DestinationSelected()
        {
            IsADestinationSelected = true;
            // Shows the control of whichever destination has IsSelected set at this moment.
            LoadedControl = GetSelectedDestination().DestinationControlVm;
        }

        private void Share()
        {
            // The checks run in order: an empty or whitespace name, then illegal characters (the
            // checker shows its own message), then the overwrite prompt. Any failed check returns
            // with UploadLocation unchanged and the window still open.
            var selectedDestination = GetSelectedDestination();
            if (string.IsNullOrWhiteSpace(selectedDestination.ExportFileName))
            {
                MessageBox.Show(Resources.Resources.EmptyFileNameMessage, Resources.Resources.ShareLocationWindowTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (FileNameChecker.IsFilenameIllegalDisplayErrorMessage(selectedDestination.ExportFileName))
            {
                return;
            }

            // Only a known file can clash with one already in the folder.
            if (_fileToShare != null && !FileNameChecker.CheckForExistingFileAndConfirmOverwrite(selectedDestination, _fileToShare))
            {
                return;
            }

            // With no folder chosen, the file goes to the destination's root, recorded as an empty
            // PublishId and an empty folder name.
            var folder = selectedDestination.CurrentFolderSelection;
            UploadLocation = new UploadLocation
            {
                DestinationId = selectedDestination.Destination.DestinationId,
                TargetFileName = selectedDestination.ExportFileName,
                PublishId = folder == null ? "" : folder.PublishSummary.PublishId,
                TargetFolderName = folder == null ? "" : folder.PublishSummaryTitle
            };
            // Stored only after every check has passed, so a cancelled dialog doesn't change the
            // next preselection.
            _lastUsedDestinationId = UploadLocation.DestinationId;
            CloseWindow();
        }

        private void AddADestination()
        {
            // Clears the selection first, so the add control replaces the destination's view in
            // the list.
            var selectedDestination = GetSelectedDestination();
            if (selectedDestination != null)
            {
                selectedDestination.IsSelected = false;
                IsADestinationSelected = false;
            }
            // Keeps an add control that is already open, together with whatever the user typed
            // into it, instead of creating a new one.
            if (LoadedControl is NewDestinationControlVm)
            {
                return;
            }
            // The control gets the API address and sign-in token from the client. Adding a
            // destination there calls RefreshDestinations, which rebuilds the list and clears
            // LoadedControl.
            var newDestinationControlVm = new NewDestinationControlVm(_servicesProvider.GetApiBaseUrl(), _servicesProvider.GetSignInToken());
            newDestinationControlVm.OnNewDestinationAdded += RefreshDestinations;
            LoadedControl = newDestinationControlVm;
        }

        #region Commands

        private ICommand _cancelCommand;
        /// <summary>
        /// Each command is built on first read and then reused, so bindings always see the same
        /// instance.
        /// </summary>
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(CloseWindow));

        private ICommand _addADestinationCommand;
        public ICommand AddADestinationCommand => _addADestinationCommand ?? (_addADestinationCommand = new RelayCommand(AddADestination));

        private ICommand _shareCommand;
        public ICommand ShareCommand => _shareCommand ?? (_shareCommand = new RelayCommand(Share));

        private ICommand _destinationSelectedCommand;
        public ICommand DestinationSelectedCommand => _destinationSelectedCommand ?? (_destinationSelectedCommand = new RelayCommand(DestinationSelected));
        #endregion

        public void RefreshDestinations()
        {
            RefreshDestinations(null, null);
        }

        public void RefreshDestinations(object sender, EventArgs eventArgs)
        {
            Destinations.Clear();
            LoadedControl = null;
            IsADestinationSelected = false;
            // Every pass rebuilds each CloudDestinationVm, so earlier selections and loaded trees
            // are dropped.
            foreach (var destination in _servicesProvider.GetUserDestinations(DestinationAction.Write, DestinationAction.Destination))
            {
                var newDestination = new CloudDestinationVm(_servicesProvider, destination, _uiConfiguration, DestinationSelectedCommand, null, false);
                // When a destination's credentials are renewed, this callback resets its
                // credentials control and switches IsSelected off and on again. That reselects the
                // destination and reloads its tree; the callback then shows its control again.
                newDestination.SetAuthCredentialsDestinationControlVm(() =>
                {
                    newDestination.ResetAuthCredentialsDestinationControlVm();
                    newDestination.IsSelected = false;
                    newDestination.IsSelected = true;
                    LoadedControl = newDestination.DestinationControlVm;
                });
                Destinations.Add(newDestination);
            }
        }

        public void CloseWindow()
        {
            // Cancel and a completed Share both end here; only Share sets UploadLocation first.
            OnCloseWindow?.Invoke(this, new EventArgs());
        }

        private CloudDestinationVm GetSelectedDestination()
        {
            // Null when nothing is selected; if several are flagged, the first in list order is
            // returned.
            return Destinations.FirstOrDefault(x => x.IsSelected);
        }
    }
}
