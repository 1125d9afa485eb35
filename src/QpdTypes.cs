using System;
using System.Runtime.InteropServices;

// Types of the product database that the managed code reaches through pointers. Each is one block from
// Marshal.AllocHGlobal, freed by Module1.delete; lengths are millimetres, as the database holds them.

// The handle QpdUtils.openQb fills: the opened database, held by a GCHandle until QpdUtils.closeQb
public struct CQbase
{
    public IntPtr database;
}

// Numbers of a product (its operating range radii or angles), the values following the header in the block
public unsafe struct CFloatArray
{
    public int count;
    public float* values;

    public float get(int index)
    {
        return values[index];
    }
}

// The size of a product's shape
[StructLayout(LayoutKind.Sequential)]
public struct CQpdSize
{
    public float length;
    public float width;
    public float height;
}

// The size of a product's duct: round when the diameter is given, else rectangular
[StructLayout(LayoutKind.Sequential)]
public struct CQpdDuctSize
{
    public float diameter;
    public float width;
    public float height;
}

// One curve of a 2D symbol in the symbol's plane: kind 1 a line from (x1,y1) to (x2,y2), kind 2 an arc from
// (x1,y1) to (x2,y2) through (x3,y3), kind 3 a circle about (x1,y1) of radius x2. An outline curve has shape -1;
// the edges of a filled shape carry its number and the number of their loop in it.
public struct CMcCurve
{
    public int kind;
    public int shape;
    public int loop;
    public double x1, y1, x2, y2, x3, y3;
}

// One text of a 2D symbol at (x,y), its base line turned by angle degrees from the x axis, size its height;
// hAlign and vAlign are TextAlignFlags. A text with a tag is a label: tag names its parameter, text its value.
public unsafe struct CMcText
{
    public double x, y, angle, size;
    public int hAlign, vAlign;
    public char* text;
    public char* tag;
}
