/*
 * Defines four modes with fixed values 0 to 3, usable by name or number.
 */
using GalsaRio.Common.Wpf.Converters;

namespace GalsaRio.Common.Wpf.Converters
{
	public enum IntToBooleanConverterMode
	{
		Bigger = 0,
		ByValue = 1,
		ByMinValue = 2,
		IncludeZero = 3
	}
}
