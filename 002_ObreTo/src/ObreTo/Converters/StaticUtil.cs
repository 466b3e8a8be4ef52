/*
 * Parsing helpers for bindable properties given as strings in XAML.
 */
using Microsoft.Maui.Converters;

namespace ObreTo.Converters;

public static class StaticUtil
{
    /// <summary>
    /// "10" gives 10 on every corner; "10,10,0,0" gives top-left, top-right, bottom-left, bottom-right.
    /// </summary>
    public static CornerRadius ParseStringToCornerRadius(string value)
    {
        return (CornerRadius)new CornerRadiusTypeConverter().ConvertFromInvariantString(value);
    }
}
