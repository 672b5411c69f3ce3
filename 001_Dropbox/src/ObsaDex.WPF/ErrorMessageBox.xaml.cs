using System.Windows;
using System.Windows.Controls;

namespace ObsaDex.WPF
{
    /// <summary>
    /// Which button closed the message box; ProgrammaticClose when it was closed without one.
    /// </summary>
    public enum ReturnType
    {
        Button1,
        Button2,
        Button3,
        Gear,
        ProgrammaticClose
    }

    /// <summary>
    /// A message box with a header, a body, an OK button (Button1) and up to two more buttons.
    /// </summary>
    public partial class ErrorMessageBox : Window
    {
        private ReturnType _result = ReturnType.ProgrammaticClose;

        private ErrorMessageBox(string title, string header, string body, string button2, string button3)
        {
            InitializeComponent();
            Title = title;
            Header.Text = header;
            Body.Text = body;
            Button1.Content = Dropbox.Properties.Resources.ButtonTextOk;
            SetButton(Button2, button2);
            SetButton(Button3, button3);
        }

        private static void SetButton(Button button, string text)
        {
            button.Content = text;
            button.Visibility = text == null ? Visibility.Collapsed : Visibility.Visible;
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            _result = sender == Button2 ? ReturnType.Button2 : sender == Button3 ? ReturnType.Button3 : ReturnType.Button1;
            Close();
        }

        public static ReturnType ShowMessageBox(string title, string header, string body, string button2 = null, string button3 = null)
        {
            var box = new ErrorMessageBox(title, header, body, button2, button3);
            box.ShowDialog();
            return box._result;
        }
    }
}
