/*
 * Converts between text and DataFormItemLength values. A number followed by "*" becomes a star
 * length, and a plain number becomes a length with the default unit. The reverse direction writes
 * the same two forms back using invariant culture.
 */
using Microsoft.Maui.Controls;
using System;
using System.ComponentModel;
using System.Globalization;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// This class is responsible for converting the DataFormItemLength.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class DataFormItemLengthConverter : TypeConverter
    {
        /// <inheritdoc/>
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            return sourceType == typeof(string);
        }
        /// <inheritdoc/>
        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            return destinationType == typeof(string);
        }
        /// <inheritdoc/>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string str = value?.ToString();
            // Null input yields null rather than an exception.
            if (str == null)
            {
                return null;
            }

            str = str.Trim(); 
            double length;
            // The number is parsed with invariant culture whatever culture is passed in, so " 2.5*
            // " is trimmed, loses its star, parses as 2.5 and becomes a star length of 2.5.
            if (str.EndsWith("*", StringComparison.Ordinal) && Double.TryParse(str.Substring(0, str.Length - 1), NumberStyles.Number, CultureInfo.InvariantCulture, out length))
            {
                return new DataFormItemLength(length, DataFormItemLengthUnitType.Star);
            }
            else if (Double.TryParse(str, NumberStyles.Number, CultureInfo.InvariantCulture, out length))
            {
                return new DataFormItemLength(length);
            }

            // Text that parses in neither form, such as "auto", yields null instead of throwing.
            return null;
        }
        /// <inheritdoc/>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            if (!(value is DataFormItemLength))
            {
                return null;
            }

            DataFormItemLength length = (DataFormItemLength)value;
            if (length.IsStar)
            {
                // The output matches what ConvertFrom accepts, so a star length of 2 round-trips
                // as "2*".
                return length.Value.ToString(CultureInfo.InvariantCulture) + "*";
            }

            return length.Value.ToString(CultureInfo.InvariantCulture)?? "";
        }
    }
}
