/*
 * Supplies the Dropbox folder tree to the browse UI from one shared instance.
 * AuthenticateIfNecessary binds it to a client. GetFullDriveHierarchy then loads the root's
 * folders synchronously and starts a background load for each child's subfolders. Background
 * results are posted to the instance's dispatcher, so the item collections change on that thread.
 * Selecting or expanding a folder loads one level further down, and CreateAndSelectObsaDexFolder
 * sets the default upload folder.
 */
using System.Collections.Generic;
using System.Linq;
using DropNet;
using DropNet.Models;
using ThirdPartyUI.Interfaces;
using ThirdPartyUI.ViewModels;

namespace Dropbox
{
    /// <summary>
    /// DispatcherObject captures the dispatcher of the thread that constructs the instance. That
    /// thread is the first caller of Instance.
    /// </summary>
    class DropboxFolderManager : System.Windows.Threading.DispatcherObject, IImportManager
    {
        private static DropboxFolderManager _instance;
        public static DropboxFolderManager Instance
        {
            get
            {
                // Created lazily on first access and then reused for every later client.
                return _instance ?? (_instance = new DropboxFolderManager());
            }
        }

        private DropboxFolderManager()
        {
        }

        private DropNetClient _client;
        /// <summary>
        /// Must be called before any tree or folder request, since they all use _client.
        /// </summary>
        public void Initialize(DropNetClient client)
        {
            _client = client;
        }

        /// <summary>
        /// The root's direct children come from a blocking request. If that request fails, a root
        /// with no children is returned.
        /// </summary>
        private DropboxFolder GetFolderHierarchy()
        {
            var rootFolder = new DropboxFolder(Properties.Resources.RootFolderName, "/");
            MetaData folderMetaData = null;
            var success = RequestManager.DoRequest(() =>
            {
                folderMetaData = _client.GetMetaData(rootFolder.FolderPath);
            });
            if (success)
            {
                rootFolder.LastModifiedDate = folderMetaData.ModifiedDate.ToString();
                foreach (var folder in folderMetaData.Contents.Where(DropboxItemIsValidFolder))
                {
                    var childFolder = new DropboxFolder(folder) { Parent = rootFolder };
                    childFolder.FolderSelected += OnFolderSelectedOrExpanded;
                    childFolder.FolderExpanded += OnFolderSelectedOrExpanded;
                    LoadChildItems(childFolder);
                    rootFolder.Items.Add(childFolder);
                }
            }
            return rootFolder;
        }

        /// <summary>
        /// Asynchronously loads the child items of the provided folder.
        /// </summary>
        /// <param name="folder"></param>
        private void LoadChildItems(DropboxFolder folder)
        {
            folder.IsLoadingChildren = true;
            // The placeholder item shows a loading entry until AddChildrenToFolder clears it.
            folder.Items.Add(new DropboxFolder(Properties.Resources.LoadingFoldersTempString, "") { IsLoadingPlaceholder = true, Type = ThirdPartyFolderViewModel.FileType.None});
            // The request runs on a thread-pool thread with the host UI culture applied.
            AsyncHelper.Invoke(() =>
            {
                MetaData folderMetaData = null;
                var success = RequestManager.DoRequest(() =>
                {
                    folderMetaData = _client.GetMetaData(folder.FolderPath);
                });
                // On failure nothing is posted, so the placeholder stays, IsLoadingChildren stays
                // true and ChildrenLoaded is not raised.
                if (success)
                {
                    folder.LastModifiedDate = folderMetaData.ModifiedDate.ToString();
                    // Children are added on the dispatcher thread, and the loading flag is cleared
                    // before listeners are told.
                    Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        AddChildrenToFolder(folder, folderMetaData);
                        folder.IsLoadingChildren = false;
                        folder.OnChildrenLoaded();
                    }));
                }
            });
        }

        /// <summary>
        /// Clears a folder's children, replacing them with the specified children.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="children"></param>
        private void AddChildrenToFolder(DropboxFolder parent, MetaData children)
        {
            // Clearing first removes the placeholder, and also any items left from an earlier
            // load.
            parent.Items.Clear();
            foreach (var folder in children.Contents.Where(DropboxItemIsValidFolder))
            {
                var childFolder = new DropboxFolder(folder) { Parent = parent };
                childFolder.FolderSelected += OnFolderSelectedOrExpanded;
                childFolder.FolderExpanded += OnFolderSelectedOrExpanded;
                parent.Items.Add(childFolder);
            }
        }

        /// <summary>
        /// Handles the issue that when a folder is selected in the tree view, its children may not yet be loaded.
        /// In that case, Listen for them to be loaded and then select the folder.
        /// </summary>
        private void OnFolderSelectedOrExpanded(object sender, System.EventArgs args)
        {
            var folder = sender as DropboxFolder;
            if (folder == null)
                return;
            // Unsubscribing first means each folder's next level is loaded only on its first
            // select or expand.
            folder.FolderSelected -= OnFolderSelectedOrExpanded;
            folder.FolderExpanded -= OnFolderSelectedOrExpanded;
            if (folder.IsLoadingChildren)
            {
                //If the children have not loaded, wait for them to load before selecting the folder.
                folder.ChildrenLoaded += (o, a) => HandleFolderSelection(folder);
            }
            else
                HandleFolderSelection(folder);
        }

        /// <summary>
        /// Loads the grandchildren one level ahead. For example, expanding A, whose children A1 and
        /// A2 are already loaded, starts loads for A1's and A2's children, so they can show their
        /// own subfolders.
        /// </summary>
        private void HandleFolderSelection(DropboxFolder folder)
        {
            //Expand child folders one level.
            var subFolders = folder.Items.ToList();
            subFolders.ForEach(item => LoadChildItems(item as DropboxFolder));
        }

        /// <summary>
        /// An existing /ObsaDex folder becomes the upload folder. If there is none, it is created
        /// only for a user who has not logged in before. Otherwise false is returned and the
        /// preferences are not changed.
        /// </summary>
        public bool CreateAndSelectObsaDexFolder()
        {
            var prefs = PreferencesManager.Preferences;
            try
            {
                MetaData obsaDexfolder = null;
                // Any exception while looking up or testing the folder goes to the catch block,
                // which applies the same create-or-fail rule.
                RequestManager.DoRequest(() =>
                {
                    obsaDexfolder = _client.GetMetaData("/" + CDropbox.ObsaDexFolderName);
                });
                if (DropboxItemIsValidFolder(obsaDexfolder))
                {
                    prefs.UploadFolderPath = obsaDexfolder.Path;
                }
                else
                {
                    if (!prefs.CurrentUserHasLoggedInBefore)      // don't automatically create a new ObsaDex folder if the user just logged in
                    {
                        if (!RequestManager.DoRequest(() =>
                        {
                            prefs.UploadFolderPath = _client.CreateFolder("/" + CDropbox.ObsaDexFolderName).Path;
                        }))
                            return false;
                    }
                    else
                        return false;
                }
            }
            catch (System.Exception)
            {
                if (!prefs.CurrentUserHasLoggedInBefore) // don't automatically create a new ObsaDex folder if the user just logged in & there's no ObsaDex folder
                {
                    if (!RequestManager.DoRequest(() =>
                    {
                        prefs.UploadFolderPath = _client.CreateFolder("/" + CDropbox.ObsaDexFolderName).Path;
                    }))
                        return false;
                }
                else
                    return false;
            }
            // Reached only when UploadFolderPath was set from the found or created folder.
            prefs.UploadFolderName = CDropbox.ObsaDexFolderName;
            return true;
        }

        private static bool DropboxItemIsValidFolder(MetaData item)
        {
            return !item.Is_Deleted && item.Is_Dir;
        }

        /// <summary>
        /// The browse UI gets a single root node that holds the whole tree.
        /// </summary>
        public List<ThirdPartyFolderViewModel> GetFullDriveHierarchy()
        {
            return new List<ThirdPartyFolderViewModel>() { GetFolderHierarchy() };
        }
    }
}
