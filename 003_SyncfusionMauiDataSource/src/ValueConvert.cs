// The value conversion that part 004 calls to turn an editor value
// into the type of the bound property.
namespace Syncfusion.Maui.DataSource.Extensions
{
    /// <summary>
    /// Converts values between types.
    /// </summary>
    public static class ValueConvert
    {
        /// <summary>
        /// Converts a value to the given type: nullable types take their underlying type (an empty
        /// string gives null), enums are parsed by name or number, strings are formatted, other types go through IConvertible.
        /// </summary>
        public static object ChangeType(object value, Type type, IFormatProvider provider)
        {
            Type underlyingType = Nullable.GetUnderlyingType(type);
            if (value == null || (underlyingType != null && value is string text && text.Length == 0))
                return null;

            type = underlyingType ?? type;
            if (type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return value is string name ? Enum.Parse(type, name, true) : Enum.ToObject(type, value);
            if (type == typeof(string))
                return Convert.ToString(value, provider);
            return Convert.ChangeType(value, type, provider);
        }
    }
}
