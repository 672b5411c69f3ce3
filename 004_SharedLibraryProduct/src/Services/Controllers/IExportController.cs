namespace SharedLibrary.Product.Services.Controllers
{
    using System;
    using System.Windows;
    using SharedLibrary.Product.UI.Interfaces;

    /// <summary>Exports a product's file to a cloud destination the user picks.</summary>
    public interface IExportController
    {
        bool ExportFile(Window parentWindow, string fileToExport, IExportProductCallback exportProductCallback);

        bool ExportFile(IntPtr parentHandle, string fileToExport, IExportProductCallback exportProductCallback);

        bool CancelExport();
    }
}
