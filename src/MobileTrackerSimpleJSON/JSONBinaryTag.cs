/*
 * Explicit tag numbers for JSON node kinds; 0 and 8 have no member.
 */
using System;

namespace MobileTrackerSimpleJSON
{
	public enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7,
		String = 9,
		Number = 10,
	}
}
