/*
 * Internal defaults for the sign-in window: its starting size in pixels, which SignInViewModel
 * copies into WindowWidth and WindowHeight, and pack URIs of images in the UI resource assembly.
 */
namespace Identity.Product.UI.Impl
{
   static class Constants
   {
      /// <summary>
      /// Initial window size in pixels.
      /// </summary>
      public const int DefaultSignInWindowWidth = 430;
      public const int DefaultSignInWindowHeight = 530;

      public const string DisconnectedImageUrl = "pack://application:,,,/Identity-UI-Res-Win;component/Images/disconnected.png";
      public const string ObsaDexImageUrl = "pack://application:,,,/Identity-UI-Res-Win;component/Images/obsadex.png";
      public const string UserImageUrl = "pack://application:,,,/Identity-UI-Res-Win;component/Images/user.png";
   }
}
