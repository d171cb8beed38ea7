/*
 * Checks the helpers of class strings with fixed inputs and expected outputs. The helpers cover
 * reading the value after a key up to a terminator, reading the nth bracketed value, clamping
 * parsed numbers to limits, and substring, trim and number tests.
 */
using System.Globalization;
using Xunit;

namespace CAN_Sniffer.Tests
{
    /// <summary>
    /// The public calls of class strings.
    /// </summary>
    public class StringsTests
    {
        /// <summary>
        /// xUnit builds a new test class instance for each test, so each test gets its own strings
        /// object.
        /// </summary>
        readonly strings Str = new strings();

        [Fact]
        public void GetAssignVal_WithAndWithoutTheAssignment()
        {
            Assert.Equal("COM3", Str.GetAssignVal("A=1;PORT=COM3;B=2", "PORT=", false, ";"));
            // Passing true returns the key together with its value.
            Assert.Equal("PORT=COM3", Str.GetAssignVal("A=1;PORT=COM3;B=2", "PORT=", true, ";"));
            Assert.Equal("2", Str.GetAssignVal("A=1;PORT=COM3;B=2", "B=", false, ";"));
            // A missing key and a null source both give an empty string.
            Assert.Equal("", Str.GetAssignVal("A=1;B=2", "PORT=", false, ";"));
            Assert.Equal("", Str.GetAssignVal(null, "PORT=", false, ";"));
        }

        [Fact]
        public void GetAssignValByIndex_TakesTheNthBracket()
        {
            Assert.Equal("C1:008", Str.GetAssignValByIndex("F0[C1:008]F1[C1:0F0]", "[", "]", 1));
            // Empty delimiters still pick out the second bracketed value here.
            Assert.Equal("C1:0F0", Str.GetAssignValByIndex("F0[C1:008]F1[C1:0F0]", "", "", 2));
            Assert.Equal(34, Str.GetAssignValByIndex_Int32("0[12]1[34]", "[", "]", 2));
            // Text that is not a whole number gives 0, whether it is letters or a decimal like
            // 1.5.
            Assert.Equal(0, Str.GetAssignValByIndex_Int32("0[12]1[AB]", "[", "]", 2));
            Assert.Equal(0, Str.GetAssignValByIndex_Int32("0[12]1[1.5]", "[", "]", 2));
            // An index past the last bracket gives an empty string.
            Assert.Equal("", Str.GetAssignValByIndex("F0[C1:008]F1[C1:0F0]", "[", "]", 3));
        }

        [Fact]
        public void IntAndDec_AreClampedToMaxAndMin()
        {
            // An empty terminator still reads 42 through to the end.
            Assert.Equal(42, Str.GetAssignVal_Int("SPD=42;", "SPD=", "", 100, 0));
            // Out-of-range values are clamped: 250 drops to the max of 100, while -5 and the
            // unparsable X both rise to the min of 10.
            Assert.Equal(100, Str.GetAssignVal_Int("SPD=250;", "SPD=", ";", 100, 0));
            Assert.Equal(10, Str.GetAssignVal_Int("SPD=-5;", "SPD=", ";", 100, 10));
            Assert.Equal(10, Str.GetAssignVal_Int("SPD=X;", "SPD=", ";", 100, 10));
            Assert.Equal(2.5m, Str.GetAssignVal_Dec("V=2.5;", "V=", ";", 10m, 0m));
            Assert.Equal(10m, Str.GetAssignVal_Dec("V=12.5;", "V=", ";", 10m, 0m));
            // An empty value falls back to the min of 1.
            Assert.Equal(1m, Str.GetAssignVal_Dec("V=;", "V=", "", 10m, 1m));
        }

        [Fact]
        public void TextHelpers_MidLeftFixNullAndNumbers()
        {
            // Mid counts from 1, so start 2 with length 3 gives BCD. At start 5 it stops at the
            // end of the string.
            Assert.Equal("BCD", Str.Mid("ABCDEF", 2, 3));
            Assert.Equal("AB", Str.Left("ABCDEF", 2));
            Assert.Equal("ABCDEF", Str.Left("ABCDEF", 10));
            Assert.Equal("EF", Str.Mid("ABCDEF", 5, 3));
            Assert.Equal("", Str.Left("", 2));
            Assert.Equal("", Str.Left("ABCDEF", -1));
            Assert.Equal("", Str.FixNullStr(null));
            // Outer spaces are trimmed while the inner space is kept.
            Assert.Equal("x y", Str.FixNullStr("  x y "));
            Assert.True(Str.isNumeric("12.5", NumberStyles.Float));
            Assert.False(Str.isNumeric("12.5", NumberStyles.Integer));
            Assert.True(Str.strIsNumber("3"));
            Assert.False(Str.strIsNumber("A"));
        }
    }
}
