/*
 * Defines a point and a vector as three sequential doubles fixed at 24 bytes, so unsafe code can
 * pass them by pointer; each copy method assigns the whole source value to the target.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 24)]
[CLSCompliant(false)]
public struct CGmPoint
{
    public double x;
    public double y;
    public double z;

    public static unsafe void CopyFromPoint(CGmPoint* target, CGmPoint* source)
    {
        *target = *source;
    }
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
[CLSCompliant(false)]
public struct CGmVector
{
    public double x;
    public double y;
    public double z;

    public static unsafe void CopyFromVector(CGmVector* target, CGmVector* source)
    {
        *target = *source;
    }
}
