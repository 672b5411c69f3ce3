/*
 * Shows the share-location dialog, with the given view model as the data context for its XAML
 * bindings.
 */
using System.Windows;
using SharedLibrary.Product.UI.ViewModels;

namespace SharedLibrary.Product.UI.Windows
{
    public partial class ShareLocationWindow : Window
    {
        public ShareLocationWindow(ShareLocationWindowVm viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
