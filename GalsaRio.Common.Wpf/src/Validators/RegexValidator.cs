/*
 * Checks a bound value's text against a regular expression as a WPF validation rule, taking
 * failure messages from the shared locale strings in ValidatorBase.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace GalsaRio.Common.Wpf.Validators;

public class RegexValidator : ValidatorBase
{
    public string Regex { get; set; } = null!;
    public RegexOptions RegexOptions { get; set; }
    public string FieldName { get; set; } = null!;


    public bool IsAllowEmpty { get; set; }
    public bool IsNegative { get; set; }

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // Null becomes an empty string, so null and empty input are both judged by IsAllowEmpty
        // alone.
        var str = value?.ToString() ?? "";
        if (string.IsNullOrEmpty(str))
        {
            return IsAllowEmpty
                ? new ValidationResult(true, null)
                : new ValidationResult(false, LocaleStrings["ValidatorValueEmpty"]);
        }

        // With no pattern set, "^.*$" is used, which matches single-line text, so such text passes
        // unless IsNegative inverts the result.
        var r = string.IsNullOrEmpty(Regex) ? "^.*$" : Regex;
        var b = System.Text.RegularExpressions.Regex.IsMatch(value?.ToString() ?? "", r, RegexOptions);
        // IsNegative inverts the test, so a match counts as a failure.
        if ((!IsNegative && !b) || (IsNegative && b))
        {
            if (string.IsNullOrEmpty(FieldName))
            {
                return string.IsNullOrEmpty(ErrorMessage)
                    ? new ValidationResult(false, LocaleStrings["ValidatorRegexNotValid"])
                    : new ValidationResult(false, ErrorMessage);
            }

            // A set FieldName takes precedence over ErrorMessage, and the name is filled into the
            // template.
            return new ValidationResult(false, string.Format((string)LocaleStrings["ValidatorFieldNotValidTmpl"], FieldName));
        }

        return new ValidationResult(true, null);
    }
    
}
