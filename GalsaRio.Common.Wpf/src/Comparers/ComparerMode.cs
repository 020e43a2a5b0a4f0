/*
 * Defines two comparison modes, Simple (0) and Logical (1), with fixed numeric values.
 */
using System.Security;

namespace GalsaRio.Common.Wpf.Comparers
{
	public enum ComparerMode
	{
		Simple = 0,
		Logical = 1,
	}
}
