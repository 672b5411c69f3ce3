namespace WPFCommonViewModel.ViewModel
{
   /// <summary>
   /// The shared library's view model base under the name the Identity view models use.
   /// </summary>
   public class ViewModelBase : SharedLibrary.Product.UI.ViewModels.ViewModelBase
   {
   }
}
