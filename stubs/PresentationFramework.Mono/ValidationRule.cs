// Stand-in for System.Windows.Controls.ValidationRule, ValidationResult and DataErrorValidationRule
// of WPF's PresentationFramework (test runs under Mono only): what 018's validators derive from,
// return and call. There are no bindings here, so a plain value carries no data error of a source.
using System.Globalization;

namespace System.Windows.Controls
{
    public abstract class ValidationRule
    {
        public abstract ValidationResult Validate(object value, CultureInfo cultureInfo);
    }

    public class ValidationResult
    {
        public ValidationResult(bool isValid, object errorContent)
        {
            IsValid = isValid;
            ErrorContent = errorContent;
        }

        public static ValidationResult ValidResult { get; } = new ValidationResult(true, null);

        public bool IsValid { get; }

        public object ErrorContent { get; }
    }

    public sealed class DataErrorValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return ValidationResult.ValidResult;
        }
    }
}
