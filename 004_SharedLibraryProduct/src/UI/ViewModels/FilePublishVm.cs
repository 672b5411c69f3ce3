/*
 * Leaf node in a destination's publish tree, wrapping one PublishSummary so the tree and the
 * import flow can reach its file name and publish data.
 */
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using SharedLibrary.Product.Services.Clients;

namespace SharedLibrary.Product.UI.ViewModels
{
    public class FilePublishVm : PublishTreeItemVm
    {
        private readonly ILibraryClient _servicesProvider;
        private readonly PublishSummary _publishSummary;

        public FilePublishVm(ILibraryClient servicesProvider, Destination destination, PublishSummary publishSummary)
            : this(servicesProvider, destination, publishSummary, null)
        {
        }

        public FilePublishVm(ILibraryClient servicesProvider, Destination destination, PublishSummary publishSummary, PublishTreeItemVm parent)
            : base(destination, parent)
        {
            _servicesProvider = servicesProvider;
            _publishSummary = publishSummary;
            // The "2" prefix sorts files after folders, which use "1", when a parent orders its
            // children by SortingName.
            SortingName = "2" + FileName;
        }

        public PublishSummary PublishSummary
        {
            get { return _publishSummary; }
        }

        public string FileName
        {
            get { return _publishSummary.FileName; }
        }
    }
}
