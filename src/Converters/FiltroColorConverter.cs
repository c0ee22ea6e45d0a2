/*
 * Picks the colour for a filter control by comparing the bound current filter with the filter
 * named in the converter parameter; it converts one way only.
 */
using System.Globalization;

namespace WeldaNia.Mobile.Converters
{
    public class FiltroColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var filtroActual = value?.ToString();
            var esteFiltro = parameter?.ToString();

            // The comparison ignores case, and a null value with a null parameter also counts as a
            // match.
            return string.Equals(filtroActual, esteFiltro, StringComparison.OrdinalIgnoreCase)
                ? Microsoft.Maui.Graphics.Color.FromArgb("#1565C0") // azul activo
                : Microsoft.Maui.Graphics.Color.FromArgb("#90A4AE"); // gris
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }
}
