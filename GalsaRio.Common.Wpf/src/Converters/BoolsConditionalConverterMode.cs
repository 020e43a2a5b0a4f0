/*
 * Defines two modes, And (0) and Or (1), with fixed numeric values.
 */
namespace GalsaRio.Common.Wpf.Converters
{
	public enum BoolsConditionalConverterMode
	{
		And = 0,
		Or = 1
	}
}
