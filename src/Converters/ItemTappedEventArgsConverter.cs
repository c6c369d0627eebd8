using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace JalsaVan.Converters
{
    /// <summary>Hands a tapped list row's item to the command instead of the event's arguments.</summary>
    public class ItemTappedEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => (value as ItemTappedEventArgs)?.Item;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
