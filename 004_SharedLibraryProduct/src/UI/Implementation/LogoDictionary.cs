namespace SharedLibrary.Product.UI.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>The cloud places' logos, by place name, for the product to show.</summary>
    public static class LogoDictionary
    {
        private static readonly Dictionary<string, ImageSource> Logos = new Dictionary<string, ImageSource>();

        /// <summary>A later logo under the same name replaces the earlier one.</summary>
        public static void AddLogoFromUri(string name, Uri logoUri)
        {
            Logos[name] = new BitmapImage(logoUri);
        }
    }
}
