/*
 * Validates a username by first running a DataErrorValidationRule. Only if that passes and the
 * value is a non-blank string is it matched against a pattern. Null, blank and non-string values
 * keep the first rule's result.
 */
using GalsaRio.Common.Logging;
using GalsaRio.PostSharp.Aspects;
using PostSharp.Aspects.Dependencies;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Serialization;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace GalsaRio.Common.Wpf.Validators
{
    // https://stackoverflow.com/questions/5777071/ensure-usernames-and-passwords-are-safe/

    [MethodExceptionPolicy(ExceptionStrategy.ContinueNoReturnValueReset)]
    [Log]
    public class UsernameValidator : ValidationRule
    {
        private static readonly Microsoft.Extensions.Logging.ILogger<UsernameValidator> Logger = GalsaRio.Log.Logger.GetLogger<UsernameValidator>();

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The reflection in GetCurrentMethod runs only when Debug logging is enabled.
            if (Logger.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                Logger.Here().LogMethodEntered(MethodInfo.GetCurrentMethod().Name);

            DataErrorValidationRule dataErrorValidationRule = new();

            ValidationResult result = dataErrorValidationRule.Validate(value, cultureInfo);
            if (result.IsValid)
            {
                var stringValue = value as string;
                if (!string.IsNullOrWhiteSpace(stringValue))
                {
                    // The pattern requires 4 to 20 characters drawn from letters, digits, dot and
                    // underscore, with no dot or underscore at the start or end and never two of
                    // them in a row. For example, "john.doe" passes; "john..doe" and "_john" fail;
                    // and "abc" is too short.
                    Regex r = new("^(?=.{4,20}$)(?![_.])(?!.*[_.]{2})[a-zA-Z0-9._]+(?<![_.])$");
                    if (!r.IsMatch(stringValue))
                        result = new ValidationResult(false, $"Invalid username, only number and alphabets are allowed, length 4 - 20, no special character at beginning & end, single between, no other special character");
                    else
                        result = ValidationResult.ValidResult;
                }
            }

            return result;
        }
    }
}
