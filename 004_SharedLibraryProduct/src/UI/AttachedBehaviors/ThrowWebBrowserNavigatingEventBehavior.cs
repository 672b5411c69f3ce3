/*
 * Reports a WebBrowser's navigations outward: on each Navigating event it writes the target Uri
 * into the TargetUri property, and the navigation itself goes ahead.
 */
namespace SharedLibrary.Product.UI.AttachedBehaviors
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;
    using System.Windows.Navigation;

    public class ThrowWebBrowserNavigatingEventBehavior : Behavior<WebBrowser>
    {
        /// <summary>
        /// Plain PropertyMetadata does not bind two-way by default, so a binding needs Mode=TwoWay
        /// for the Uri to reach its source.
        /// </summary>
        public static readonly DependencyProperty TargetUriProperty = DependencyProperty.Register("TargetUri", typeof(Uri), typeof(ThrowWebBrowserNavigatingEventBehavior), new PropertyMetadata(null));

        public Uri TargetUri
        {
            get
            {
                return (Uri)GetValue(TargetUriProperty);
            }

            set
            {
                SetValue(TargetUriProperty, value);
            }
        }

        protected override void OnAttached()
        {
            base.AssociatedObject.Navigating += OnNavigating;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.Navigating -= OnNavigating;
            base.OnDetaching();
        }

        private void OnNavigating(object sender, NavigatingCancelEventArgs eventArgs)
        {
            // Raised before the new page loads, whether navigation came from a Source change or
            // from a link.
            TargetUri = eventArgs.Uri;
        }
    }
}
