using GalsaRio.Common.Wpf.Validators;
using Xunit;

namespace GalsaRio.Common.Wpf.Tests
{
    public class ValidatorTests
    {
        // Reaches the validators' shared messages, which the Mono stand-in of ResourceDictionary does not load.
        private class FieldRegexValidator : RegexValidator
        {
            static FieldRegexValidator() => LocaleStrings["ValidatorFieldNotValidTmpl"] = "{0} is not valid";
        }

        [Fact]
        public void Regex_EmptyValue_DecidedByIsAllowEmptyAlone()
        {
            Assert.True(new RegexValidator { IsAllowEmpty = true, Regex = "^x$" }.Validate(null, null).IsValid);
            Assert.False(new RegexValidator { IsNegative = true }.Validate("", null).IsValid);
        }

        [Fact]
        public void Regex_ValueMustMatch_NoPatternMatchesAll_ErrorMessageReported_IsNegativeFailsOnMatch()
        {
            var v = new RegexValidator { Regex = @"^\d+$", ErrorMessage = "digits" };
            Assert.True(v.Validate(123, null).IsValid);
            Assert.Equal("digits", v.Validate("12a", null).ErrorContent);
            Assert.True(new RegexValidator().Validate("any text", null).IsValid);
            v.IsNegative = true;
            Assert.Equal(new[] { false, true }, new[] { v.Validate("12", null).IsValid, v.Validate("12a", null).IsValid });
        }

        [Fact]
        public void Regex_FieldName_TakesPrecedenceOverErrorMessage()
        {
            var v = new FieldRegexValidator { Regex = "^a$", FieldName = "Name", ErrorMessage = "unused" };
            Assert.Equal("Name is not valid", v.Validate("b", null).ErrorContent);
        }

        [Fact]
        public void Username_LengthCharsAndSeparators_BlankPasses()
        {
            var v = new UsernameValidator();
            Assert.All(new[] { "ab.c", "user_01", "  ", null }, s => Assert.True(v.Validate(s, null).IsValid, s));
            Assert.All(new[] { "abc", "ab..c", "_abc", "abc.", "ab c", new string('a', 21) }, s => Assert.False(v.Validate(s, null).IsValid, s));
        }
    }
}
