/*
 * Wraps one library destination for a destination list: it shows the destination's logo,
 * description and account name, owns the browse tree view model, and passes the tree's selection
 * and typed file name through. Selecting it loads the tree root, and deselecting it collapses the
 * tree. When an auth exception carries an update URI, DestinationControlVm switches to a
 * credentials update control until ResetAuthCredentialsDestinationControlVm switches it back. It
 * is also the auth handler for its own tree, so failures raised while opening folders return here.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.Services.Exceptions;
using SharedLibrary.Product.UI.Resources;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Library;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using SharedLibrary.Product.UI.Interfaces;

namespace SharedLibrary.Product.UI.ViewModels
{
	public class CloudDestinationVm : ViewModelBase, IAuthCredentialExceptionHandler
	{
		/// <summary>
		/// Callback run when the credentials update control reports new credentials;
		/// SetAuthCredentialsDestinationControlVm can swap it.
		/// </summary>
		public delegate void AuthCredentialsUpdated();
		private readonly ILibraryClient _servicesProvider;
		private readonly Destination _destination;
		private readonly CloudDestinationControlVm _cloudDestinationControlVm;
		/// <summary>
		/// Executed after an auth failure reported from the browse tree has been handled; failures
		/// raised while selecting run no command.
		/// </summary>
		private readonly ICommand _cmndToCallAfterAuthFail;
		private AuthCredentialsUpdated _authCredentialsUpdated;
		private UpdateAuthCredentialsDestinationControlVm _updateAuthCredentialsDestinationControlVm;
		private string _logoLocation;
		private string _text;
		private string _accountName;
		private bool _isSelected;

        public CloudDestinationVm(ILibraryClient servicesProvider, Destination destination, IUiConfiguration uiConfiguration, 
            ICommand cmndToCallAfterAuthFail, AuthCredentialsUpdated authCredentialsUpdated = null, bool isImporting = true)
		{
			_servicesProvider = servicesProvider;
			_destination = destination;
			// Passes itself as the tree's auth handler, so folder-opening failures come back to
			// HandleAuthCredentialException.
			_cloudDestinationControlVm = new CloudDestinationControlVm(isImporting, uiConfiguration, this);
			_updateAuthCredentialsDestinationControlVm = null;
			_authCredentialsUpdated = authCredentialsUpdated;
            _cmndToCallAfterAuthFail = cmndToCallAfterAuthFail;

            LogoLocation = _destination.Logo;
			Text = _destination.Description;
			AccountName = _destination.AccountName;
		}

		public Destination Destination
		{
			get
			{
				return _destination;
			}
		}

		public DestinationControlVm DestinationControlVm
		{
			get
			{
				// While a credentials update is pending, its control takes precedence over the
				// browse tree.
				return (DestinationControlVm) _updateAuthCredentialsDestinationControlVm ?? _cloudDestinationControlVm;
			}
		}

		public bool IsFileSelected
		{
			get { return _cloudDestinationControlVm.CurrentFileSelection != null; }
		}

		public FilePublishVm CurrentFileSelection
		{
			get { return _cloudDestinationControlVm.CurrentFileSelection; }
		}

		public bool IsFolderSelected
		{
			get { return _cloudDestinationControlVm.CurrentFolderSelection != null; }
		}

		public FolderPublishVm CurrentFolderSelection
		{
			get { return _cloudDestinationControlVm.CurrentFolderSelection; }
		}

		public string ExportFileName
		{
			get { return _cloudDestinationControlVm.FileNameControlText; }
		}

		public string LogoLocation
		{
			get { return _logoLocation; }
			set
			{
				if (_logoLocation == value)
					return;

				_logoLocation = value;
				OnPropertyChanged("LogoLocation");
			}
		}

		public string Text
		{
			get { return _text; }
			set
			{
				if (_text == value)
					return;

				_text = value;
				OnPropertyChanged("Text");
			}
		}

		public string AccountName
		{
			get { return _accountName; }
			set
			{
				if (_accountName == value)
					return;

				_accountName = value;
				OnPropertyChanged("AccountName");
			}
		}

		public virtual bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if (_isSelected == value)
					return;
				_isSelected = value;
				OnPropertyChanged("IsSelected");

				// The field is set and the change raised before loading, so the IsSelected = false
				// in the error path below re-enters this setter and takes the deselect branch.
				if (_isSelected)
				{
					try
					{ 
						_cloudDestinationControlVm.LoadRootPublishSummaries(_servicesProvider, _destination);				}
					catch (UpdateAuthCredentialsException ex)
					{
                        if (!HandleAuthCredentialException_Impl(ex, null))
                            throw;
					}
                    catch (ServicesProviderException e)
                    {
                        MessageBox.Show(e.Message, Resources.Resources.DestinationListTitle,
                                     MessageBoxButton.OK, MessageBoxImage.Error);

                        // we cant display it so deselect it
                        _cloudDestinationControlVm.CollapseAndDeselectAllItems();
                        // Collapse must run before Clear because it needs the root at index 0.
                        // Clearing makes the next selection rebuild the root, and the re-entrant
                        // deselect then finds an empty tree and returns early.
                        _cloudDestinationControlVm.OpenPublishTreeItems.Clear();

                        IsSelected = false;
                    }
				}
				else
				{
					// Deselection keeps the root loaded, so selecting again reuses it without
					// another service call.
					_cloudDestinationControlVm.CollapseAndDeselectAllItems();

				}
			}
		}

		public void SetAuthCredentialsDestinationControlVm(AuthCredentialsUpdated authCredentialsUpdated)
		{
			// Only the callback changes; the handler attached in HandleUpdateAuthCredentials reads
			// this field when it fires, so the new callback also applies to a control already
			// shown.
			_authCredentialsUpdated = authCredentialsUpdated;
		}

		public void ResetAuthCredentialsDestinationControlVm()
		{
			// Raising the change makes the view rebind DestinationControlVm back to the browse
			// tree.
			_updateAuthCredentialsDestinationControlVm = null;
			OnPropertyChanged("DestinationControlVm");
		}

		private void HandleUpdateAuthCredentials(Uri redirectUri)
		{
			// The new control gets the redirect URI from the exception, the destination's account
			// name and a sign-in token from the services client.
			_updateAuthCredentialsDestinationControlVm = new UpdateAuthCredentialsDestinationControlVm(redirectUri, _destination.AccountName, _servicesProvider.GetSignInToken());
			OnPropertyChanged("DestinationControlVm");
			_updateAuthCredentialsDestinationControlVm.OnCredentialsUpdated += (sender, args) =>
			{
				if (_authCredentialsUpdated != null)
				{
					_authCredentialsUpdated();
				}
			};
		}

        private bool HandleAuthCredentialException_Impl(UpdateAuthCredentialsException ex, ICommand commandToCall)
        {
            var handled = false;
			// Only an exception carrying the update URI is handled; without it, this returns false
			// and the callers rethrow.
			if (ex.Data.Contains(LibraryApi.UpdateAuthenticationUriKey))
			{
				HandleUpdateAuthCredentials((Uri)ex.Data[LibraryApi.UpdateAuthenticationUriKey]);
				
				_cloudDestinationControlVm.CollapseAndDeselectAllItems();
                // Clearing the tree makes the root reload on the next selection once credentials
                // are renewed.
                _cloudDestinationControlVm.OpenPublishTreeItems.Clear();

                if (commandToCall != null)
                {
                    commandToCall.Execute(null);
                }
                handled = true;
			}
		    return handled;
        }

        public bool HandleAuthCredentialException(UpdateAuthCredentialsException ex)
        {
            // Entry point used by the browse tree; it runs the command given to the constructor on
            // success.
            return HandleAuthCredentialException_Impl(ex, _cmndToCallAfterAuthFail);
        }
	}
}
