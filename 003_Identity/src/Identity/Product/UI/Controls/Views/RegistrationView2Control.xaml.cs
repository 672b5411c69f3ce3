/*
 * Code-behind for a WPF view whose constructor just builds the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Identity.Product.UI.Controls.Views;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for RegistrationView2Control.xaml
    /// </summary>
    public partial class RegistrationView2Control
    {
        public RegistrationView2Control()
        { 
            // Fields for named XAML elements stay null until this call runs.
            InitializeComponent(); 
        }
    }
}
