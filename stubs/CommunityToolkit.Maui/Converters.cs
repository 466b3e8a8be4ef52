// Stand-in for CommunityToolkit.Maui's InvertedBoolConverter: turns true into false and back; usable
// as a XAML markup extension.
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public class InvertedBoolConverter : IValueConverter, IMarkupExtension<InvertedBoolConverter>
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;

    public InvertedBoolConverter ProvideValue(IServiceProvider serviceProvider) => this;

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
}
