using System;
using System.Runtime.InteropServices;

namespace SNAGITLib
{
    /// <summary>
    /// Extends ISnagIt; its members come after the base members in the vtable.
    /// </summary>
    [ComImport]
    [Guid("E9B3D4D9-1A88-4D6E-876B-395C20DB1643")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISnagIt2 : ISnagIt
    {
        /// <summary>
        /// True when the output was started from the host's editor.
        /// </summary>
        bool IsFromEditor
        {
            get;
        }
    }

    [ComImport]
    [Guid("1461A60B-E6D2-48E0-8920-A8AA8C2864D5")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISnagItDocument
    {
        snagDocumentType DocumentType
        {
            get;
        }
    }

    [ComImport]
    [Guid("26A3ACA4-DC34-430C-860D-C9C6E99DE06C")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISnagItImageDocument : ISnagItDocument
    {
    }

    /// <summary>
    /// Saves the image in the given type to the path.
    /// </summary>
    [ComImport]
    [Guid("97B40881-7292-4574-96A2-785550AA3EB1")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISnagItImageDocumentSave
    {
        void SaveToFile([In] [Out] [MarshalAs(UnmanagedType.BStr)] ref string bstrPath, snagImageFileType fileType, [In] [MarshalAs(UnmanagedType.Interface)] ISnagItImageFileTypeOptions pOptions);
    }

    /// <summary>
    /// GetFile gives the path of the video file, which stays the host's.
    /// </summary>
    [ComImport]
    [Guid("B8EDDE2F-E3C7-4CC4-8933-8012262A8955")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISnagItVideoDocument : ISnagItDocument
    {
        void GetFile([In] [Out] [MarshalAs(UnmanagedType.BStr)] ref string bstrPath, snagVideoFileType fileType, [In] [MarshalAs(UnmanagedType.IUnknown)] object pOptions);
    }

    [ComImport]
    [Guid("BD00FABE-F09B-432A-845F-379D5F8B1FCE")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISnagItOutputOptions
    {
    }

    [ComImport]
    [Guid("43118038-4C70-479E-AAEB-1642A239CE0B")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISnagItImageFileTypeOptions
    {
    }

    /// <summary>
    /// Tells the host that the output goes on after the call returns, and when it has finished.
    /// </summary>
    [ComImport]
    [Guid("E3800C14-D886-44D0-B29D-1DDF3B584699")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISnagItAsyncOutput
    {
        void StartAsyncOutput();

        void FinishAsyncOutput(bool success);
    }

    /// <summary>
    /// The host's progress display and toaster; strings are passed by ref as BSTRs.
    /// </summary>
    [ComImport]
    [Guid("2EB8DEFC-3393-419B-BA1E-48E85FBCC479")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISnagitStatusReporterOutput
    {
        void StartOutputProgress(bool showProgress, bool canCancel);

        void ReportOutputProgress(int percent);

        void FinishOutputProgress(bool success, [In] [Out] [MarshalAs(UnmanagedType.BStr)] ref string outputLink);

        void ShowToaster([In] [Out] [MarshalAs(UnmanagedType.BStr)] ref string title, [In] [Out] [MarshalAs(UnmanagedType.BStr)] ref string message, [In] [Out] [MarshalAs(UnmanagedType.BStr)] ref string iconPath, bool clickable, [In] [Out] [MarshalAs(UnmanagedType.BStr)] ref string link);
    }

    /// <summary>
    /// The host's folders for this package: where it is installed and where it keeps preferences.
    /// </summary>
    [ComImport]
    [Guid("8972E2F0-EC57-4797-9E13-4A03AB8DE7F0")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface SnagItOutputPreferences
    {
        string PackageDir
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string PreferencesDir
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
