using System;
using SharedLibrary.Product.UI.ViewModels;

namespace WPFCommonViewModel.ViewModel
{
   /// <summary>
   /// The shared library's RelayCommand over an object parameter, under the name the Identity view
   /// models use.
   /// </summary>
   public class DelegateCommand : RelayCommand<object>
   {
      public DelegateCommand(Action<object> execute) : base(execute)
      {
      }
   }
}
