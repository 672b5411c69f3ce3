/*
 * COM package-setup object whose Install and Uninstall hooks are empty, so installing or removing
 * the package runs no extra steps.
 */
using System;
using System.Runtime.InteropServices;
using SNAGITLib;

namespace Dropbox
{
    [ComVisible(true)]
    [Guid("22756E83-8EBC-4B16-A4A4-0AA73BE497B1")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CPackage : MarshalByRefObject, IPackageSetup
    {
        #region ISnagItCOM Methods

        [ComVisible(true)]
        public void Install()
        {
        }

        [ComVisible(true)]
        public void Uninstall()
        {
        }
        #endregion

    }
}
