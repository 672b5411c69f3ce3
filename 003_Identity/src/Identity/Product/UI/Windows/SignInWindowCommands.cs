/*
 * Declares the routed commands the sign-in window works with: back, cancel, cancel-enter-key,
 * close, internal anchor, and prior view. Each has empty display text and is owned by this class.
 * The window's code also runs some of them directly, such as CancelCommand on Escape and
 * PriorViewCommand from the back handler.
 */
using System.Windows.Input;

namespace Identity.Product.UI.Windows
{
    public static class SignInWindowCommands
    {
        public static readonly ICommand BackCommand = new RoutedUICommand( string.Empty, "backcmd", typeof(SignInWindowCommands) );
        public static readonly ICommand CancelCommand = new RoutedUICommand( string.Empty, "cancelcmd", typeof(SignInWindowCommands) );
        public static readonly ICommand CancelEnterKeyCommand = new RoutedUICommand( string.Empty, "cancelkeycmd", typeof(SignInWindowCommands) );
        public static readonly ICommand CloseCommand = new RoutedUICommand( string.Empty, "closecmd", typeof(SignInWindowCommands) );
        public static readonly ICommand InternalAnchorCommand = new RoutedUICommand( string.Empty, "anchorcmd", typeof(SignInWindowCommands) );
        public static readonly ICommand PriorViewCommand = new RoutedUICommand( string.Empty, "priorcmd", typeof(SignInWindowCommands) );
    }
}
