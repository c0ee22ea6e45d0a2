/*
 * Turns any bound value into a bool that is true only when its text has a non-whitespace
 * character; one way only.
 */
using System.Globalization;

namespace WeldaNia.Mobile.Converters
{
    public class StringNotEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !string.IsNullOrWhiteSpace(value?.ToString());

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }
}
