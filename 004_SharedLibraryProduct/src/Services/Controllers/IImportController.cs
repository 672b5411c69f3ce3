namespace SharedLibrary.Product.Services.Controllers
{
    using System;
    using System.Windows;
    using SharedLibrary.Product.UI.Interfaces;

    /// <summary>Imports a file the user picks in a cloud destination.</summary>
    public interface IImportController
    {
        bool ImportFile(Window parentWindow, IImportProductCallback importProductCallback);

        bool ImportFile(IntPtr parentHandle, IImportProductCallback importProductCallback);

        void CancelImport();
    }
}
