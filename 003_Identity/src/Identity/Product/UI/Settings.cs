namespace Identity.Product.UI
{
   public static class Settings
   {
      /// <summary>
      /// Set by the product when it can be unlocked with a key; the registration view then becomes
      /// the Registration2 view.
      /// </summary>
      public static bool ProductUnlockingEnabled { get; set; }
   }
}
