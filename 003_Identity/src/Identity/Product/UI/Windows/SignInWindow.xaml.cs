/*
 * A sign-in window that watches its embedded browser's navigations for an authorization redirect.
 * A matching URI raises SigningIn, is handed to ClientAuthorizationResponse, and closes the window
 * with DialogOutcome set, unless the view model asks to stay open. The first completed page load
 * raises InitiallyLoaded. Update and UpdateTrial push account and trial state into the
 * SignInViewModel held in DataContext. A one-second DispatcherTimer keeps command availability
 * current until the window starts closing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Expression.Interactivity.Core;
using Identity.Product.UI.ViewModel;
using ObsaDex.Logging;
using CommandManager = System.Windows.Input.CommandManager;

namespace Identity.Product.UI.Windows
{
    public partial class SignInWindow : Window
    {
        /// <summary>
        /// Undefined is the default. This class only ever assigns Closed or Canceled.
        /// </summary>
        public enum DialogOutcomeEnum
        {
            Undefined,
            Closed,
            Canceled,
            Refused,
            Error,
        }

        /// <summary>
        /// Closing the window by any route that does not set this value leaves it Undefined,
        /// because Window_OnClosing does not touch it.
        /// </summary>
        public static readonly DependencyProperty DialogOutcomeProperty =
            DependencyProperty.Register( "DialogOutcome", typeof(DialogOutcomeEnum), typeof(SignInWindow), new PropertyMetadata(DialogOutcomeEnum.Undefined) );

        /// <summary>
        /// Direct routing means only handlers attached to this window receive it. It is raised
        /// once, on the first completed browser load.
        /// </summary>
        public static readonly RoutedEvent InitiallyLoadedEvent = EventManager.RegisterRoutedEvent( "InitiallyLoaded", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(SignInWindow) );

        /// <summary>
        /// Raised when a navigation URI passes Helpers.ShouldTriggerAuthorizationResponse, before
        /// ClientAuthorizationResponse runs.
        /// </summary>
        public static readonly RoutedEvent SigningInEvent = EventManager.RegisterRoutedEvent( "SigningIn", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(SignInWindow) );

        /// <summary>
        /// A plain delegate field rather than an event. If it is null, no one receives the redirect
        /// URI, but the window still closes unless KeepOpen is set.
        /// </summary>
        public Action<Uri> ClientAuthorizationResponse;

        public SignInWindow()
        {
            InitializeComponent();
            // AllowsTransparency can only be changed before the window is shown, so this call has
            // to stay in the constructor.
            FixWebBrowserInTransparentWindow();
            StartCommandBindingRefreshTimer();

            var temporaryTestString = Identity.Product.UI.Resources.Resources.TemporaryTestString;
            new WPFCommonControls.Converters.BoolAndConverter();
        }

        public DialogOutcomeEnum DialogOutcome
        {
            get
            {
                return (DialogOutcomeEnum)GetValue( DialogOutcomeProperty );
            }
            set
            {
                SetValue( DialogOutcomeProperty, value );
            }
        }

        public event RoutedEventHandler InitiallyLoaded
        {
            add
            {
                AddHandler( InitiallyLoadedEvent, value );
            }
            remove
            {
                RemoveHandler( InitiallyLoadedEvent, value );
            }
        }

        public void RaiseInitiallyLoadedEvent()
        {
            Log.Info( "Raise initally loaded event" );
            RaiseEvent( new RoutedEventArgs( InitiallyLoadedEvent, this ) );
        }

        public event RoutedEventHandler SigningIn
        {
            add
            {
                AddHandler( SigningInEvent, value );
            }
            remove
            {
                RemoveHandler( SigningInEvent, value );
            }
        }

        public void RaiseSigningInEvent()
        {
            Log.Info( "Raise signing in event" );
            RaiseEvent( new RoutedEventArgs( SigningInEvent, this ) );
        }

        /// <summary>
        /// TrialExpired is also written by UpdateTrial, so whichever method runs last wins. Both
        /// methods fail if DataContext is null or is not a SignInViewModel.
        /// </summary>
        public void Update( bool signedin, bool trialExpired, string displayName, string email, string pictureUrl, string key )
        {
            ViewModel.SignedIn = signedin;
            ViewModel.PurchaseVm.TrialExpired = trialExpired;
            ViewModel.ProfileVm.Update( signedin, displayName, email, pictureUrl, key );
        }

        public void UpdateTrial( int trialLength, int trialDaysLeft, bool trialIsExtended, bool trialExpired )
        {
            ViewModel.PurchaseVm.TrialLength = trialLength;
            ViewModel.PurchaseVm.DaysRemaining = trialDaysLeft;
            ViewModel.PurchaseVm.IsExtendedTrial = trialIsExtended;
            ViewModel.PurchaseVm.TrialExpired = trialExpired;
        }

        private SignInViewModel ViewModel
        {
            get
            {
                // The cast yields null when DataContext is null. Only the navigation handler and
                // CanExecutePriorViewCommand check for that.
                return (SignInViewModel)DataContext;
            }
        }

        void SignInBrowser_OnNavigating( object sender, NavigatingCancelEventArgs e )
        {
            // Once signed in, navigations are ignored, so redirect handling stops after SignedIn
            // is set.
            if( ViewModel == null || ViewModel.SignedIn )
                return;

            // Forces an immediate CanExecute requery, so Back reflects the browser's new history
            // without waiting for the timer tick.
            CommandManager.InvalidateRequerySuggested();

            Log.Info( string.Format( "SignInBrowser navigating to {0}", e.Uri ) );

            if( Helpers.ShouldTriggerAuthorizationResponse( e.Uri ) )
            {
                RaiseSigningInEvent();
                // Recording the redirect makes CancelCommandExecute ignore cancel while KeepOpen
                // is set, so the outcome cannot become Canceled after a redirect.
                _redirectReturned = true;

                if( ClientAuthorizationResponse != null )
                    ClientAuthorizationResponse( e.Uri );

                if( !ViewModel.KeepOpen )
                {
                    DialogOutcome = DialogOutcomeEnum.Closed;
                    Close();
                }
            }
        }

        void SignInBrowser_OnLoadCompleted( object sender, NavigationEventArgs e )
        {
            Log.Info( string.Format( "SignInBrowser {0} load completed", e.Uri ) );

            // LoadCompleted fires for every navigation. The flag limits InitiallyLoaded to the
            // first one.
            if( !_initialLoadCompleted )
            {
                _initialLoadCompleted = true;
                RaiseInitiallyLoadedEvent();
            }
        }

        void Window_PreviewKeyDown( object sender, KeyEventArgs e )
        {
            // Escape is routed as CancelCommand instead of closing directly, so the command's
            // handler decides what happens.
            if( e.Key == Key.Escape )
                SignInWindowCommands.CancelCommand.Execute( null );
        }

        void Window_OnMouseDown( object sender, MouseButtonEventArgs e )
        {
            // DragMove throws unless the left button is down, hence the check.
            if( e.ChangedButton == MouseButton.Left )
                DragMove();
        }

        void Window_OnClosing( object sender, CancelEventArgs e )
        {
            StopCommandBindingRefreshTimer();
            // Clearing the bindings stops any further command routing into this window's handlers
            // while it closes.
            CommandBindings.Clear();
        }

        void StartCommandBindingRefreshTimer()
        {
            if( DesignerProperties.GetIsInDesignMode( this ) )
                return;

            _commandBindingRefreshTimer = new System.Windows.Threading.DispatcherTimer();
            _commandBindingRefreshTimer.Tick += OnCommandBindingRefreshTimer_Tick;
            // WPF normally requeries CanExecute only after input or focus changes. This tick does
            // it every second, even while the user is idle.
            _commandBindingRefreshTimer.Interval = new TimeSpan( 0, 0, 1 );
            _commandBindingRefreshTimer.Start();
        }

        void StopCommandBindingRefreshTimer()
        {
            if( _commandBindingRefreshTimer == null )
                return;

            _commandBindingRefreshTimer.Stop();
            // Nulling the field makes a second Stop call return early.
            _commandBindingRefreshTimer = null;
        }

        static void OnCommandBindingRefreshTimer_Tick( object sender, EventArgs e )
        {
            // InvalidateRequerySuggested affects commands across the application, not just this
            // window's, so the handler needs no instance.
            CommandManager.InvalidateRequerySuggested();
        }

        void BackCommandExecute( object sender, ExecutedRoutedEventArgs e )
        {
            // Browser history is used first. For example, after two page navigations, Back steps
            // within the browser, and PriorViewCommand runs only once CanGoBack is false.
            if( e.Parameter is WebBrowser && ((WebBrowser)( e.Parameter )).CanGoBack )
            {
                ((WebBrowser)e.Parameter).GoBack();
                return;
            }

            if( SignInWindowCommands.PriorViewCommand.CanExecute( null ) )
                SignInWindowCommands.PriorViewCommand.Execute( null );
        }

        void CanExecuteBackCommand( object sender, CanExecuteRoutedEventArgs e )
        {
            if( e.Parameter is WebBrowser && ((WebBrowser)( e.Parameter )).CanGoBack )
            {
                e.CanExecute = true;
                e.Handled = true;
                return;
            }

            if( CanExecutePriorViewCommand() )
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        void CancelCommandExecute( object sender, ExecutedRoutedEventArgs e )
        {
            if( ViewModel.KeepOpen && _redirectReturned )
                return;

            DialogOutcome = DialogOutcomeEnum.Canceled;
            Close();
        }

        void CloseCommandExecute( object sender, ExecutedRoutedEventArgs e )
        {
            DialogOutcome = DialogOutcomeEnum.Closed;
            Close();
        }

        void CancelEnterKeyCommandExecute( object sender, ExecutedRoutedEventArgs e )
        {
            // The null parameter is never a WebBrowser, so BackCommand is available here only when
            // a prior view state exists. Otherwise it falls back to cancel.
            if( SignInWindowCommands.BackCommand.CanExecute( null ) )
                SignInWindowCommands.BackCommand.Execute( null );
            else
            if( SignInWindowCommands.CancelCommand.CanExecute( null ) )
                SignInWindowCommands.CancelCommand.Execute( null );
        }

        void InternalAnchorCommandExecute( object sender, ExecutedRoutedEventArgs e )
        {
            // The parameter must be a string: null matches no case, and any other type throws
            // InvalidCastException. Unknown anchor names do nothing.
            switch( (string)e.Parameter )
            {
                case "#BuyCommand":
                    {
                        if( ViewModel.ProductVm.BuyCommand.CanExecute( null ) )
                            ViewModel.ProductVm.BuyCommand.Execute( null );

                        break;
                    }
                case "#EnterKeyCommand":
                    {
                        // Unlike the other cases, this switches the view directly, with no
                        // CanExecute check.
                        ViewModel.CurrentViewState = "EnterKeyViewState";
                        break;
                    }
                case "#SurveyCommand":
                    {
                        if( ViewModel.SurveyCommand.CanExecute( null ) )
                            ViewModel.SurveyCommand.Execute( null );

                        break;
                    }
                case "#SubscribeCommand":
                    {
                        if( ViewModel.SubscribeCommand.CanExecute( null ) )
                            ViewModel.SubscribeCommand.Execute( null );

                        break;
                    }
            }
        }

        void PriorViewCommandExecute( object sender, ExecutedRoutedEventArgs e )
        {
            // Only reached when CanExecutePriorViewCommand allows it, so PriorViewState is never
            // empty here.
            ViewModel.CurrentViewState = ViewModel.PriorViewState;
        }

        void CanExecutePriorViewCommand( object sender, CanExecuteRoutedEventArgs e )
        {
            if( CanExecutePriorViewCommand() )
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        bool CanExecutePriorViewCommand()
        {
            // A null or empty PriorViewState means there is no view to return to.
            return ViewModel != null && !string.IsNullOrEmpty( ViewModel.PriorViewState );
        }

        void CanAlwaysExecuteCommand( object sender, CanExecuteRoutedEventArgs e )
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        void FixWebBrowserInTransparentWindow()
        {
            AllowsTransparency = false;
            var handle = new System.Windows.Interop.WindowInteropHelper( this ).Handle; // bit of black magic for transparent windows and web browsers
        }

        void LogVisualStateGroupChanged( object sender, VisualStateChangedEventArgs args )
        {
            // A missing old or new state is logged as "{null}".
            Log.Info( string.Format( "--- CurrentStateChanged: {0} --> {1} ---", args.OldState == null ? "{null}" : args.OldState.Name, args.NewState == null ? "{null}" : args.NewState.Name ) );
        }

        /// <summary>
        /// Set when the authorization redirect is seen and never reset.
        /// </summary>
        bool _redirectReturned;
        bool _initialLoadCompleted;

        /// <summary>
        /// Null before start, after closing, and in design mode.
        /// </summary>
        System.Windows.Threading.DispatcherTimer _commandBindingRefreshTimer;
    }
}
