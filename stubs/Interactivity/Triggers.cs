// Replaces the Blend SDK interactivity assembly (System.Windows.Interactivity), which is not
// served: triggers attached through Interaction.Triggers, and the actions they invoke.
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows.Interactivity
{
    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachedObjectBase
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        internal TriggerBase()
        {
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        internal override void AttachParts(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                Actions.Detach();
            }
            else
            {
                Actions.Attach(dependencyObject);
            }
        }

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions)
            {
                action.CallInvoke(parameter);
            }
        }
    }

    /// <summary>
    /// Invokes its actions each time the event named EventName is raised on SourceObject, or on
    /// the associated object when SourceObject has no value set at all.
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty SourceObjectProperty = DependencyProperty.Register("SourceObject", typeof(object), typeof(EventTrigger), new PropertyMetadata(null, (d, e) => ((EventTrigger)d).HookEvent()));

        private static readonly MethodInfo OnEventMethod = typeof(EventTrigger).GetMethod("OnEvent", BindingFlags.NonPublic | BindingFlags.Instance);

        private string _eventName;
        private object _hookedSource;
        private EventInfo _hookedEvent;
        private Delegate _handler;

        public object SourceObject
        {
            get { return GetValue(SourceObjectProperty); }
            set { SetValue(SourceObjectProperty, value); }
        }

        /// <summary>
        /// Here EventName is a plain property with no default, so no event is hooked until it is
        /// set. In the Blend SDK it is a dependency property that defaults to Loaded.
        /// </summary>
        public string EventName
        {
            get
            {
                return _eventName;
            }

            set
            {
                _eventName = value;
                HookEvent();
            }
        }

        protected override void OnAttached()
        {
            HookEvent();
        }

        protected override void OnDetaching()
        {
            UnhookEvent();
        }

        private void HookEvent()
        {
            UnhookEvent();
            // A SourceObject binding still pending gives null: the change callback hooks it later.
            var source = ReadLocalValue(SourceObjectProperty) == DependencyProperty.UnsetValue ? AssociatedObject : SourceObject;
            if (source == null || AssociatedObject == null || string.IsNullOrEmpty(EventName))
            {
                return;
            }

            var eventInfo = source.GetType().GetEvent(EventName);
            if (eventInfo == null)
            {
                throw new ArgumentException(string.Format("{0} has no event {1}.", source.GetType().Name, EventName));
            }

            _handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, OnEventMethod);
            eventInfo.AddEventHandler(source, _handler);
            _hookedSource = source;
            _hookedEvent = eventInfo;
        }

        private void UnhookEvent()
        {
            if (_hookedEvent != null)
            {
                _hookedEvent.RemoveEventHandler(_hookedSource, _handler);
            }

            _hookedSource = null;
            _hookedEvent = null;
            _handler = null;
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }
    }

    public abstract class TriggerAction : AttachedObjectBase
    {
        internal TriggerAction()
        {
        }

        protected abstract void Invoke(object parameter);

        /// <summary>
        /// The action is invoked unconditionally here. The Blend SDK's CallInvoke skips an action
        /// whose IsEnabled is false.
        /// </summary>
        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
