/*
 * ToUtcBinary relabels the value as UTC without shifting its clock time. FromUtcBinary reads it
 * back labelled Local, also unshifted.
 */
using System;

public static class DateTimeExtensions
{
    public static long ToUtcBinary(this DateTime _this)
    {
        return DateTime.SpecifyKind(_this, DateTimeKind.Utc).ToBinary();
    }

    public static DateTime FromUtcBinary(this long _this)
    {
        var result = DateTime.FromBinary(_this);
        return DateTime.SpecifyKind(result, DateTimeKind.Local);
    }
}
