using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

// The C++ library functions and the native model functions that Module1 calls, in their plainest form. Memory
// comes from the unmanaged heap and goes back through delete; model elements are plain blocks of their size.
internal sealed partial class Module1
{
    internal static readonly uint sn = uint.MaxValue;

    private static unsafe T* Allocate<T>(uint count) where T : unmanaged
    {
        return (T*)Marshal.AllocHGlobal(new IntPtr((long)count * sizeof(T)));
    }

    internal static unsafe void delete(void* a)
    {
        Marshal.FreeHGlobal((IntPtr)a);
    }

    private static unsafe T* UninitializedCopy<T>(T* first, T* last, T* dest) where T : unmanaged
    {
        for (; first != last; first++, dest++)
        {
            *dest = *first;
        }
        return dest;
    }

    internal static unsafe void* memcpy(void* dst, void* src, uint count)
    {
        Buffer.MemoryCopy(src, dst, count, count);
        return dst;
    }

    // Buffer.MemoryCopy copies overlapping ranges as if through a temporary block
    internal static unsafe void* memmove(void* dst, void* src, uint count)
    {
        Buffer.MemoryCopy(src, dst, count, count);
        return dst;
    }

    internal static unsafe uint wcslen(char* s)
    {
        uint n = 0;
        while (s[n] != '\0')
        {
            n++;
        }
        return n;
    }

    internal static unsafe void __ExceptionPtrCopy(void* a, void* c)
    {
        *(std._Exception_ptr*)a = *(std._Exception_ptr*)c;
    }

    // iterator assignment: the iterator takes the proxy of the one it copies
    internal static unsafe void afk(std._Iterator_base12* a, std._Iterator_base12* _Right)
    {
        a->_Myproxy = _Right->_Myproxy;
    }

    // exception destructor: frees the message it owns
    internal static unsafe void cgf(std.exception* a)
    {
        if (a->_Mydofree)
        {
            delete(a->_Mywhat);
        }
    }

    // one more holder of the locale implementation
    internal static unsafe void cfu(int locimp)
    {
        ((std.locale._Locimp*)locimp)->_Refs++;
    }

    // destructor of the geometry model: it owns its node and triangle arrays
    internal static unsafe void cfw(CGmModel* a)
    {
        delete(a->nodes);
        delete(a->triangles);
    }

    // destructor of the reader; it owns no memory beyond its own block

    internal static unsafe void arn(CReadQmd* a)
    {
    }

    // scalar deleting destructor of the 2D symbol model, as DestroyModel: freed when bit 0 of c is set
    internal static unsafe void* alw(CMcSymbolModel* a, uint c)
    {
        if ((c & 1u) != 0u)
        {
            delete(a);
        }
        return a;
    }

    internal static unsafe int getProductOrientation(CMcSymbolModel* a)
    {
        return a->orientation;
    }

    // the design plane of the model with the given id, null when there is none
    internal static unsafe CQmrDsgPlane* cnz(CQmodelRfa* a, int plnId)
    {
        for (int i = 0; i < a->designPlaneCount; i++)
        {
            if (a->designPlanes[i].id == plnId)
            {
                return a->designPlanes + i;
            }
        }
        return null;
    }

    internal static unsafe char* clq(CQmrDsgPlane* a)
    {
        return a->offsetVariable;
    }

    [DllImport("user32.dll")]
    internal static extern unsafe WindowHandle* GetActiveWindow();

    // trace scope entered: one trace line under its trace id
    internal static unsafe void agx(MTraceInternal.CTraceScope* a)
    {
        a->entered = 1;
        Trace.WriteLine("enter " + new string(a->name) + " (level " + a->level + ")", new string(a->traceId));
    }

    // wstring: data pointer (inline while the capacity is 7), its const form, end of string, growth
    internal static unsafe char* cvz(std.NativeValueBlock* a)
    {
        return a->_Myres < 8u ? a->_Buf : *(char**)a->_Buf;
    }

    internal static unsafe char* age(std.NativeValueBlock* a)
    {
        return cvz(a);
    }

    internal static unsafe void agj(std.NativeValueBlock* a, uint _Newsize)
    {
        a->_Mysize = _Newsize;
        cvz(a)[_Newsize] = '\0';
    }

    // new heap buffer for _Newsize chars keeping the first _Oldlen
    internal static unsafe void ago(std.NativeValueBlock* a, uint _Newsize, uint _Oldlen)
    {
        char* ptr = AllocateChars(&a->_Alval, _Newsize + 1u);
        if (0u < _Oldlen)
        {
            CopyWideChars(ptr, cvz(a), _Oldlen);
        }
        if (8u <= a->_Myres)
        {
            FreeBuffer(&a->_Alval, cvz(a), a->_Myres + 1u);
        }
        *(char**)a->_Buf = ptr;
        a->_Myres = _Newsize;
        agj(a, _Oldlen);
    }

    internal static unsafe char* ags(uint _Count, int hint)
    {
        return Allocate<char>(_Count);
    }

    // append and assign _Count chars at _Ptr, which may lie inside the string itself
    internal static unsafe std.NativeValueBlock* aha(std.NativeValueBlock* a, char* _Ptr, uint _Count)
    {
        if (IsPointerInside(a, _Ptr))
        {
            return Append(a, a, (uint)(_Ptr - cvz(a)), _Count);
        }
        if (sn - a->_Mysize <= _Count)
        {
            agp(a);
        }
        uint num = a->_Mysize + _Count;
        if (0u < _Count && ResizeStorage(a, num, false))
        {
            CopyWideChars(cvz(a) + a->_Mysize, _Ptr, _Count);
            agj(a, num);
        }
        return a;
    }

    internal static unsafe std.NativeValueBlock* agb(std.NativeValueBlock* a, char* _Ptr, uint _Count)
    {
        if (IsPointerInside(a, _Ptr))
        {
            return Assign(a, a, (uint)(_Ptr - cvz(a)), _Count);
        }
        if (ResizeStorage(a, _Count, false))
        {
            CopyWideChars(cvz(a), _Ptr, _Count);
            agj(a, _Count);
        }
        return a;
    }

    // out_of_range and length_error of strings and vectors
    internal static unsafe void agl(std.NativeValueBlock* a)
    {
        throw new ArgumentOutOfRangeException("_Off", "invalid string position");
    }

    internal static unsafe void agp(std.NativeValueBlock* a)
    {
        throw new ArgumentException("string too long");
    }

    internal static unsafe void aky(std.PointContainer* a)
    {
        throw new ArgumentException("vector<T> too long");
    }

    private static Exception InvalidSubscript()
    {
        return new ArgumentOutOfRangeException("_Pos", "invalid vector<T> subscript");
    }

    internal static unsafe void aiw(std.PointContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ajb(std.SectFaceVector* a) { throw InvalidSubscript(); }
    internal static unsafe void ajd(std.SegFaceVector* a) { throw InvalidSubscript(); }
    internal static unsafe void ajf(std.RingSectFaceList* a) { throw InvalidSubscript(); }
    internal static unsafe void ajh(std.ArcFaceList* a) { throw InvalidSubscript(); }
    internal static unsafe void ajj(std.CircFaceList* a) { throw InvalidSubscript(); }
    internal static unsafe void ajl(std.PolyFaceList* a) { throw InvalidSubscript(); }
    internal static unsafe void ajn(std.CcCollarList* a) { throw InvalidSubscript(); }
    internal static unsafe void ajp(std.CylContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ajr(std.ConeContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ajt(std.CirRectReductionContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ajv(std.BoxContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ajx(std.PaFaceList* a) { throw InvalidSubscript(); }
    internal static unsafe void ajz(std.PaFaceZeroWidthList* a) { throw InvalidSubscript(); }
    internal static unsafe void akb(std.ElbowContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void akd(std.NutContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void akf(std.BallSegmentList* a) { throw InvalidSubscript(); }
    internal static unsafe void akh(std.BallContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void akj(std.CpCollarList* a) { throw InvalidSubscript(); }
    internal static unsafe void akl(std.TorusContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void akn(std.je* a) { throw InvalidSubscript(); }
    internal static unsafe void akp(std.jf* a) { throw InvalidSubscript(); }
    internal static unsafe void akr(std.jg* a) { throw InvalidSubscript(); }
    internal static unsafe void akt(std.jh* a) { throw InvalidSubscript(); }
    internal static unsafe void akv(std.ji* a) { throw InvalidSubscript(); }

    // vector<qmd_point>: destructor, orphaning of iterators (none without debugging), allocation, copy, destroy
    internal static unsafe void ahq(std.PointContainer* a)
    {
        ReleaseStorage(a);
    }

    internal static unsafe void cjc(std._Container_base0* a)
    {
    }

    internal static unsafe qmd_point* alf(uint _Count, int hint)
    {
        return Allocate<qmd_point>(_Count);
    }

    internal static unsafe qmd_point* alg(std.PointIterator _First, std.PointIterator _Last, qmd_point* _Dest, std.PointAllocator* _Al)
    {
        return UninitializedCopy(_First._Ptr, _Last._Ptr, _Dest);
    }

    internal static unsafe void all(std.PointAllocator* _Al, qmd_point* _Ptr)
    {
    }

    // allocators of the model elements

    internal static unsafe qmd_sectface* AllocateSectfaces(uint _Count, int hint) { return Allocate<qmd_sectface>(_Count); }
    internal static unsafe qmd_segface* AllocateSegfaces(uint _Count, int hint) { return Allocate<qmd_segface>(_Count); }
    internal static unsafe qmd_ringsectface* AllocateRingSectfaces(uint _Count, int hint) { return Allocate<qmd_ringsectface>(_Count); }
    internal static unsafe qmd_arcface* AllocateArcfaces(uint _Count, int hint) { return Allocate<qmd_arcface>(_Count); }
    internal static unsafe qmd_circface* AllocateCircfaces(uint _Count, int hint) { return Allocate<qmd_circface>(_Count); }
    internal static unsafe qmd_polyface* AllocatePolyfaces(uint _Count, int hint) { return Allocate<qmd_polyface>(_Count); }
    internal static unsafe qmd_cccollar* AllocateCccollars(uint _Count, int hint) { return Allocate<qmd_cccollar>(_Count); }
    internal static unsafe Cylinder* AllocateCyls(uint _Count, int hint) { return Allocate<Cylinder>(_Count); }
    internal static unsafe qmd_cone* AllocateCones(uint _Count, int hint) { return Allocate<qmd_cone>(_Count); }
    internal static unsafe qmd_Cir_Rect_Reduction* AllocateCirRectReductions(uint _Count, int hint) { return Allocate<qmd_Cir_Rect_Reduction>(_Count); }
    internal static unsafe qmd_box* AllocateBoxes(uint _Count, int hint) { return Allocate<qmd_box>(_Count); }
    internal static unsafe qmd_paface* AllocatePafaces(uint _Count, int hint) { return Allocate<qmd_paface>(_Count); }
    internal static unsafe qmd_paface_zero_width* AllocatePafacesZeroWidth(uint _Count, int hint) { return Allocate<qmd_paface_zero_width>(_Count); }
    internal static unsafe qmd_elbow* AllocateElbows(uint _Count, int hint) { return Allocate<qmd_elbow>(_Count); }
    internal static unsafe Nut* AllocateNuts(uint _Count, int hint) { return Allocate<Nut>(_Count); }
    internal static unsafe qmd_ballsegment* AllocateBallsegments(uint _Count, int hint) { return Allocate<qmd_ballsegment>(_Count); }
    internal static unsafe qmd_ball* AllocateBalls(uint _Count, int hint) { return Allocate<qmd_ball>(_Count); }
    internal static unsafe qmd_cpcollar* AllocateCpcollars(uint _Count, int hint) { return Allocate<qmd_cpcollar>(_Count); }
    internal static unsafe qmd_torus* AllocateTori(uint _Count, int hint) { return Allocate<qmd_torus>(_Count); }
    internal static unsafe qmd_polyline* AllocatePolylines(uint _Count, int hint) { return Allocate<qmd_polyline>(_Count); }
    internal static unsafe qmd_circular_arc* AllocateCircularArcs(uint _Count, int hint) { return Allocate<qmd_circular_arc>(_Count); }
    internal static unsafe qmd_circle* AllocateCircles(uint _Count, int hint) { return Allocate<qmd_circle>(_Count); }
    internal static unsafe qmd_elliptical_arc* AllocateEllipticalArcs(uint _Count, int hint) { return Allocate<qmd_elliptical_arc>(_Count); }

    // construction in place by copy and by move: an element is a plain block, both copy it
    internal static unsafe void ConstructPointCopyAt(std.PointAllocator* _Al, qmd_point* _Pdest, qmd_point* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructSectfaceCopyAt(std.NativeStructD* _Al, qmd_sectface* _Pdest, qmd_sectface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructSectfaceAt(std.NativeStructD* _Al, qmd_sectface* _Pdest, qmd_sectface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructSegfaceCopyAt(std.NativeStructE* _Al, qmd_segface* _Pdest, qmd_segface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructSegfaceAt(std.NativeStructE* _Al, qmd_segface* _Pdest, qmd_segface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructRingSectfaceCopyAt(std.NativeStructF* _Al, qmd_ringsectface* _Pdest, qmd_ringsectface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructRingSectfaceAt(std.NativeStructF* _Al, qmd_ringsectface* _Pdest, qmd_ringsectface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructArcfaceCopyAt(std.NativeStructG* _Al, qmd_arcface* _Pdest, qmd_arcface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructArcfaceAt(std.NativeStructG* _Al, qmd_arcface* _Pdest, qmd_arcface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCircfaceCopyAt(std.NativeStructH* _Al, qmd_circface* _Pdest, qmd_circface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCircfaceAt(std.NativeStructH* _Al, qmd_circface* _Pdest, qmd_circface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPolyfaceCopyAt(std.NativeStructI* _Al, qmd_polyface* _Pdest, qmd_polyface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPolyfaceAt(std.NativeStructI* _Al, qmd_polyface* _Pdest, qmd_polyface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCccollarCopyAt(std.NativeStructJ* _Al, qmd_cccollar* _Pdest, qmd_cccollar* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCccollarAt(std.NativeStructJ* _Al, qmd_cccollar* _Pdest, qmd_cccollar* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCylCopyAt(std.NativeStructK* _Al, Cylinder* _Pdest, Cylinder* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCylAt(std.NativeStructK* _Al, Cylinder* _Pdest, Cylinder* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructConeCopyAt(std.NativeStructL* _Al, qmd_cone* _Pdest, qmd_cone* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructConeAt(std.NativeStructL* _Al, qmd_cone* _Pdest, qmd_cone* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCirRectReductionCopyAt(std.NativeStructM* _Al, qmd_Cir_Rect_Reduction* _Pdest, qmd_Cir_Rect_Reduction* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCirRectReductionAt(std.NativeStructM* _Al, qmd_Cir_Rect_Reduction* _Pdest, qmd_Cir_Rect_Reduction* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructBoxCopyAt(std.NativeStructN* _Al, qmd_box* _Pdest, qmd_box* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructBoxAt(std.NativeStructN* _Al, qmd_box* _Pdest, qmd_box* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPafaceCopyAt(std.NativeStructO* _Al, qmd_paface* _Pdest, qmd_paface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPafaceAt(std.NativeStructO* _Al, qmd_paface* _Pdest, qmd_paface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPafaceZeroWidthCopyAt(std.NativeStructP* _Al, qmd_paface_zero_width* _Pdest, qmd_paface_zero_width* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPafaceZeroWidthAt(std.NativeStructP* _Al, qmd_paface_zero_width* _Pdest, qmd_paface_zero_width* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructElbowCopyAt(std.NativeStructQ* _Al, qmd_elbow* _Pdest, qmd_elbow* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructElbowAt(std.NativeStructQ* _Al, qmd_elbow* _Pdest, qmd_elbow* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructNutCopyAt(std.NativeStructR* _Al, Nut* _Pdest, Nut* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructNutAt(std.NativeStructR* _Al, Nut* _Pdest, Nut* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructBallsegmentCopyAt(std.NativeStructS* _Al, qmd_ballsegment* _Pdest, qmd_ballsegment* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructBallsegmentAt(std.NativeStructS* _Al, qmd_ballsegment* _Pdest, qmd_ballsegment* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructBallCopyAt(std.NativeStructT* _Al, qmd_ball* _Pdest, qmd_ball* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructBallAt(std.NativeStructT* _Al, qmd_ball* _Pdest, qmd_ball* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCpcollarCopyAt(std.NativeStructU* _Al, qmd_cpcollar* _Pdest, qmd_cpcollar* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCpcollarAt(std.NativeStructU* _Al, qmd_cpcollar* _Pdest, qmd_cpcollar* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructTorusCopyAt(std.NativeStructV* _Al, qmd_torus* _Pdest, qmd_torus* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructTorusAt(std.NativeStructV* _Al, qmd_torus* _Pdest, qmd_torus* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructConnectionPointCopyAt(std.NativeStructA* _Al, qmd_connectionpoint* _Pdest, qmd_connectionpoint* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructConnectionPointAt(std.NativeStructA* _Al, qmd_connectionpoint* _Pdest, qmd_connectionpoint* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPolylineCopyAt(std.NativeStructW* _Al, qmd_polyline* _Pdest, qmd_polyline* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPolylineAt(std.NativeStructW* _Al, qmd_polyline* _Pdest, qmd_polyline* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCircularArcCopyAt(std.NativeStructX* _Al, qmd_circular_arc* _Pdest, qmd_circular_arc* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCircularArcAt(std.NativeStructX* _Al, qmd_circular_arc* _Pdest, qmd_circular_arc* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCircleCopyAt(std.NativeStructY* _Al, qmd_circle* _Pdest, qmd_circle* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCircleAt(std.NativeStructY* _Al, qmd_circle* _Pdest, qmd_circle* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructEllipticalArcCopyAt(std.NativeStructZ* _Al, qmd_elliptical_arc* _Pdest, qmd_elliptical_arc* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructEllipticalArcAt(std.NativeStructZ* _Al, qmd_elliptical_arc* _Pdest, qmd_elliptical_arc* _Src) { *_Pdest = *_Src; }

    // copies into raw storage, returning the end of the copy
    internal static unsafe qmd_point* UninitializedCopyPoint(qmd_point* _First, qmd_point* _Last, qmd_point* _Dest, std.PointAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_sectface* UninitializedCopySectface(qmd_sectface* _First, qmd_sectface* _Last, qmd_sectface* _Dest, std.NativeStructD* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_segface* UninitializedCopySegface(qmd_segface* _First, qmd_segface* _Last, qmd_segface* _Dest, std.NativeStructE* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_ringsectface* UninitializedCopyRingSectface(qmd_ringsectface* _First, qmd_ringsectface* _Last, qmd_ringsectface* _Dest, std.NativeStructF* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_arcface* UninitializedCopyArcface(qmd_arcface* _First, qmd_arcface* _Last, qmd_arcface* _Dest, std.NativeStructG* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_circface* UninitializedCopyCircface(qmd_circface* _First, qmd_circface* _Last, qmd_circface* _Dest, std.NativeStructH* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_polyface* UninitializedCopyPolyface(qmd_polyface* _First, qmd_polyface* _Last, qmd_polyface* _Dest, std.NativeStructI* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_cccollar* UninitializedCopyCccollar(qmd_cccollar* _First, qmd_cccollar* _Last, qmd_cccollar* _Dest, std.NativeStructJ* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe Cylinder* UninitializedCopyCyl(Cylinder* _First, Cylinder* _Last, Cylinder* _Dest, std.NativeStructK* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_cone* UninitializedCopyCone(qmd_cone* _First, qmd_cone* _Last, qmd_cone* _Dest, std.NativeStructL* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_Cir_Rect_Reduction* UninitializedCopyCirRectReduction(qmd_Cir_Rect_Reduction* _First, qmd_Cir_Rect_Reduction* _Last, qmd_Cir_Rect_Reduction* _Dest, std.NativeStructM* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_box* UninitializedCopyBox(qmd_box* _First, qmd_box* _Last, qmd_box* _Dest, std.NativeStructN* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_paface* UninitializedCopyPaface(qmd_paface* _First, qmd_paface* _Last, qmd_paface* _Dest, std.NativeStructO* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_paface_zero_width* UninitializedCopyPafaceZeroWidth(qmd_paface_zero_width* _First, qmd_paface_zero_width* _Last, qmd_paface_zero_width* _Dest, std.NativeStructP* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_elbow* UninitializedCopyElbow(qmd_elbow* _First, qmd_elbow* _Last, qmd_elbow* _Dest, std.NativeStructQ* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe Nut* UninitializedCopyNut(Nut* _First, Nut* _Last, Nut* _Dest, std.NativeStructR* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_ballsegment* UninitializedCopyBallsegment(qmd_ballsegment* _First, qmd_ballsegment* _Last, qmd_ballsegment* _Dest, std.NativeStructS* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_ball* UninitializedCopyBall(qmd_ball* _First, qmd_ball* _Last, qmd_ball* _Dest, std.NativeStructT* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_cpcollar* UninitializedCopyCpcollar(qmd_cpcollar* _First, qmd_cpcollar* _Last, qmd_cpcollar* _Dest, std.NativeStructU* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_torus* UninitializedCopyTorus(qmd_torus* _First, qmd_torus* _Last, qmd_torus* _Dest, std.NativeStructV* _Al) { return UninitializedCopy(_First, _Last, _Dest); }

    // destruction of a range: a plain block holds nothing to release
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetSectfaceIteratorTag(qmd_sectface* _First, qmd_sectface* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroySectfaceRange(qmd_sectface* _First, qmd_sectface* _Last, std.NativeStructD* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetSegfaceIteratorTag(qmd_segface* _First, qmd_segface* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroySegfaceRange(qmd_segface* _First, qmd_segface* _Last, std.NativeStructE* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetRingSectfaceIteratorTag(qmd_ringsectface* _First, qmd_ringsectface* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyRingSectfaceRange(qmd_ringsectface* _First, qmd_ringsectface* _Last, std.NativeStructF* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetArcfaceIteratorTag(qmd_arcface* _First, qmd_arcface* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyArcfaceRange(qmd_arcface* _First, qmd_arcface* _Last, std.NativeStructG* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetCircfaceIteratorTag(qmd_circface* _First, qmd_circface* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyCircfaceRange(qmd_circface* _First, qmd_circface* _Last, std.NativeStructH* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetPolyfaceIteratorTag(qmd_polyface* _First, qmd_polyface* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyPolyfaceRange(qmd_polyface* _First, qmd_polyface* _Last, std.NativeStructI* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetCccollarIteratorTag(qmd_cccollar* _First, qmd_cccollar* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyCccollarRange(qmd_cccollar* _First, qmd_cccollar* _Last, std.NativeStructJ* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetCylIteratorTag(Cylinder* _First, Cylinder* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyCylRange(Cylinder* _First, Cylinder* _Last, std.NativeStructK* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetConeIteratorTag(qmd_cone* _First, qmd_cone* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyConeRange(qmd_cone* _First, qmd_cone* _Last, std.NativeStructL* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetCirRectReductionIteratorTag(qmd_Cir_Rect_Reduction* _First, qmd_Cir_Rect_Reduction* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyCirRectReductionRange(qmd_Cir_Rect_Reduction* _First, qmd_Cir_Rect_Reduction* _Last, std.NativeStructM* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetBoxIteratorTag(qmd_box* _First, qmd_box* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyBoxRange(qmd_box* _First, qmd_box* _Last, std.NativeStructN* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetPafaceIteratorTag(qmd_paface* _First, qmd_paface* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyPafaceRange(qmd_paface* _First, qmd_paface* _Last, std.NativeStructO* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetPafaceZeroWidthIteratorTag(qmd_paface_zero_width* _First, qmd_paface_zero_width* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyPafaceZeroWidthRange(qmd_paface_zero_width* _First, qmd_paface_zero_width* _Last, std.NativeStructP* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetElbowIteratorTag(qmd_elbow* _First, qmd_elbow* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyElbowRange(qmd_elbow* _First, qmd_elbow* _Last, std.NativeStructQ* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetNutIteratorTag(Nut* _First, Nut* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyNutRange(Nut* _First, Nut* _Last, std.NativeStructR* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetBallsegmentIteratorTag(qmd_ballsegment* _First, qmd_ballsegment* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyBallsegmentRange(qmd_ballsegment* _First, qmd_ballsegment* _Last, std.NativeStructS* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetBallIteratorTag(qmd_ball* _First, qmd_ball* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyBallRange(qmd_ball* _First, qmd_ball* _Last, std.NativeStructT* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetCpcollarIteratorTag(qmd_cpcollar* _First, qmd_cpcollar* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyCpcollarRange(qmd_cpcollar* _First, qmd_cpcollar* _Last, std.NativeStructU* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
}
