// Stand-in for the CommunityToolkit.Maui package (not served by any registry here): only the
// members the app calls.
using System.Globalization;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>Nothing to register: the app uses no toolkit service.</summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Converters
{
    public class InvertedBoolConverter : Microsoft.Maui.Controls.IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
            => value is bool b ? !b : throw new ArgumentException("Value must be a bool", nameof(value));

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            => Convert(value, targetType, parameter, culture);
    }
}
