using System.Windows.Media;
using Identity.Product.UI.Interfaces;
using WPFCommonViewModel.ViewModel;

namespace Identity.Product.UI.ViewModel
{
   /// <summary>
   /// The content of one view, as the controller supplies it.
   /// </summary>
   public class ContentViewModel : ViewModelBase, IContent
   {
      private string _headline;
      private string _bodyText;
      private ImageSource _image;
      /// <summary>
      /// Starts true, so the image shows until the controller turns it off.
      /// </summary>
      private bool _displayImage = true;

      public string Headline
      {
         get { return _headline; }
         set
         {
            _headline = value;
            // Each setter notifies under its property's name as a string, so renaming a property
            // means renaming the string too.
            OnPropertyChanged("Headline");
         }
      }

      public string BodyText
      {
         get { return _bodyText; }
         set
         {
            _bodyText = value;
            OnPropertyChanged("BodyText");
         }
      }

      public ImageSource Image
      {
         get { return _image; }
         set
         {
            _image = value;
            OnPropertyChanged("Image");
         }
      }

      public bool DisplayImage
      {
         get { return _displayImage; }
         set
         {
            _displayImage = value;
            OnPropertyChanged("DisplayImage");
         }
      }
   }
}
