using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels
{
    /// <summary>
    /// A destination in the manage list: shown and selectable, with no folder tree to load.
    /// </summary>
    public class StubCloudDestinationVm : CloudDestinationVm
    {
        private bool _isSelected;

        public StubCloudDestinationVm(Destination destination)
            : base(null, destination, null, null)
        {
        }

        public override bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
    }
}
