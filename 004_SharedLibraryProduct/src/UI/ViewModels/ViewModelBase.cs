/*
 * Base for these view models: derived setters pass the property name to OnPropertyChanged, which
 * raises PropertyChanged only when a handler is attached.
 */
using System.ComponentModel;

namespace SharedLibrary.Product.UI.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
