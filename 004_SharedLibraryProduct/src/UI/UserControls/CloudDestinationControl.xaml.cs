/*
 * Code-behind for the cloud destination view; ViewModel casts DataContext, so a DataContext of any
 * other type throws on access.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;
using SharedLibrary.Product.UI.ViewModels;

namespace SharedLibrary.Product.UI.UserControls
{
    public partial class CloudDestinationControl : UserControl
    {
       public CloudDestinationControl()
        {
            InitializeComponent();
        }

        public CloudDestinationControlVm ViewModel
        {
            get { return (CloudDestinationControlVm)DataContext; }
        }
    }
}
