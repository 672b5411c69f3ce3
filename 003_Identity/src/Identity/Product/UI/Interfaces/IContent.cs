using System.Windows.Media;

namespace Identity.Product.UI.Interfaces
{
   /// <summary>
   ///   This interface contains the data to place into Onboard.  It contains a Headline, BodyText, and an Image which can be rendered.
   /// 
   ///   IContent is an interface provided because the underlying type might change, and
   ///   things like unit tests and design-time data might want to implement it too.
   /// </summary>
   public interface IContent
   {
      /// <summary>
      ///   The text placed in the header of the Onboard dialog.
      /// </summary>
      string Headline { get; set; }

      /// <summary>
      ///   Blurb which explains the nature of the dialog.
      /// </summary>
      string BodyText { get; set; }

      /// <summary>
      ///   Image which shows the message to the user.
      /// </summary>
      ImageSource Image { get; set; }
   }
}
