using System.Windows;
using ThirdPartyUI;

namespace ObsaDex.WPF
{
    /// <summary>
    /// The file name, folder and prompt settings of an upload; its commands come from the view
    /// model, which closes it.
    /// </summary>
    public partial class UploadSettingsDialog : Window
    {
        public UploadSettingsDialog(UploadSettingsVm viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
