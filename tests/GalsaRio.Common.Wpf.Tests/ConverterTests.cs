using System.Windows;
using GalsaRio.Common.Wpf.Converters;
using Xunit;

namespace GalsaRio.Common.Wpf.Tests
{
    public class ConverterTests
    {
        private static object Int(IntToBooleanConverter c, object value, object parameter = null) => c.Convert(value, null, parameter, null);

        [Fact]
        public void IntToBoolean_Bigger_TrueAboveZero_NegativeInverts_UnhandledModeGivesIsNegative()
        {
            Assert.Equal(new object[] { true, false }, new[] { Int(new IntToBooleanConverter(), 1), Int(new IntToBooleanConverter(), 0) });
            Assert.Equal(new object[] { true, false }, new[] { Int(new IntToBooleanConverter { IsNegative = true }, 0), Int(new IntToBooleanConverter { IsNegative = true }, 1) });
            Assert.Equal(true, Int(new IntToBooleanConverter { Mode = IntToBooleanConverterMode.IncludeZero, IsNegative = true }, 5));
        }

        [Fact]
        public void IntToBoolean_ByValue_ParameterOverridesPositiveValue_UnconvertibleParameterFallsBack()
        {
            var c = new IntToBooleanConverter { Mode = IntToBooleanConverterMode.ByValue, PositiveValue = 2 };
            Assert.Equal(new object[] { true, false, true, true }, new[] { Int(c, 2), Int(c, 3), Int(c, 3, "3"), Int(c, 2, "x") });
            c.IsNegative = true;
            Assert.Equal(false, Int(c, 2));
        }

        [Fact]
        public void IntToBoolean_ByMinValue_IsStrict_AndNegativeInverts()
        {
            var c = new IntToBooleanConverter { Mode = IntToBooleanConverterMode.ByMinValue, MinValue = 3 };
            Assert.Equal(new object[] { true, false, false }, new[] { Int(c, 4), Int(c, 3), Int(c, 4, 5) });
            c.IsNegative = true;
            Assert.Equal(new object[] { false, true }, new[] { Int(c, 4), Int(c, 3) });
        }

        [Fact]
        public void BoolsConditional_And_AllMustHold_UnsetOrEmptyIsFalse_NegativeInverts()
        {
            var c = new BoolsConditionalConverter();
            Assert.Equal(true, c.Convert(new object[] { true, "True" }, null, null, null));
            Assert.Equal(false, c.Convert(new object[] { true, false }, null, null, null));
            Assert.Equal(false, c.Convert(new object[] { true, DependencyProperty.UnsetValue }, null, null, null));
            Assert.Equal(false, c.Convert(new object[0], null, null, null));
            c.IsNegative = true;
            Assert.Equal(true, c.Convert(new object[] { true, false }, null, null, null));
        }

        [Fact]
        public void BoolsConditional_Or_AnyHolds_ParameterModeOverridesMode()
        {
            var c = new BoolsConditionalConverter { Mode = BoolsConditionalConverterMode.And };
            Assert.Equal(true, c.Convert(new object[] { false, true }, null, BoolsConditionalConverterMode.Or, null));
            Assert.Equal(false, c.Convert(new object[] { false, DependencyProperty.UnsetValue }, null, BoolsConditionalConverterMode.Or, null));
        }

        [Fact]
        public void IntegerBitwise_AndOr_CombineMasks_UnsetIgnored()
        {
            var c = new IntegerBitwiseConverter();
            Assert.Equal(2UL, c.Convert(new object[] { 6, 3, DependencyProperty.UnsetValue }, null, null, null));
            Assert.Equal(7UL, c.Convert(new object[] { 6, 3, DependencyProperty.UnsetValue }, null, BoolsConditionalConverterMode.Or, null));
            Assert.Equal(ulong.MaxValue, c.Convert(new object[0], null, null, null));
        }

        [Fact]
        public void DoubleIncrement_AddsDoubleValueAndParameter_OtherValuesIgnored()
        {
            var c = new DoubleIncrementConverter { IncrementValue = 5 };
            Assert.Equal(17.0, c.Convert(10.0, null, "2", null));
            Assert.Equal(8.0, c.Convert(10, null, 3.0, null));
            Assert.Equal(5.0, c.Convert(null, null, "x", null));
        }

        [Fact]
        public void DoubleMultiply_MultipliesDoubleValueAndParameter_DefaultMultiplierIsOne()
        {
            var c = new DoubleMultiplyConverter();
            Assert.Equal(8.0, c.Convert(4.0, null, "2", null));
            Assert.Equal(3.0, c.Convert(4, null, 3.0, null));
            Assert.Equal(4.0, c.Convert(4.0, null, "x", null));
        }

        [Fact]
        public void ConvertersChain_RunsConvertersInOrder_EmptyChainKeepsValue()
        {
            var chain = new ConvertersChain();
            Assert.Equal("v", chain.Convert("v", null, null, null));
            chain.Converters.Add(new DoubleIncrementConverter { IncrementValue = 1 });
            chain.Converters.Add(new DoubleMultiplyConverter { Multiplier = 3 });
            Assert.Equal(6.0, chain.Convert(1.0, null, null, null));
        }
    }
}
