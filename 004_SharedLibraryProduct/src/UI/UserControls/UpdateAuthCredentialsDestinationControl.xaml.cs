/*
 * Code-behind for the credentials update view; ViewModel casts DataContext, so a DataContext of
 * any other type throws InvalidCastException on access.
 */
using System.Windows.Controls;
using SharedLibrary.Product.UI.ViewModels;

namespace SharedLibrary.Product.UI.UserControls
{
    public partial class UpdateAuthCredentialsDestinationControl : UserControl
    {
        public UpdateAuthCredentialsDestinationControl()
        {
             InitializeComponent();
        }

        public UpdateAuthCredentialsDestinationControlVm ViewModel
        {
            get { return (UpdateAuthCredentialsDestinationControlVm)DataContext; }
        }
    }
}
