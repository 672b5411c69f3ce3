/*
 * Two imported COM interfaces. TerminateComponent receives a componentTerminateType reason.
 * SetComponentCategoryPreferences receives a SnagItOutputPreferences object, passed as a COM
 * interface pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace SNAGITLib
{
    [ComImport]
    [Guid("22526597-EF3E-4A41-875F-026F1CCBAC86")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IComponentTerminate
    {
        void TerminateComponent(componentTerminateType termType);
    }

    [ComImport]
    [Guid("4FF04FF7-C119-4BA9-980A-15E083E22642")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IComponentWantsCategoryPreferences
    {
        void SetComponentCategoryPreferences([In] [MarshalAs(UnmanagedType.Interface)] SnagItOutputPreferences pIComponentCategoryPreferences);
    }
}
