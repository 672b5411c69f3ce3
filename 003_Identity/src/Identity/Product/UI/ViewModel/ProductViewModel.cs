/*
 * Exposes a product name for binding and a buy command that hands the purchase to the account
 * controller. The command is built on first read and the same instance is returned after that.
 */
using System.Windows.Input;
using Identity.Product.UI.Interfaces;
using WPFCommonViewModel.ViewModel;

namespace Identity.Product.UI.ViewModel
{
   public class ProductViewModel : ViewModelBase
   {
      private readonly IAccountController _controller;
      private string _productName;
      private ICommand _buyCommand;

      public ProductViewModel(IAccountController controller)
      {
         _controller = controller;
      }

      public string ProductName
      {
         get { return _productName; }
         set
         {
            _productName = value;
            OnPropertyChanged("ProductName");
         }
      }

      public ICommand BuyCommand
      {
         get
         {
            // A controller passed in as null makes the command do nothing instead of throwing.
            return _buyCommand ?? (_buyCommand = new DelegateCommand(o =>
            {
               if (_controller != null)
               {
                  _controller.PurchaseProduct();
               }
            }));
         }
      }
   }
}
