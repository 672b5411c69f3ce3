using System;
using System.Runtime.InteropServices;

namespace SNAGITLib
{
    /// <summary>
    /// The host's handle for the loaded component; handed to InitializeComponent.
    /// </summary>
    [ComImport]
    [Guid("A78FD64A-A5CF-4F5A-A923-36AC4597CED3")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IComponent
    {
    }

    /// <summary>
    /// Called by the host first, with its ISnagIt object, on its UI thread.
    /// </summary>
    [ComImport]
    [Guid("9099ED71-8328-4663-8850-F4936AE0FF5B")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IComponentInitialize
    {
        void InitializeComponent([In] [MarshalAs(UnmanagedType.IUnknown)] object pExtensionHost, [In] [MarshalAs(UnmanagedType.Interface)] IComponent pComponent, componentInitializeType initType);
    }

    [ComImport]
    [Guid("865F6BDF-D8B2-49BA-9297-6F113BB84063")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOutput
    {
        void Output();
    }

    /// <summary>
    /// Extends IOutput; its members come after the base members in the vtable.
    /// </summary>
    [ComImport]
    [Guid("E6213E49-1F24-4F0F-B60D-26B1107AFA62")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOutput2 : IOutput
    {
        void CancelOutput();

        void ToasterClicked();
    }

    /// <summary>
    /// The menu is XML: menuitem elements with label and id, and menuseparator elements.
    /// </summary>
    [ComImport]
    [Guid("2BA1A683-D28A-4AC1-9741-1580F46A686A")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOutputMenu
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetOutputMenuData();

        void SelectOutputMenuItem([In] [MarshalAs(UnmanagedType.BStr)] string bstrID);
    }

    [ComImport]
    [Guid("BCE0F222-2DE9-4CD9-9973-1EFBA964ADC1")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPackageOptionsUI
    {
        void ShowPackageOptionsUI();
    }

    [ComImport]
    [Guid("23E2ED0F-36DF-49A7-9DC0-7FF8DBE0C3C9")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPackageSetup
    {
        void Install();

        void Uninstall();
    }
}
