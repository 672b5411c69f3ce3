using System.Collections.Generic;
using ThirdPartyUI.ViewModels;

namespace ThirdPartyUI.Interfaces
{
    /// <summary>
    /// Gives the file dialog the drive's folder tree, its roots first.
    /// </summary>
    public interface IImportManager
    {
        List<ThirdPartyFolderViewModel> GetFullDriveHierarchy();
    }
}
