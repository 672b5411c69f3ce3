/*
 * Lets a view model choose the page a WebBrowser shows through SourceUri. Values set before the
 * browser has loaded are not applied at once; the Loaded handler later applies whatever SourceUri
 * holds then.
 */
namespace SharedLibrary.Product.UI.AttachedBehaviors
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;

    /// <summary>
    /// Copies SourceUri into the browser's Source on Loaded and on each later change, because
    /// WebBrowser.Source is not a bindable dependency property.
    /// </summary>
    public class SetSourceWebBrowserBehavior : Behavior<WebBrowser>
    {
        /// <summary>
        /// Registered with a change callback, so each new value is pushed to the browser once it
        /// has loaded.
        /// </summary>
        public static readonly DependencyProperty SourceUriProperty = DependencyProperty.Register("SourceUri", typeof(Uri), typeof(SetSourceWebBrowserBehavior), new PropertyMetadata(null, OnSourceUriChanged));

        public Uri SourceUri
        {
            get
            {
                return (Uri)GetValue(SourceUriProperty);
            }

            set
            {
                SetValue(SourceUriProperty, value);
            }
        }

        protected override void OnAttached()
        {
            base.AssociatedObject.Loaded += OnLoadComplete;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.Loaded -= OnLoadComplete;
            base.OnDetaching();
        }

        private void OnLoadComplete(object sender, RoutedEventArgs eventArgs)
        {
            var webBrowser = sender as WebBrowser;
            if (webBrowser == null)
            {
                return;
            }

            // Loaded can be raised again when the browser is removed and re-added, which reapplies
            // the current SourceUri.
            webBrowser.Source = SourceUri;
        }

        private static void OnSourceUriChanged(DependencyObject behavior, DependencyPropertyChangedEventArgs eventArgs)
        {
            var webBrowser = ((SetSourceWebBrowserBehavior)behavior).AssociatedObject;
            // Skipped while the behavior is not attached or the browser has not loaded; in the
            // second case OnLoadComplete applies the value later.
            if (webBrowser != null && webBrowser.IsLoaded)
            {
                webBrowser.Source = (Uri)eventArgs.NewValue;
            }
        }
    }
}
