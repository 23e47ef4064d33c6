/*
 * The six JSON value kinds; Object is 0 and thus the default.
 */
using System;

namespace YMMJSONUtils
{
    public enum JObjectKind
    {
        Object,
        Array,
        String,
        Number,
        Boolean,
        Null
    }
}
