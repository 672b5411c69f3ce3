using Identity.Product.UI.Interfaces;
using WPFCommonViewModel.ViewModel;

namespace Identity.Product.UI.ViewModel
{
   /// <summary>
   /// The signed-in account, as the window's Update hands it on.
   /// </summary>
   public class ProfileViewModel : ViewModelBase
   {
      public ProfileViewModel(IAccountController controller)
      {
      }

      public bool SignedIn { get; private set; }
      public string DisplayName { get; private set; }
      public string Email { get; private set; }
      public string PictureUrl { get; private set; }
      public string Key { get; private set; }

      public void Update(bool signedIn, string displayName, string email, string pictureUrl, string key)
      {
         SignedIn = signedIn;
         DisplayName = displayName;
         Email = email;
         PictureUrl = pictureUrl;
         Key = key;
         // An empty name tells bindings that every property changed.
         OnPropertyChanged(string.Empty);
      }
   }
}
