/*
 * Base class for the validation rules: it holds an optional ErrorMessage and a static locale
 * dictionary that every subclass shares.
 */
using System.Windows;
using System.Windows.Controls;
using GalsaRio.Common.Wpf.Utils;

namespace GalsaRio.Common.Wpf.Validators;

public abstract class ValidatorBase : ValidationRule
{
    public string? ErrorMessage { get; set; }

    protected static ResourceDictionary LocaleStrings { get; }=ResourceUtil.LoadLocaleStrings(
        "GalsaRio.Common.Wpf;component/Resources/LocaleStrings.{0}.xaml",
        "GalsaRio.Common.Wpf;component/Resources/LocaleStrings.xaml");
}
