using System.Runtime.InteropServices;

// Types of the native half that the managed code reaches through pointers only. Each holds the members its
// readers use; the elements of the model vectors are blocks of the size the code steps by.

namespace std
{
    // wstring: 8 inline chars or the heap pointer, length, capacity (7 while inline), allocator
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct wstring
    {
        public fixed char _Buf[8];
        public uint _Mysize;
        public uint _Myres;
        public CharAllocator _Alval;
    }

    public struct WideStringHolder { }
    public struct CharAllocator { }
    public struct NativeCopyBlock { }
    public struct bw { }

    // vector<qmd_point> and its parts
    public struct PointContainer { }
    public struct PointVectorHolder { }
    public struct PointAllocator { }
    public unsafe struct PointIterator { public qmd_point* _Ptr; }

    // vectors of the model elements
    public struct SectFaceVector { }
    public struct SegFaceVector { }
    public struct RingSectFaceList { }
    public struct ArcFaceList { }
    public struct CircFaceList { }
    public struct PolyFaceList { }
    public struct CcCollarList { }
    public struct CylContainer { }
    public struct ConeContainer { }
    public struct CirRectReductionContainer { }
    public struct BoxContainer { }
    public struct PaFaceList { }
    public struct PaFaceZeroWidthList { }
    public struct ElbowContainer { }
    public struct NutContainer { }
    public struct BallSegmentList { }
    public struct BallContainer { }
    public struct CpCollarList { }
    public struct TorusContainer { }
    public struct ConnectionPointContainer { }
    public struct PolylineContainer { }
    public struct CircularArcContainer { }
    public struct CircleContainer { }
    public struct EllipticalArcContainer { }

    // allocators of the model elements
    public struct ConnectionPointAllocator { }
    public struct SectFaceAllocator { }
    public struct SegFaceAllocator { }
    public struct RingSectFaceAllocator { }
    public struct ArcFaceAllocator { }
    public struct CircFaceAllocator { }
    public struct PolyFaceAllocator { }
    public struct CcCollarAllocator { }
    public struct CylAllocator { }
    public struct ConeAllocator { }
    public struct CirRectReductionAllocator { }
    public struct BoxAllocator { }
    public struct PaFaceAllocator { }
    public struct PaFaceZeroWidthAllocator { }
    public struct ElbowAllocator { }
    public struct NutAllocator { }
    public struct BallSegmentAllocator { }
    public struct BallAllocator { }
    public struct CpCollarAllocator { }
    public struct TorusAllocator { }
    public struct PolylineAllocator { }
    public struct CircularArcAllocator { }
    public struct CircleAllocator { }
    public struct EllipticalArcAllocator { }

    public struct _Container_base0 { }
    public struct _Iterator_base0 { }
    public struct _Container_base12 { }
    public unsafe struct _Iterator_base12 { public _Container_proxy* _Myproxy; }
    public struct _Container_proxy { }
    public struct _Nonscalar_ptr_iterator_tag { }

    public unsafe struct _Exception_ptr { public void* _Object; }

    public unsafe struct locale
    {
        public _Locimp* _Ptr;

        public struct _Locimp { public uint _Refs; }
    }

    // exception owns its message when _Mydofree is set; each derived error starts with its base
    public unsafe struct exception
    {
        public sbyte* _Mywhat;
        public bool _Mydofree;
    }

    public struct runtime_error { public exception _Base; }
    public struct system_error { public runtime_error _Base; }

    public struct ios_base
    {
        public struct failure { public system_error _Base; }
    }
}

namespace MTraceInternal
{
    public unsafe struct CTraceScope
    {
        public char* traceId;
        public uint level;
        public int entered;
        public sbyte* name;
    }
}

// A product's geometry as a triangle mesh: nNodes points (millimetres) and nTriangles triples of node indices, in
// blocks of the unmanaged heap that Module1.ReleaseModel gives back
public unsafe struct CGmModel
{
    public int nNodes;
    public CGmPoint* nodes;
    public int nTriangles;
    public int* triangles;
}
public struct CReadQmd { }

// The 2D symbol model of a product, filled by the product database: one block holding this header, its curves,
// its texts and their characters (QpdTypes.cs). templateType is the Welvidor.SymbolUtils.symbolTemplateType of
// the 2D family it is drawn into, scale the factor its sizes are divided by.
public unsafe struct CMcSymbolModel
{
    public int orientation;
    public int templateType;
    public short scale;
    public int curveCount;
    public CMcCurve* curves;
    public int textCount;
    public CMcText* texts;
}

// A design plane of a model: its id and the name of the variable that holds its offset
public unsafe struct CQmrDsgPlane
{
    public int id;
    public char* offsetVariable;
}

public unsafe struct CQmodelRfa
{
    public CQmrDsgPlane* designPlanes;
    public int designPlaneCount;
}

// A window handle (HWND) as user32 gives it
public struct WindowHandle { }

// Elements of the model vectors
public struct qmd_point { public double x, y, z; }
[StructLayout(LayoutKind.Sequential, Size = 146)] public struct qmd_sectface { }
[StructLayout(LayoutKind.Sequential, Size = 146)] public struct qmd_segface { }
[StructLayout(LayoutKind.Sequential, Size = 226)] public struct qmd_ringsectface { }
[StructLayout(LayoutKind.Sequential, Size = 154)] public struct qmd_arcface { }
[StructLayout(LayoutKind.Sequential, Size = 74)] public struct qmd_circface { }
[StructLayout(LayoutKind.Sequential, Size = 278)] public struct qmd_polyface { }
[StructLayout(LayoutKind.Sequential, Size = 122)] public struct qmd_cccollar { }
[StructLayout(LayoutKind.Sequential, Size = 108)] public struct Cylinder { }
[StructLayout(LayoutKind.Sequential, Size = 170)] public struct qmd_cone { }
[StructLayout(LayoutKind.Sequential, Size = 170)] public struct qmd_Cir_Rect_Reduction { }
[StructLayout(LayoutKind.Sequential, Size = 210)] public struct qmd_box { }
[StructLayout(LayoutKind.Sequential, Size = 154)] public struct qmd_paface { }
[StructLayout(LayoutKind.Sequential, Size = 106)] public struct qmd_paface_zero_width { }
[StructLayout(LayoutKind.Sequential, Size = 114)] public struct qmd_elbow { }
[StructLayout(LayoutKind.Sequential, Size = 102)] public struct Nut { }
[StructLayout(LayoutKind.Sequential, Size = 122)] public struct qmd_ballsegment { }
[StructLayout(LayoutKind.Sequential, Size = 42)] public struct qmd_ball { }
[StructLayout(LayoutKind.Sequential, Size = 114)] public struct qmd_cpcollar { }
[StructLayout(LayoutKind.Sequential, Size = 74)] public struct qmd_torus { }
[StructLayout(LayoutKind.Sequential, Size = 164)] public struct qmd_connectionpoint { }
[StructLayout(LayoutKind.Sequential, Size = 30)] public struct qmd_polyline { }
[StructLayout(LayoutKind.Sequential, Size = 190)] public struct qmd_circular_arc { }
[StructLayout(LayoutKind.Sequential, Size = 70)] public struct qmd_circle { }
[StructLayout(LayoutKind.Sequential, Size = 126)] public struct qmd_elliptical_arc { }
