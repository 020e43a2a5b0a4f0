/*
 * Pairs an OptionType key with the DataTemplate the column template selectors return for it.
 */
using System.Windows;

namespace DorviVio.Windows.Explorer.Converters;

public class TemplateInfo
{
    public SharedFiles.OptionType OptionType { get; set; }
    public DataTemplate Template { get; set; }
}
