namespace SharedLibrary.Product.UI.Interfaces
{
    using System.Collections.Generic;
    using System.Windows.Media;

    /// <summary>How a product wants the library's dialogs: language, colours, progress windows, file types.</summary>
    public interface IUiConfiguration
    {
        bool ShowProgressWindows { get; }

        /// <summary>A culture name such as "en-US"; null or empty keeps the current one.</summary>
        string LanguageCode { get; }

        IProductConfiguration ProductConfiguration { get; }

        Color HeaderColor { get; }

        /// <summary>Extensions such as ".mp4" that the import tree shows; null or empty shows every file.</summary>
        List<string> FileExtensionFilters { get; }
    }

    public interface IProductConfiguration
    {
        /// <summary>The name of the cloud server the product uses; appSettings "SharedLibrary.Server.{name}" holds its address.</summary>
        string TargetServer { get; }
    }
}
