/*
 * Shows the progress dialog; the given view model becomes the data context its XAML binds to.
 */
using System.Windows;
using SharedLibrary.Product.UI.ViewModels;

namespace SharedLibrary.Product.UI.Windows
{
    public partial class ProgressWindow : Window
    {
        public ProgressWindow(ProgressWindowVm viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
