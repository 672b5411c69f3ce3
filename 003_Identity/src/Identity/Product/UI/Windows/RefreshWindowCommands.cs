/*
 * Holds one routed command with empty display text, owned by this static class.
 */
using System.Windows.Input;

namespace Identity.Product.UI.Windows
{
    public static class RefreshWindowCommands
    {
        public static readonly ICommand NullCommand = new RoutedUICommand( string.Empty, "nullcmd", typeof( RefreshWindowCommands ) );
    }
}
