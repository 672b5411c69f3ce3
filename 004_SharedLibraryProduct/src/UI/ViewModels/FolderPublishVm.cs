/*
 * Folder node in a destination's publish tree that loads its contents from the library client only
 * when first expanded. A null placeholder child keeps the node expandable until then. Loaded
 * children are folders plus files that pass the configured extension filters, added with folders
 * first and each group in name order.
 */
using System;
using System.Linq;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Interfaces;

namespace SharedLibrary.Product.UI.ViewModels
{
    public class FolderPublishVm : PublishTreeItemVm
    {
        private readonly ILibraryClient _servicesProvider;
        private readonly PublishSummary _publishSummary;
        private readonly IUiConfiguration _uiConfiguration;

        public FolderPublishVm(ILibraryClient servicesProvider, Destination destination, PublishSummary publishSummary, PublishTreeItemVm parent, IUiConfiguration uiConfiguration)
            : base(destination, parent)
        {
            _servicesProvider = servicesProvider;
            _publishSummary = publishSummary;
            _uiConfiguration = uiConfiguration;
            SortingName = "1" + PublishSummaryTitle;
            // Placeholder that makes the node expandable; the base IsExpanded setter swaps it for
            // real children.
            Children.Add(DummyChild);
        }

        public PublishSummary PublishSummary
        {
            get { return _publishSummary; }
        }


        public string PublishSummaryTitle
        {
            get { return _publishSummary.Title; }
        }

        /// <summary>
        /// Collapses and deselects the node, then restores the placeholder alone, so the next
        /// expansion fetches the contents again.
        /// </summary>
        public override void ClearChildrenAndReset()
        {
            IsSelected = false;
            IsExpanded = false;
            Children.Clear();
            Children.Add(DummyChild);
        }

        /// <summary>
        /// Runs after the base class has removed the placeholder, so Children is empty and the
        /// sorted results are appended.
        /// </summary>
        protected override void LoadChildren()
        {
            var fileExtensionList = _uiConfiguration.FileExtensionFilters;

            var childrenList = new System.Collections.Generic.List<PublishTreeItemVm>();

            foreach (var child in _servicesProvider.ListNestedPublishes(Destination, _publishSummary).Publishes)
            {
                // Subfolders are always kept. Files are filtered only when the filter list is
                // non-null and non-empty; then a file stays if its name ends with any filter,
                // ignoring case. For example, ".PDF" matches "report.pdf".
                if (child.PublishType == PublishType.Folder)
                {
                    childrenList.Add(new FolderPublishVm(_servicesProvider, Destination, child, this, _uiConfiguration));
                }
                else if (fileExtensionList != null
                      && fileExtensionList.Count > 0)
                {
                    if (fileExtensionList.Any(filter => child.FileName.EndsWith(filter, true, System.Globalization.CultureInfo.CurrentUICulture)))
                    {
                        childrenList.Add(new FilePublishVm(_servicesProvider, Destination, child, this));
                    }
                }
                else
                {
                    childrenList.Add(new FilePublishVm(_servicesProvider, Destination, child, this));
                }
            }

            // Sorting by SortingName puts every "1"-prefixed folder before every "2"-prefixed
            // file, each group ordered by name.
            foreach (var childVm in childrenList.OrderBy(x => x.SortingName))
            {
                Children.Add(childVm);
            }
        }
    }
}
