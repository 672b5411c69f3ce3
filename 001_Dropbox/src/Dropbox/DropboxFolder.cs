/*
 * Folder node for the Dropbox browse tree, built from API metadata or from a name and path. It
 * records whether its children are still loading and raises ChildrenLoaded once they have been
 * added.
 */
using System;
using DropNet.Models;
using ThirdPartyUI.ViewModels;

namespace Dropbox
{
    class DropboxFolder : ThirdPartyFolderViewModel
    {
        public DropboxFolder(MetaData metaData)
            :base(metaData.Name, metaData.Path, FileType.Folder)
        {
        }

        public DropboxFolder(string name, string path)
            :base(name, path, FileType.Folder)
        {
        }

        public string FolderPath { get { return Id; } }
        public bool IsLoadingChildren { get; set; }

        public event EventHandler ChildrenLoaded;
        public void OnChildrenLoaded()
        {
            if (ChildrenLoaded != null)
                ChildrenLoaded(this, new EventArgs());
        }
    }
}
