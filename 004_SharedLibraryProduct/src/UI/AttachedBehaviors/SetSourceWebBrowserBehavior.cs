namespace SharedLibrary.Product.UI.AttachedBehaviors
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;

    /// <summary>
    /// Copies SourceUri into the browser's Source once, on Loaded, because WebBrowser.Source is not
    /// a bindable dependency property.
    /// </summary>
    public class SetSourceWebBrowserBehavior : Behavior<WebBrowser>
    {
        public static readonly DependencyProperty SourceUriProperty = DependencyProperty.Register("SourceUri", typeof(Uri), typeof(SetSourceWebBrowserBehavior), new PropertyMetadata(null));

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

            // Later changes to SourceUri are not pushed to the browser, since this runs only on
            // Loaded.
            webBrowser.Source = SourceUri;
        }
    }
}
