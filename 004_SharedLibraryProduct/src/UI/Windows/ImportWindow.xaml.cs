/*
 * Shows the import dialog, with the given view model as the binding source for its XAML.
 */
using System.Windows;
using SharedLibrary.Product.UI.ViewModels;

namespace SharedLibrary.Product.UI.Windows
{
    public partial class ImportWindow : Window
    {
        public ImportWindow(ImportWindowVm viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
