/*
 * Combines several bound values into one boolean for a WPF multi-binding, and converts one way
 * only.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace WPFCommonControls.Converters
{
   /// <summary>
   /// True when every bound value is true.
   /// </summary>
   public class BoolAndConverter : IMultiValueConverter
   {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         // Any non-bool, null or unset value counts as false; an empty values array gives true.
         return values.All(value => value is bool && (bool)value);
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }
}
