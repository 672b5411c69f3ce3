/*
 * Holds the trial's expiry flag, length, days left and whether it is extended for binding. Each
 * setter raises a change notice under its own property name, even when the value is unchanged, so
 * bound views refresh on every assignment.
 */
using Identity.Product.UI.Interfaces;
using WPFCommonViewModel.ViewModel;

namespace Identity.Product.UI.ViewModel
{
   /// <summary>
   /// The trial's state, as the window's Update and UpdateTrial hand it on.
   /// </summary>
   public class PurchaseViewModel : ViewModelBase
   {
      private bool _trialExpired;
      private int _trialLength;
      private int _daysRemaining;
      private bool _isExtendedTrial;

      public PurchaseViewModel(IAccountController controller)
      {
      }

      public bool TrialExpired
      {
         get { return _trialExpired; }
         set
         {
            _trialExpired = value;
            OnPropertyChanged("TrialExpired");
         }
      }

      public int TrialLength
      {
         get { return _trialLength; }
         set
         {
            _trialLength = value;
            OnPropertyChanged("TrialLength");
         }
      }

      /// <summary>
      /// Nothing here bounds this by TrialLength or ties it to TrialExpired; any int, negative
      /// included, is stored as given.
      /// </summary>
      public int DaysRemaining
      {
         get { return _daysRemaining; }
         set
         {
            _daysRemaining = value;
            OnPropertyChanged("DaysRemaining");
         }
      }

      public bool IsExtendedTrial
      {
         get { return _isExtendedTrial; }
         set
         {
            _isExtendedTrial = value;
            OnPropertyChanged("IsExtendedTrial");
         }
      }
   }
}
