using System.Globalization;
using System.Resources;

namespace Identity.Product.UI.Resources
{
   /// <summary>
   /// The strings of Resources.resx.
   /// </summary>
   public class Resources
   {
      private static ResourceManager _resourceManager;

      public static ResourceManager ResourceManager
      {
         get { return _resourceManager ?? (_resourceManager = new ResourceManager("Identity.Product.UI.Resources.Resources", typeof(Resources).Assembly)); }
      }

      public static CultureInfo Culture { get; set; }

      public static string KeyEntryAssistanceLink
      {
         get { return ResourceManager.GetString("KeyEntryAssistanceLink", Culture); }
      }

      public static string UninstallAssistanceLink
      {
         get { return ResourceManager.GetString("UninstallAssistanceLink", Culture); }
      }

      public static string NoSoftwareKeyText
      {
         get { return ResourceManager.GetString("NoSoftwareKeyText", Culture); }
      }

      public static string UnlockProductLink
      {
         get { return ResourceManager.GetString("UnlockProductLink", Culture); }
      }

      public static string TemporaryTestString
      {
         get { return ResourceManager.GetString("TemporaryTestString", Culture); }
      }
   }
}
