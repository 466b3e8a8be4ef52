/*
 * Tests ValueConvert.ChangeType, which turns a value into a target type under a given format
 * provider: plain conversions, Nullable targets converting to their underlying type with an empty
 * string giving null, enums from a name or a number, and malformed input throwing.
 */
using System.Globalization;
using Syncfusion.Maui.DataSource.Extensions;
using Xunit;

namespace DataSource.Tests
{
    public class ValueConvertTests
    {
        /// <summary>
        /// With the invariant culture, "2.5" parses with a dot as the decimal point whatever the
        /// machine's culture is.
        /// </summary>
        static readonly IFormatProvider Invariant = NumberFormatInfo.InvariantInfo;

        [Fact]
        public void ChangeType_ConvertsToPropertyTypes()
        {
            Assert.Equal(42, ValueConvert.ChangeType("42", typeof(int), Invariant));
            Assert.Equal(2.5, ValueConvert.ChangeType("2.5", typeof(double), Invariant));
            Assert.Equal(new DateTime(2024, 1, 2), ValueConvert.ChangeType("2024-01-02", typeof(DateTime), Invariant));
            Assert.Equal("7", ValueConvert.ChangeType(7, typeof(string), Invariant));
        }

        [Fact]
        public void ChangeType_NullableTakesUnderlyingTypeAndEmptyIsNull()
        {
            // The double 7.0 goes to int? through its underlying int.
            Assert.Equal(7, ValueConvert.ChangeType(7.0, typeof(int?), Invariant));
            Assert.Null(ValueConvert.ChangeType("", typeof(int?), Invariant));
        }

        [Fact]
        public void ChangeType_EnumFromNameOrNumber()
        {
            // Lower-case "friday" must still match Friday.
            Assert.Equal(DayOfWeek.Friday, ValueConvert.ChangeType("friday", typeof(DayOfWeek), Invariant));
            // DayOfWeek numbers Sunday as 0, so 1 is Monday, even with a nullable target.
            Assert.Equal(DayOfWeek.Monday, ValueConvert.ChangeType(1, typeof(DayOfWeek?), Invariant));
        }

        [Fact]
        public void ChangeType_InvalidValuesThrow()
        {
            Assert.Throws<FormatException>(() => ValueConvert.ChangeType("abc", typeof(int), Invariant));
            // A name that matches no member throws ArgumentException rather than FormatException.
            Assert.Throws<ArgumentException>(() => ValueConvert.ChangeType("Someday", typeof(DayOfWeek), Invariant));
        }
    }
}
