/*
 * Drives the sign-in window as a WPF view model: a string view state picks which pane is shown,
 * content and help-link text are fetched lazily from an IAccountController, and commands either
 * move the view state or forward to the controller. The CurrentViewState setter is the hub; it
 * records the prior state, swaps in Registration2 when unlocking is enabled, swaps sign-in for the
 * no-connection pane when offline, hides the header on the welcome pane and tags the sign-in URL
 * there. With the parameterless constructor the controller is null, so content properties return
 * null, help-link text is empty and controller-backed commands do nothing.
 */
#region

using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ObsaDex.Logging;
using Identity.Product.UI.Impl;
using Identity.Product.UI.Windows;
using WPFCommonViewModel.ViewModel;
using Identity.Product.UI.Interfaces;

#endregion

namespace Identity.Product.UI.ViewModel
{
   public sealed class SignInViewModel : ViewModelBase
   {
      /// <summary>
      /// Suffix added to SignInContentUri when the welcome pane is shown; the EndsWith check in
      /// AppendStringToSigninUrl keeps it from being added twice.
      /// </summary>
      private const string _signinUrlAppendText = "&trial=true";
      #region Data members

      /// <summary>
      /// Null when the parameterless constructor is used; every use in this class checks for null
      /// except the hand-off to the child view models.
      /// </summary>
      private readonly IAccountController _controller;
      private ProductViewModel _product;
      private ProfileViewModel _profile;
      private PurchaseViewModel _purchase;

      private bool _headerTitleIsVisible = true;
      private Uri _signInContentUri;

      /// <summary>
      /// Content caches, each filled on the first get that has a controller and then kept; only the
      /// registration cache is ever reset, through its private setter.
      /// </summary>
      private ContentViewModel _welcomeContentVm;
      private ContentViewModel _enterKeyContentVm;
      private ContentViewModel _registrationContentVm;
      private ContentViewModel _continueTrialContentVm;
      private ContentViewModel _expiredTrialContentVm;
      private ContentViewModel _trialEndedContentVm;
      private ContentViewModel _disconnectedContentVm;

      /// <summary>
      /// Help-link texts built once from resource format strings, then cached.
      /// </summary>
      private string _productKeyEntry;
      private string _productUninstall;

      private bool _plainSignIn;
      private bool _signedIn;

      private bool _keepOpen;

      public Brush BannerForeground { get; set; }
      public Brush BannerBackground { get; set; }

      /// <summary>
      /// Start at the Impl.Constants defaults, 430 by 530 pixels.
      /// </summary>
      private int _windowWidth = Impl.Constants.DefaultSignInWindowWidth;
      private int _windowHeight = Impl.Constants.DefaultSignInWindowHeight;

      private bool _canRegister;
      private string _key;
      private bool _keyRegistered;
      private bool _keyTypeIsSingleUser;

      /// <summary>
      /// View states are plain strings compared by name, for example "WelcomeViewState" or
      /// "NoConnectionViewState".
      /// </summary>
      private string _priorViewState;
      private string _currentViewState;
      /// <summary>
      /// Each command is created on its first get and the same instance is returned afterwards.
      /// </summary>
      private ICommand _signInCommand;
      private ICommand _continueTrialCommand;
      private ICommand _unlockCommand;
      private ICommand _retrieveKeyCommand;
      private ICommand _enterUnlockKeyCommand;
      private ICommand _registerCommand;
      private ICommand _register2Command;
      private ICommand _subscribeCommand;
      private ICommand _surveyCommand;
      #endregion

      #region Constructor

      public SignInViewModel()
      {
      }

      public SignInViewModel(IAccountController controller)
      {
         _controller = controller;
      }
      #endregion

      /// <summary>
      /// Created once with the controller and reused; the two link-label properties read
      /// ProductName from it.
      /// </summary>
      public ProductViewModel ProductVm
      {
         get { return _product ?? (_product = new ProductViewModel(_controller)); }
      }

      public ProfileViewModel ProfileVm
      {
         get { return _profile ?? (_profile = new ProfileViewModel(_controller)); }
      }

      public PurchaseViewModel PurchaseVm
      {
         get { return _purchase ?? (_purchase = new PurchaseViewModel(_controller)); }
      }

      /// <summary>
      /// Only appends, never removes: with bAppend false nothing happens, so a suffix added on the
      /// welcome pane stays on the URI afterwards. Example: a URI ending in "?a=1" becomes one
      /// ending in "?a=1&amp;trial=true"; a second call sees the suffix through EndsWith and leaves
      /// the URI alone.
      /// </summary>
      void AppendStringToSigninUrl(bool bAppend)
      {
         if(bAppend)
         {
            string url = this.SignInContentUri.AbsoluteUri;
            if(!url.EndsWith(_signinUrlAppendText))
            {
               url += _signinUrlAppendText;
               // Assigned through the property so bindings are told about the new URI.
               this.SignInContentUri = new Uri(url);
            }
         }
      }

      public Uri SignInContentUri
      {
         get { return _signInContentUri; }
         set
         {
            // Uri's == compares values, so assigning an equal URI raises no change notification.
            if(_signInContentUri == value)
               return;
            _signInContentUri = value;
            OnPropertyChanged("SignInContentUri");
         }
      }

      public ContentViewModel WelcomeContentVm
      {
         get
         {
            return _welcomeContentVm ??
                   (_welcomeContentVm = _controller == null
                                           ? null
                                           : _controller.GetContent(
                                              ContentType.Welcome));
         }
      }

      public ContentViewModel EnterKeyContentVm
      {
         get
         {
            return _enterKeyContentVm ??
                   (_enterKeyContentVm = _controller == null
                                            ? null
                                            : _controller.GetContent(
                                               ContentType.EnterKey));
         }
      }

      /// <summary>
      /// The content type is picked on every get, but a cached value wins, so a change of
      /// ProductUnlockingEnabled only takes effect once the cache is cleared; CurrentViewState
      /// clears it when redirecting to Registration2.
      /// </summary>
      public ContentViewModel RegistrationContentVm
      {
         get
         {
            var contentType = ProductUnlockingEnabled
                                 ? ContentType.Registration2
                                 : ContentType.Registration;
            return _registrationContentVm ??
                   (_registrationContentVm = _controller == null
                                                ? null
                                                : _controller.GetContent(
                                                   contentType));
         }
         // Raising the change makes bindings re-read the getter, which refetches because the field
         // is now null.
         private set
         {
            _registrationContentVm = value;
            OnPropertyChanged("RegistrationContentVm");
         }
      }

      public ContentViewModel ContinueTrialContentVm
      {
         get
         {
            return _continueTrialContentVm ??
                   (_continueTrialContentVm = _controller == null
                                                 ? null
                                                 : _controller.GetContent(
                                                    ContentType.ContinueTrial));
         }
      }

      public ContentViewModel ExpiredContentVm
      {
         get
         {
            return _expiredTrialContentVm ??
                   (_expiredTrialContentVm = _controller == null
                                                ? null
                                                : _controller.GetContent(
                                                   ContentType.Expired));
         }
      }

      public ContentViewModel TrialEndedContentVm
      {
         get
         {
            // BodyText is cleared only once, on the freshly fetched instance; later gets return
            // that same cached object.
            if (_trialEndedContentVm == null)
            {
                _trialEndedContentVm = _controller == null
                                         ? null
                                         : _controller.GetContent(ContentType.TrialEnded);
                if (_trialEndedContentVm != null)
                    _trialEndedContentVm.BodyText = null; // They don't want text here - they will put it into the image.
            }
            return _trialEndedContentVm;
         }
      }

      public ContentViewModel DisconnectedContentVm
      {
         get
         {
            return _disconnectedContentVm ??
                   (_disconnectedContentVm = _controller == null
                                                ? null
                                                : _controller.GetContent(
                                                   ContentType.Disconnected));
         }
      }

      public string ProductKeyEntry
      {
         get
         {
            // On the first successful build the getter itself raises the change notification so
            // bindings pick up the text; later gets return the cached string. Without a controller
            // the field stays null and each get returns an empty string.
            if (_productKeyEntry == null && _controller != null)
            {
               _productKeyEntry = string.Format(Resources.Resources.KeyEntryAssistanceLink, _controller.GetHelpLink(AssistanceType.EnteringKey));
               OnPropertyChanged("ProductKeyEntry");
            }

            return _productKeyEntry ?? string.Empty;
         }
      }

      public string ProductUninstall
      {
         get
         {
            // Works like ProductKeyEntry, but with the uninstall help link and resource format.
            if (_productUninstall == null && _controller != null)
            {
               _productUninstall = string.Format(Resources.Resources.UninstallAssistanceLink, _controller.GetHelpLink(AssistanceType.Uninstalling));
               OnPropertyChanged("ProductUninstall");
            }

            return _productUninstall ?? string.Empty;
         }
      }

      public string BuyProductNowLinkLabel
      {
         // Recomputed on every get with no change notification, so a new product name reaches the
         // view only when the binding re-reads.
         get { return string.Format(Resources.Resources.NoSoftwareKeyText, ProductVm.ProductName); }
      }

      public string UnlockProductLinkLabel
      {
         get { return string.Format(Resources.Resources.UnlockProductLink, ProductVm.ProductName); }
      }

      public bool PlainSignIn
      {
         get { return _plainSignIn; }
         set
         {
            if (_plainSignIn == value)
               return;

            _plainSignIn = value;
            OnPropertyChanged("PlainSignIn");
         }
      }

      public bool SignedIn
      {
         get { return _signedIn; }
         set
         {
            if (_signedIn == value)
               return;

            _signedIn = value;
            OnPropertyChanged("SignedIn");
         }
      }

      public bool KeepOpen
      {
         get { return _keepOpen; }
         set
         {
            if (_keepOpen == value)
               return;

            _keepOpen = value;
            OnPropertyChanged("KeepOpen");
         }
      }

      public bool HeaderTitleIsVisible
      {
         get { return _headerTitleIsVisible; }
         set
         {
            if (_headerTitleIsVisible != value)
            {
               _headerTitleIsVisible = value;
               OnPropertyChanged("HeaderTitleIsVisible");
            }
         }
      }

      public bool IsRegistered
      {
         // True for any non-empty Key; having no setter, it relies on the Key setter to raise its
         // change notification.
         get { return !string.IsNullOrEmpty(Key); }
      }

      public bool UserCanRegister
      {
         get { return _canRegister; }
         set
         {
            if (_canRegister == value)
            {
               return;
            }

            _canRegister = value;
            OnPropertyChanged("UserCanRegister");
         }
      }

      public string Key
      {
         get { return _key; }
         set
         {
            if (_key == value)
            {
               return;
            }

            _key = value;
            OnPropertyChanged("Key");
            OnPropertyChanged("IsRegistered");
         }
      }

      public bool KeyRegistered
      {
         get { return _keyRegistered; }
         set
         {
            if (_keyRegistered == value)
            {
               return;
            }

            _keyRegistered = value;
            OnPropertyChanged("KeyRegistered");
         }
      }

      public bool KeyTypeIsSingleUser
      {
         get { return _keyTypeIsSingleUser; }
         set
         {
            if (_keyTypeIsSingleUser == value)
            {
               return;
            }

            _keyTypeIsSingleUser = value;
            OnPropertyChanged("KeyTypeIsSingleUser");
         }
      }

      public int WindowWidth
      {
         get
         {
            return _windowWidth;
         }
         set
         {
            if (_windowWidth == value)
            {
               return;
            }

            _windowWidth = value;

            OnPropertyChanged("WindowWidth");
         }
      }

      public int WindowHeight
      {
         get
         {
            return _windowHeight;
         }
         set
         {
            if (_windowHeight == value)
            {
               return;
            }

            _windowHeight = value;
            OnPropertyChanged("WindowHeight");
         }
      }

      public bool IsPriorView
      {
         // Derived like IsRegistered; the PriorViewState setter raises both names.
         get { return !string.IsNullOrEmpty(PriorViewState); }
      }

      public bool RunningUnitTests { get; set; }

      public bool ProductUnlockingEnabled
      {
         get
         {
            // Read from Settings on every get, never cached and never announced as changed.
            return Settings.ProductUnlockingEnabled;
         }
      }

      public string PriorViewState
      {
         get { return _priorViewState; }
         set
         {
            if (_priorViewState == value)
            {
               return;
            }

            _priorViewState = value;
            OnPropertyChanged("PriorViewState");
            OnPropertyChanged("IsPriorView");
         }
      }

      public string CurrentViewState
      {
         get { return _currentViewState; }
         set
         {
            //// Don't do anything if the window or viewstate hasn't changed! Especially important for window property. If we don't do this, it will cause a runtime error.
            if (_currentViewState == value)
            {
               return;
            }

            // Null or empty values are ignored, so once a view state is set it can never be
            // cleared.
            if (string.IsNullOrEmpty(value))
            {
               return;
            }

            // The prior state is kept when entering or leaving the no-connection pane, so after
            // the outage IsPriorView still points at the pane shown before it; the test uses the
            // requested name, before the rewrites below. Example: Welcome to SignIn while offline
            // sets PriorViewState to "WelcomeViewState" and the current state to
            // "NoConnectionViewState".
            if (value != "NoConnectionViewState" && _currentViewState != "NoConnectionViewState")
            {
               PriorViewState = _currentViewState;
            }

            //// To get to a registration window, we may have to go through the sign-in window.
            if (value == "RegistrationViewState")
            {
               // The equality check above ran on the requested name, so asking for
               // "RegistrationViewState" while already on Registration2 still runs this branch and
               // refetches the registration content.
               if (ProductUnlockingEnabled)
               {
                    value = "Registration2ViewState";
                    RegistrationContentVm = null; //// We need to force the property to create the Registration2 object.
               }
            }

            // Checked here as well, so any caller asking for the sign-in pane while offline lands
            // on the no-connection pane, not only SignInCommand.
            if (value == "SignInViewState" && !Helpers.HaveInternetConnection(false))
            {
               value = "NoConnectionViewState";
            }

            // Only collapsing the header title while the welcome window is open. The sign-in view
            // might contain a control that needs the titlebar.
            HeaderTitleIsVisible = value != "WelcomeViewState";

            // True only for the welcome pane; on other panes the URI is left as it is.
            this.AppendStringToSigninUrl(value == "WelcomeViewState");

            if (value == "TrialEndedViewState")
            {
                this.TrialEndedContentVm.DisplayImage = false; // We can't display the image, which only has the "ended" text in it.
            }

            // The field is set only after every rewrite, so listeners see the final pane name,
            // never the requested one.
            _currentViewState = value;
            OnPropertyChanged("CurrentViewState");

            // Empty or null names are logged as "{null}".
            Log.Info(string.Format("--- CurrentViewState: {0} --> {1} ---",
                string.IsNullOrEmpty(this.PriorViewState) ? "{null}" : this.PriorViewState,
                string.IsNullOrEmpty(_currentViewState) ? "{null}" : _currentViewState));
         }
      }

      public ICommand SignInCommand
      {
         get
         {
            // Checks the connection before switching; when offline it copies the current state
            // into PriorViewState itself, because the setter leaves the prior state alone when the
            // new value is the no-connection pane.
            return _signInCommand ?? (_signInCommand = new DelegateCommand(
                                                          (usercontrol) =>
                                                         {
                                                             if (Helpers.HaveInternetConnection(false))
                                                             {
                                                                 CurrentViewState = "SignInViewState";
                                                             }
                                                             else
                                                             {
                                                                 PriorViewState = CurrentViewState;
                                                                 CurrentViewState = "NoConnectionViewState";
                                                             }
                                                         }));
         }
      }

      public ICommand ContinueTrialCommand
      {
         get
         {
            return _continueTrialCommand ?? (_continueTrialCommand = new DelegateCommand(
                (usercontrol) =>
                {
                    // Closes the window through the shared static close command with no parameter;
                    // the view state is not changed.
                    SignInWindowCommands.CloseCommand.Execute(null);
                }));
         }
      }

      public ICommand UnlockCommand
      {
         get
         {
            return _unlockCommand ?? (_unlockCommand = new DelegateCommand(o =>
            {
               if (_controller != null)
               {
                  // A failed unlock changes nothing here, and a successful one changes state in
                  // this class only for the reset key.
                  if (_controller.UnlockProductFromKey(Key))
                  {
                     // Compared case-insensitively with the invariant culture; clearing Key also
                     // turns IsRegistered false, and the trial pane is shown next.
                     if (Key.ToLower(System.Globalization.CultureInfo.InvariantCulture) == "reset")
                     {
                        // The reset key removes the effects of the previous key.
                        Key = string.Empty;
                        KeyTypeIsSingleUser = false;
                        CurrentViewState = "ContinueTrialViewState";
                     }
                  }
               }
            }));
         }
      }

      public ICommand RetrieveKeyCommand
      {
         get
         {
            return _retrieveKeyCommand ?? (_retrieveKeyCommand = new DelegateCommand(
               o =>
               {
                  if (_controller != null)
                  {
                     _controller.SignInToRetrieveKey();
                  }
               }));
         }
      }

      public ICommand EnterUnlockKeyCommand
      {
         get
         {
            return _enterUnlockKeyCommand ?? (_enterUnlockKeyCommand = new DelegateCommand(o =>
            {
               // Goes through the CurrentViewState setter, so the pane shown before becomes
               // PriorViewState.
               CurrentViewState = "EnterKeyViewState";
            }));
         }
      }

      public ICommand RegisterCommand
      {
         get
         {
            return _registerCommand ?? (_registerCommand = new DelegateCommand(o =>
            {
               if (_controller != null)
               {
                  // RegisterProduct and RegisterProduct2 pair with the Registration and
                  // Registration2 content chosen from ProductUnlockingEnabled.
                  _controller.RegisterProduct();
               }
            }));
         }
      }

      public ICommand Register2Command
      {
         get
         {
            return _register2Command ?? (_register2Command = new DelegateCommand(o =>
            {
               if (_controller != null)
               {
                  _controller.RegisterProduct2();
               }
            }));
         }
      }

      public ICommand SubscribeCommand
      {
         get
         {
            return _subscribeCommand ?? (_subscribeCommand = new DelegateCommand(o =>
                                                                                     {
                                                                                        // Does nothing when the view model was built without
                                                                                        // a controller.
                                                                                        if (_controller != null)
                                                                                        {
                                                                                           _controller.SubscribeNewsletter();
                                                                                        }
                                                                                     }));
         }
      }

      public ICommand SurveyCommand
      {
         get
         {
            return _surveyCommand ?? (_surveyCommand = new DelegateCommand(o =>
                                                                               {
                                                                                  // Does nothing when the view model was built without
                                                                                  // a controller.
                                                                                  if (_controller != null)
                                                                                  {
                                                                                     _controller.TakeSurvey();
                                                                                  }
                                                                               }));
         }
      }
   }
}
