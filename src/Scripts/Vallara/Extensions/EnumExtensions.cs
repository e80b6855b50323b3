/*
 * Tests whether every bit of a flag is set in an enum value of the same type, comparing them as
 * 64-bit integers.
 */
using System;

public static class EnumExtensions
{
    public static bool HasFlag(this Enum i_self, Enum i_flag)
    {
        if (i_self.GetType() != i_flag.GetType())
        {
            return false;
        }

        long selfVal = Convert.ToInt64(i_self);
        long flagVal = Convert.ToInt64(i_flag);
        return ((selfVal & flagVal) == flagVal);
    }
}
