/*
 * A draggable window that runs the action passed to its constructor once WPF raises its Loaded
 * event. Its two command handlers either do nothing or report a command as unavailable.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Identity.Product.UI.Windows
{
    public partial class RefreshSignInWindow : Window
    {
        public RefreshSignInWindow(Action onLoadedAction)
        {
            InitializeComponent();

            _onLoadedAction = onLoadedAction;
        }

        void Window_OnLoaded( object sender, RoutedEventArgs e )
        {
            // The constructor does not check onLoadedAction, so a null action throws
            // NullReferenceException here on load.
            _onLoadedAction.Invoke();
        }

        void Window_OnMouseDown( object sender, MouseButtonEventArgs e )
        {
            if( e.ChangedButton == MouseButton.Left )
                DragMove();
        }

        void NullCommandExecute( object sender, ExecutedRoutedEventArgs e ) {}

        /// <summary>
        /// Marks the command unavailable and handled, so the query stops here and the command stays
        /// disabled.
        /// </summary>
        void CannnotExecuteCommand( object sender, CanExecuteRoutedEventArgs e )
        {
            e.CanExecute = false;
            e.Handled = true;
        }

        readonly Action _onLoadedAction;
    }
}
