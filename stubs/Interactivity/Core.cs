// Replaces the Blend SDK interactions assembly (Microsoft.Expression.Interactions), which is not
// served: the state-changing action and the delegate command.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Microsoft.Expression.Interactivity.Core
{
    /// <summary>
    /// Goes to StateName in the visual state groups of the associated element or of its nearest
    /// ancestor that has any; through the control when those groups sit in a control's template.
    /// </summary>
    public class GoToStateAction : TriggerAction<FrameworkElement>
    {
        public string StateName { get; set; }

        protected override void Invoke(object parameter)
        {
            var element = AssociatedObject;
            while (element != null && VisualStateManager.GetVisualStateGroups(element).Count == 0)
            {
                element = (element.Parent ?? VisualTreeHelper.GetParent(element)) as FrameworkElement;
            }

            if (element == null || string.IsNullOrEmpty(StateName))
            {
                return;
            }

            var control = element.TemplatedParent as Control;
            if (control != null)
            {
                VisualStateManager.GoToState(control, StateName, true);
            }
            else
            {
                VisualStateManager.GoToElementState(element, StateName, true);
            }
        }
    }

    public sealed class ActionCommand : ICommand
    {
        private readonly Action<object> _action;

        public ActionCommand(Action action) : this(parameter => action())
        {
        }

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
