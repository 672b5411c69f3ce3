/*
 * Code-behind for the new destination view; ViewModel casts DataContext, so a DataContext of any
 * other type throws on access.
 */
using System.Windows;
using System.Windows.Controls;
using SharedLibrary.Product.UI.ViewModels;

namespace SharedLibrary.Product.UI.UserControls
{
    public partial class NewDestinationControl : UserControl
    {
        
        public NewDestinationControl()
        {
            InitializeComponent();
        }

        public NewDestinationControlVm ViewModel
        {
            get { return (NewDestinationControlVm)DataContext; }
        }
    }
}
