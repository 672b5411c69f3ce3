/*
 * Shows the export dialog, with the given view model as the binding source for its XAML.
 */
using System.Windows;
using SharedLibrary.Product.UI.ViewModels;

namespace SharedLibrary.Product.UI.Windows
{
    public partial class ExportWindow : Window
    {
        public ExportWindow(ExportWindowVm viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
