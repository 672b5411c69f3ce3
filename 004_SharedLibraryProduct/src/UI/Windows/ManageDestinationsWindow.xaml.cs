/*
 * Shows the destination-management dialog, binding its XAML to the given view model once its
 * components are initialized.
 */
using System.Windows;
using SharedLibrary.Product.UI.ViewModels;

namespace SharedLibrary.Product.UI.Windows
{
    public partial class ManageDestinationsWindow : Window
    {
        public ManageDestinationsWindow(ManageDestinationsWindowVm viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
