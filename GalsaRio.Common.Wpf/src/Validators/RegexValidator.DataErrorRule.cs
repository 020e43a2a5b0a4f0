using GalsaRio.Common.Logging;
using GalsaRio.PostSharp.Aspects;
using PostSharp.Aspects.Dependencies; // Contains attributes to guide the order of execution between your aspects
using PostSharp.Extensibility; // Allows you to set properties on the attribute's class
using PostSharp.Serialization; // Allows custom attributes that hold run-time data to serialize correctly between build-time and run-time contexts.
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace GalsaRio.Common.Wpf.Validators
{
    /// <summary>
    /// Under this policy an exception thrown inside Validate does not propagate to the binding.
    /// </summary>
    [MethodExceptionPolicy(ExceptionStrategy.ContinueNoReturnValueReset)]
    [Log]
    public class RegexValidator : ValidationRule
    {
        private readonly object _ObjectManipulationLock = new object();

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (Logger.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
            {
                Logger.LogMethodEntered(MethodInfo.GetCurrentMethod().Name);
            }

            // The lock serializes calls on the same rule instance. Each call still creates its own
            // DataErrorValidationRule.
            lock (_ObjectManipulationLock)
            {
                // The result comes only from IDataErrorInfo/INotifyDataErrorInfo errors on the
                // bound source. No pattern is applied here.
                DataErrorValidationRule dataErrorValidationRule = new DataErrorValidationRule();

                ValidationResult result = dataErrorValidationRule.Validate(value, cultureInfo);

                return result;
            }
        }
    }
}
