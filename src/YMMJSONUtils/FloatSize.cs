/*
 * Two floating-point widths; Double is 0, so it is the default.
 */
using System;

namespace YMMJSONUtils
{
    public enum FloatSize
    {
        Double,
        Single,
    }
}
