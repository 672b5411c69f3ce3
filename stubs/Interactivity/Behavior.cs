// Replaces the Blend SDK interactivity assembly (System.Windows.Interactivity), which is not
// served: a behavior attached to an element through Interaction.Behaviors.
namespace System.Windows.Interactivity
{
    /// <summary>
    /// What behaviors, triggers and actions share: the element they are attached to.
    /// </summary>
    public abstract class AttachedObjectBase : Freezable, IAttachedObject
    {
        internal AttachedObjectBase()
        {
        }

        protected DependencyObject AssociatedObject { get; private set; }

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            AttachParts(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AttachParts(null);
            AssociatedObject = null;
        }

        /// <summary>Attaches what the object holds to the element, or detaches it for null.</summary>
        internal virtual void AttachParts(DependencyObject dependencyObject)
        {
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior : AttachedObjectBase
    {
        internal Behavior()
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
