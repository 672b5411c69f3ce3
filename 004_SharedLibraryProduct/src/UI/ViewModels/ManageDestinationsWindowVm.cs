/*
 * Backs a window for managing the user's cloud destinations. The list is filled from the library
 * client's destinations for the List and Publish actions, with each one wrapped in a
 * StubCloudDestinationVm. The add, remove, select and close commands switch what LoadedControl
 * shows and edit that list. Adding loads a NewDestinationControlVm. It points SourceUri at the
 * API's destination list page and raises OnNewDestinationAdded once TargetUri reaches a show page.
 * The window handles that event by reloading the list, and the reload also unloads the control.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.Services.Model;
using SharedLibrary.Product.UI.Interfaces;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels
{
	public class ManageDestinationsWindowVm : ViewModelBase
	{

		public event EventHandler OnCloseWindow;

		private readonly ILibraryClient _servicesProvider;

		private Brush _destinationsTitleBackground;
		private DestinationControlVm _loadedControl;
		/// <summary>
		/// Set by the select command and cleared by the add and remove paths.
		/// </summary>
		private bool _isADestinationSelected;

		public ManageDestinationsWindowVm(ILibraryClient servicesProvider, IUiConfiguration uiConfiguration)
		{
			this._servicesProvider = servicesProvider;
			DestinationsTitleBackground = new SolidColorBrush(uiConfiguration.HeaderColor);
			Destinations = new ObservableCollection<CloudDestinationVm>();
			LoadedControl = null;
			IsADestinationSelected = false;

			// The list is loaded first because RefreshDestinations nulls LoadedControl. With no
			// destinations, the add form opens afterwards so it is not wiped out.
			RefreshDestinations();
			if(Destinations.Count == 0)
				AddADestination();
		}

		public Brush DestinationsTitleBackground
		{
			get { return _destinationsTitleBackground; }
			set
			{
				if (Equals(_destinationsTitleBackground, value))
					return;
				_destinationsTitleBackground = value;
				OnPropertyChanged("DestinationsTitleBackground");
			}
		}

		public ObservableCollection<CloudDestinationVm> Destinations { get; private set; }

		public DestinationControlVm LoadedControl
		{
			get { return _loadedControl; }
			set
			{
				if (_loadedControl == value)
					return;
				_loadedControl = value;
				OnPropertyChanged("LoadedControl");
			}
		}

		public bool IsADestinationSelected
		{
			get { return _isADestinationSelected; }
			set
			{
				if (_isADestinationSelected == value)
					return;
				_isADestinationSelected = value;
				OnPropertyChanged("IsADestinationSelected");
			}
		}

		private void DestinationSelected()
		{
			IsADestinationSelected = true;
			// Selecting a destination closes any open add form.
			LoadedControl = null;
		}

		private void Close()
		{
			CloseWindow();
		}

		private void AddADestination()
		{
			// The current selection is cleared so the add form does not show next to a selected
			// destination.
			var destinationVm = GetSelectedDestination();
			if (destinationVm != null)
			{
				destinationVm.IsSelected = false;
				IsADestinationSelected = false;
			}

			// Repeated add commands keep the form that is already open instead of building a fresh
			// one.
			if(LoadedControl is NewDestinationControlVm)
				return;

			var control = new NewDestinationControlVm(_servicesProvider.GetApiBaseUrl(), _servicesProvider.GetSignInToken());
			// When the form reports a new destination, the list reloads, and the reload closes the
			// form by nulling LoadedControl.
			control.OnNewDestinationAdded += RefreshDestinations;
			LoadedControl = control;
		}

		private void RemoveADestination()
		{
			var destinationVm = GetSelectedDestination();
			var result = MessageBox.Show(Resources.Resources.RemoveADestinationConfirmationText, 
				Resources.Resources.RemoveADestinationMessageTitle, 
				MessageBoxButton.YesNo, MessageBoxImage.Question);
			// Any answer other than Yes leaves both the service and the list unchanged.
			if(result != MessageBoxResult.Yes)
				return;
			// The service removal runs before the local list and state are changed.
			_servicesProvider.RemoveDestination(destinationVm.Destination);
			
			LoadedControl = null;
			Destinations.Remove(destinationVm);
			IsADestinationSelected = false;
		}

		private ICommand _removeADestinationCommand;
		public ICommand RemoveADestinationCommand
		{
			get
			{
				return _removeADestinationCommand ??
				       (_removeADestinationCommand =
				        new RelayCommand(RemoveADestination));
			}
		}

		private ICommand _addADestinationCommand;
		public ICommand AddADestinationCommand
		{
			get
			{
				return _addADestinationCommand ??
				       (_addADestinationCommand =
				        new RelayCommand(AddADestination));
			}
		}

		private ICommand _closeCommand;
		public ICommand CloseCommand
		{
			get
			{
				return _closeCommand ??
				       (_closeCommand =
				        new RelayCommand(Close));
			}
		}

		private ICommand _destinationSelectedCommand;
		public ICommand DestinationSelectedCommand
		{
			get
			{
				return _destinationSelectedCommand ??
				       (_destinationSelectedCommand =
				        new RelayCommand(DestinationSelected));
			}
		}

		public void RefreshDestinations()
		{
			RefreshDestinations(null, null);
		}

		/// <summary>
		/// This matches the EventHandler signature so it can subscribe directly to
		/// OnNewDestinationAdded. It clears the list and the loaded control, then rebuilds the list
		/// from a fresh client query.
		/// </summary>
		public void RefreshDestinations(object sender, EventArgs eventArgs)
		{
			Destinations.Clear();
			LoadedControl = null;
			var destinations = _servicesProvider.GetUserDestinations(DestinationAction.List, DestinationAction.Publish);
			foreach(var destination in destinations)
				Destinations.Add(new StubCloudDestinationVm(destination));
		}

		public void CloseWindow()
		{
			if(OnCloseWindow != null)
				OnCloseWindow(this, new EventArgs());
		}

		private CloudDestinationVm GetSelectedDestination()
		{
			// Returns the first selected item, or null when none is selected.
			return Destinations.FirstOrDefault(x => x.IsSelected);
		}
	}

	public class NewDestinationControlVm : DestinationControlVm
	{
		public event EventHandler OnNewDestinationAdded;

		#region SourceUri (Uri property)
		private Uri _sourceUri;
		public Uri SourceUri
		{
			get { return _sourceUri; }
			set
			{
				if (_sourceUri == value)
					return;
				_sourceUri = value;
				OnPropertyChanged("SourceUri");
			}
		}
		#endregion

		#region TargetUri (Uri property)
		public Uri TargetUri
		{
			get { return _targetUri; }
			set
			{
				if (_targetUri == value)
					return;
				_targetUri = value;
				OnPropertyChanged("TargetUri");
				CheckIfNewDestinationAdded();
			}
		}
		private Uri _targetUri;

		/// <summary>
		/// The event fires on every TargetUri change whose path contains the show component, so
		/// repeated navigations can raise it more than once.
		/// </summary>
		private void CheckIfNewDestinationAdded()
		{
			if (_targetUri.AbsolutePath.Contains(DestinationShowUriComponent))
			{
				if(OnNewDestinationAdded != null)
					OnNewDestinationAdded(this, new EventArgs());
			}
		}
		#endregion

		public NewDestinationControlVm(string apiBaseUrl, string signInToken = null)
		{
			if (string.IsNullOrWhiteSpace(apiBaseUrl))
				throw new ArgumentNullException("apiBaseUrl");

			var baseUri = new Uri(apiBaseUrl);
			var destinationUri = new Uri(baseUri, DestinationListUriComponent);

			if (!string.IsNullOrWhiteSpace(signInToken))
			{
				var uriBuilder = new UriBuilder(destinationUri);

				// Any query already in the URI is kept. The token is added or replaced under
				// "signintoken", and ToString re-encodes the values.
				var query = System.Web.HttpUtility.ParseQueryString(uriBuilder.Query);
				query["signintoken"] = signInToken;

				uriBuilder.Query = query.ToString();

				destinationUri = uriBuilder.Uri;
			}

			SourceUri = destinationUri;

			SuppressCookiePersistence();
		}

	}
}
