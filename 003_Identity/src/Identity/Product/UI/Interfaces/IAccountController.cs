/*
 * Defines what the sign-in UI asks of its host: content per ContentType, a help link per
 * AssistanceType, and actions such as purchase, registration, unlocking and sign-in.
 * SignInViewModel itself calls GetContent, GetHelpLink, UnlockProductFromKey, SignInToRetrieveKey,
 * both register methods, SubscribeNewsletter and TakeSurvey, and skips them when it has no
 * controller.
 */
using System;
using Identity.Product.UI.ViewModel;

namespace Identity.Product.UI.Interfaces
{
   public enum AssistanceType
   {
      EnteringKey,
      Uninstalling
   }

   /// <summary>
   /// SignInViewModel asks for Registration2 instead of Registration when ProductUnlockingEnabled
   /// is true.
   /// </summary>
   public enum ContentType
   {
      Welcome,
      ContinueTrial,
      EnterKey,
      Registration,
      Registration2,
      Expired,
      TrialEnded,
      Disconnected,
   }

   public interface IAccountController
   {
      ContentViewModel GetContent(ContentType contentType);
      Uri GetHelpLink(AssistanceType linkType);

      void PurchaseProduct();
      void RegisterProduct();
      void RegisterProduct2();
      void SubscribeNewsletter();
      void TakeSurvey();
      void ExtendTrial();
      void SignInToAccountAsync();
      bool SignOutOfAccount();

      /// <summary>
      /// Unlock this product using the product key.
      /// </summary>
      /// <param name="key">The product key.</param>
      /// <returns>True if success, false if not.</returns>
      bool UnlockProductFromKey(string key);

      void SignInToRetrieveKey();

      void ShowPurchaseHistory();
      void ShowAccountInformation();
      void GetFeedback();
      void BlockAutoStart();
   }
}
