// Replaces the Blend SDK interactions assembly (Microsoft.Expression.Interactions), which is not
// served: the state-changing action and the delegate command.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Microsoft.Expression.Interactivity.Core
{
    /// <summary>Goes to StateName in the visual state groups of the associated element.</summary>
    public class GoToStateAction : TriggerAction<FrameworkElement>
    {
        public string StateName { get; set; }

        protected override void Invoke(object parameter)
        {
            VisualStateManager.GoToElementState(AssociatedObject, StateName, true);
        }
    }

    public sealed class ActionCommand : ICommand
    {
        private readonly Action<object> _action;

        public ActionCommand(Action<object> action)
        {
            _action = action;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            _action(parameter);
        }
    }
}
