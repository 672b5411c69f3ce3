/*
 * Attached to an ItemsControl, scrolls the last item into view whenever the control's item
 * collection changes. It subscribes to the collection's change notification while attached and
 * unsubscribes on detach.
 */
namespace SharedLibrary.Product.UI.AttachedBehaviors
{
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;

    public class ScrollNewItemIntoViewWhenAddedBehavior : Behavior<ItemsControl>
    {
        protected override void OnAttached()
        {
            ((INotifyCollectionChanged)base.AssociatedObject.Items).CollectionChanged += OnCollectionChanged;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            ((INotifyCollectionChanged)base.AssociatedObject.Items).CollectionChanged -= OnCollectionChanged;
            base.OnDetaching();
        }

        /// <summary>
        /// Reacts to every kind of change, including removals and resets, and always targets the
        /// last item. An item whose container has not been generated, for example under
        /// virtualization, yields null and nothing happens.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            var itemCollection = sender as ItemCollection;
            if (itemCollection == null || itemCollection.IsEmpty)
            {
                return;
            }

            var newItem = itemCollection[itemCollection.Count - 1];

            var container = base.AssociatedObject.ItemContainerGenerator.ContainerFromItem(newItem) as FrameworkElement;
            if (container == null)
            {
                return;
            }

            container.BringIntoView();
        }
    }
}
