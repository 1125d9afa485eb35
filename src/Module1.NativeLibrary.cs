/*
 * Supplies the C and C++ runtime pieces that Module1 calls, built on the unmanaged heap and plain
 * memory copies. Raw storage comes from Allocate through Marshal.AllocHGlobal and goes back
 * through delete, and model elements are copied by whole-struct assignment, so construction,
 * copying and range destruction need no per-field work. The wide-string helpers share one layout:
 * _Myres is the capacity, _Mysize the length, and _Buf holds either the characters or a pointer to
 * a heap buffer, with GetChars choosing between them. Library errors become .NET exceptions, and
 * getDesignPlane and getOffsetVariable hand back pointers into existing blocks rather than copies.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

// The C++ library functions and the native model functions that Module1 calls, in their plainest form. Memory
// comes from the unmanaged heap and goes back through delete; model elements are plain blocks of their size.
internal sealed partial class Module1
{
    /// <summary>
    /// uint.MaxValue serves as the no-position value and as the length ceiling that AppendChars
    /// checks against, so a string's size plus one always fits in a uint.
    /// </summary>
    internal static readonly uint npos = uint.MaxValue;

    /// <summary>
    /// Returns uninitialized storage for count elements of T, which a copy or a construct call must
    /// fill before it is read; AllocHGlobal throws OutOfMemoryException when the heap cannot supply
    /// the block.
    /// </summary>
    private static unsafe T* Allocate<T>(uint count) where T : unmanaged
    {
        // The byte count is formed in long so a large count cannot wrap in 32 bits; for example
        // 3,000,000,000 chars of 2 bytes give 6,000,000,000 bytes instead of a wrapped uint value.
        return (T*)Marshal.AllocHGlobal(new IntPtr((long)count * sizeof(T)));
    }

    /// <summary>
    /// Frees a block only if it came from Allocate; freeing the same pointer twice is not allowed.
    /// </summary>
    internal static unsafe void delete(void* a)
    {
        // FreeHGlobal ignores IntPtr.Zero, so deleting a null pointer does nothing.
        Marshal.FreeHGlobal((IntPtr)a);
    }

    /// <summary>
    /// Copies the range [first, last) element by element into dest and returns the position just
    /// past the last element written, where the next write would go.
    /// </summary>
    private static unsafe T* UninitializedCopy<T>(T* first, T* last, T* dest) where T : unmanaged
    {
        // An empty range, first equal to last, writes nothing and returns dest unchanged; last
        // must be reachable from first by incrementing, or the loop runs past the source.
        for (; first != last; first++, dest++)
        {
            *dest = *first;
        }
        // Example: copying 3 elements into dest returns dest + 3.
        return dest;
    }

    /// <summary>
    /// count is in bytes, not elements, and it is also passed as the destination size, so the
    /// caller's count is the only bound.
    /// </summary>
    internal static unsafe void* memcpy(void* dst, void* src, uint count)
    {
        Buffer.MemoryCopy(src, dst, count, count);
        // Returning dst matches the C function, so callers can chain the result.
        return dst;
    }

    // Buffer.MemoryCopy copies overlapping ranges as if through a temporary block
    internal static unsafe void* memmove(void* dst, void* src, uint count)
    {
        // This is the same call as memcpy, so both forms accept overlapping ranges.
        Buffer.MemoryCopy(src, dst, count, count);
        return dst;
    }

    /// <summary>
    /// Counts the characters before the first '\0'; the string must be terminated or the loop reads
    /// past its end.
    /// </summary>
    internal static unsafe uint wcslen(char* s)
    {
        uint n = 0;
        // Example: for "AB" followed by '\0' the loop stops at index 2 and returns 2; an empty
        // string returns 0.
        while (s[n] != '\0')
        {
            n++;
        }
        return n;
    }

    /// <summary>
    /// The destination comes first and the source second, as in memcpy; the whole value is assigned
    /// as one block.
    /// </summary>
    internal static unsafe void __ExceptionPtrCopy(void* a, void* c)
    {
        *(std._Exception_ptr*)a = *(std._Exception_ptr*)c;
    }

    // iterator assignment: the iterator takes the proxy of the one it copies
    internal static unsafe void AssignIterator(std._Iterator_base12* a, std._Iterator_base12* _Right)
    {
        a->_Myproxy = _Right->_Myproxy;
    }

    // exception destructor: frees the message it owns
    internal static unsafe void ReleaseException(std.exception* a)
    {
        // A message stored without the free flag does not belong to the exception and is left
        // alone.
        if (a->_Mydofree)
        {
            delete(a->_Mywhat);
        }
    }

    // one more holder of the locale implementation
    internal static unsafe void AddLocaleReference(int locimp)
    {
        ((std.locale._Locimp*)locimp)->_Refs++;
    }

    // destructor of the geometry model: it owns its node and triangle arrays
    internal static unsafe void ReleaseModel(CGmModel* a)
    {
        // Only the two arrays are freed; the model's own block is released by whoever allocated
        // it.
        delete(a->nodes);
        delete(a->triangles);
    }

    // destructor of the reader; it owns no memory beyond its own block

    internal static unsafe void ReleaseReader(CReadQmd* a)
    {
    }

    // scalar deleting destructor of the 2D symbol model, as DestroyModel: freed when bit 0 of c is set
    internal static unsafe void* DestroySymbolModel(CMcSymbolModel* a, uint c)
    {
        // Only bit 0 decides: c = 1 or 3 frees the block, c = 0 or 2 leaves it allocated; either
        // way the same pointer comes back, so after a freeing call it must not be dereferenced.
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
    internal static unsafe CQmrDsgPlane* getDesignPlane(CQmodelRfa* a, int plnId)
    {
        // Linear search over designPlaneCount entries; when several planes share an id the first
        // one wins, and a count of zero or less finds nothing.
        for (int i = 0; i < a->designPlaneCount; i++)
        {
            if (a->designPlanes[i].id == plnId)
            {
                // The result points into the model's own array, so it is valid only while that
                // array lives and edits through it change the model.
                return a->designPlanes + i;
            }
        }
        return null;
    }

    internal static unsafe char* getOffsetVariable(CQmrDsgPlane* a)
    {
        // The caller reads the text in place through this pointer; nothing is copied.
        return a->offsetVariable;
    }

    /// <summary>
    /// Win32 call returning the active window attached to the calling thread's message queue, or
    /// null when that thread has none.
    /// </summary>
    [DllImport("user32.dll")]
    internal static extern unsafe WindowHandle* GetActiveWindow();

    // trace scope entered: one trace line under its trace id
    internal static unsafe void EnterTraceScope(MTraceInternal.CTraceScope* a)
    {
        // The scope is marked entered before anything is written, so it stays marked even if the
        // trace line cannot be produced.
        a->entered = 1;
        // Both name and traceId must be '\0'-terminated, since new string(char*) reads up to the
        // terminator; the trace id becomes the Trace category, so a scope named Load at level 2
        // writes "enter Load (level 2)" under that category.
        Trace.WriteLine("enter " + new string(a->name) + " (level " + a->level + ")", new string(a->traceId));
    }

    // wstring: data pointer (inline while the capacity is 7), its const form, end of string, growth
    internal static unsafe char* GetChars(std.wstring* a)
    {
        // A capacity below 8 means the characters sit in _Buf itself; from 8 up _Buf's first bytes
        // hold the heap pointer instead. Example: _Myres 7 reads _Buf directly, _Myres 15 follows
        // the stored pointer.
        return a->_Myres < 8u ? a->_Buf : *(char**)a->_Buf;
    }

    internal static unsafe char* GetConstChars(std.wstring* a)
    {
        // Returns the same pointer as GetChars.
        return GetChars(a);
    }

    internal static unsafe void SetEndOfString(std.wstring* a, uint _Newsize)
    {
        // The size is set before the write, but the write's position depends only on _Newsize, so
        // the order does not change the result.
        a->_Mysize = _Newsize;
        // Writes the terminator at index _Newsize, so the buffer must hold at least _Newsize + 1
        // chars; for size 5 the '\0' goes to index 5.
        GetChars(a)[_Newsize] = '\0';
    }

    // new heap buffer for _Newsize chars keeping the first _Oldlen
    internal static unsafe void GrowBuffer(std.wstring* a, uint _Newsize, uint _Oldlen)
    {
        // One extra char is reserved for the terminator: growing to 15 asks for 16 chars.
        char* ptr = AllocateChars(&a->_Alval, _Newsize + 1u);
        // Copying must happen while _Myres still has its old value, because GetChars decides from
        // _Myres where the current characters are.
        if (0u < _Oldlen)
        {
            CopyWideChars(ptr, GetChars(a), _Oldlen);
        }
        // An inline buffer (capacity below 8) was never allocated, so only a heap buffer is freed;
        // it is freed after the copy, since the copy reads from it.
        if (8u <= a->_Myres)
        {
            FreeBuffer(&a->_Alval, GetChars(a), a->_Myres + 1u);
        }
        *(char**)a->_Buf = ptr;
        // With the new capacity of at least 8, later GetChars calls follow the heap pointer just
        // stored into _Buf.
        a->_Myres = _Newsize;
        // Only _Oldlen characters survive, and the terminator goes right after them, so the string
        // keeps its length while its capacity becomes _Newsize.
        SetEndOfString(a, _Oldlen);
    }

    internal static unsafe char* AllocateWideChars(uint _Count, int hint)
    {
        // Returns uninitialized storage for _Count chars from the unmanaged heap.
        return Allocate<char>(_Count);
    }

    // append and assign _Count chars at _Ptr, which may lie inside the string itself
    internal static unsafe std.wstring* AppendChars(std.wstring* a, char* _Ptr, uint _Count)
    {
        // Source text inside this string is handed to Append by offset, because growing the
        // storage can free the buffer _Ptr points into, as GrowBuffer does with an old heap
        // buffer.
        if (IsPointerInside(a, _Ptr))
        {
            // The offset is _Ptr minus the start of this string's characters; for _Ptr at the
            // third char it is 2.
            return Append(a, a, (uint)(_Ptr - GetChars(a)), _Count);
        }
        // This check keeps size plus count below npos; for size 10 any count of 4294967285 or more
        // throws, so num and num + 1 cannot wrap.
        if (npos - a->_Mysize <= _Count)
        {
            ThrowLengthError(a);
        }
        // Example: size 3 plus 4 new chars gives num 7.
        uint num = a->_Mysize + _Count;
        // A count of zero skips the resize and leaves the string untouched; when ResizeStorage
        // returns false nothing is copied and the size stays as it was.
        if (0u < _Count && ResizeStorage(a, num, false))
        {
            // New characters go right after the old ones, at index _Mysize: for size 3 they fill
            // indexes 3 to 6, and SetEndOfString then puts '\0' at index 7.
            CopyWideChars(GetChars(a) + a->_Mysize, _Ptr, _Count);
            SetEndOfString(a, num);
        }
        return a;
    }

    internal static unsafe std.wstring* AssignChars(std.wstring* a, char* _Ptr, uint _Count)
    {
        // As in AppendChars, source text inside this string is passed to Assign by offset so
        // resizing cannot pull the buffer out from under _Ptr.
        if (IsPointerInside(a, _Ptr))
        {
            return Assign(a, a, (uint)(_Ptr - GetChars(a)), _Count);
        }
        // When ResizeStorage returns true the content is replaced: assigning 3 chars to a 10-char
        // string leaves size 3 with the terminator at index 3.
        if (ResizeStorage(a, _Count, false))
        {
            CopyWideChars(GetChars(a), _Ptr, _Count);
            SetEndOfString(a, _Count);
        }
        return a;
    }

    // out_of_range and length_error of strings and vectors
    internal static unsafe void ThrowOutOfRange(std.wstring* a)
    {
        // C++ out_of_range is raised as ArgumentOutOfRangeException naming the offset parameter.
        throw new ArgumentOutOfRangeException("_Off", "invalid string position");
    }

    internal static unsafe void ThrowLengthError(std.wstring* a)
    {
        // C++ length_error for strings is raised as ArgumentException.
        throw new ArgumentException("string too long");
    }

    internal static unsafe void ThrowVectorTooLong(std.PointContainer* a)
    {
        // The vector's length_error takes the same form as the string's, with its own message.
        throw new ArgumentException("vector<T> too long");
    }

    /// <summary>
    /// One factory for every subscript error, so each container's overload throws a new exception
    /// with the same type and message.
    /// </summary>
    private static Exception InvalidSubscript()
    {
        return new ArgumentOutOfRangeException("_Pos", "invalid vector<T> subscript");
    }

    /// <summary>
    /// Each overload below only picks the container type; all of them throw the exception built by
    /// InvalidSubscript.
    /// </summary>
    internal static unsafe void ThrowInvalidSubscript(std.PointContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.SectFaceVector* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.SegFaceVector* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.RingSectFaceList* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.ArcFaceList* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.CircFaceList* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.PolyFaceList* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.CcCollarList* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.CylContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.ConeContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.CirRectReductionContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.BoxContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.PaFaceList* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.PaFaceZeroWidthList* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.ElbowContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.NutContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.BallSegmentList* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.BallContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.CpCollarList* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.TorusContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.ConnectionPointContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.PolylineContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.CircularArcContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.CircleContainer* a) { throw InvalidSubscript(); }
    internal static unsafe void ThrowInvalidSubscript(std.EllipticalArcContainer* a) { throw InvalidSubscript(); }

    // vector<qmd_point>: destructor, orphaning of iterators (none without debugging), allocation, copy, destroy
    internal static unsafe void ReleasePointContainer(std.PointContainer* a)
    {
        ReleaseStorage(a);
    }

    internal static unsafe void OrphanAll(std._Container_base0* a)
    {
    }

    /// <summary>
    /// The points come back uninitialized; UninitializedCopyPoint or ConstructPointCopyAt must fill
    /// them before use.
    /// </summary>
    internal static unsafe qmd_point* AllocatePoints(uint _Count, int hint)
    {
        return Allocate<qmd_point>(_Count);
    }

    /// <summary>
    /// Unwraps the iterators to their raw pointers and copies as the pointer overload does,
    /// returning the end of the copy.
    /// </summary>
    internal static unsafe qmd_point* UninitializedCopyPoint(std.PointIterator _First, std.PointIterator _Last, qmd_point* _Dest, std.PointAllocator* _Al)
    {
        return UninitializedCopy(_First._Ptr, _Last._Ptr, _Dest);
    }

    /// <summary>
    /// A point is a plain block, so destroying one leaves its memory as it is; the storage itself
    /// goes back through delete.
    /// </summary>
    internal static unsafe void DestroyPoint(std.PointAllocator* _Al, qmd_point* _Ptr)
    {
    }

    // allocators of the model elements

    internal static unsafe qmd_sectface* AllocateSectfaces(uint _Count, int hint) { return Allocate<qmd_sectface>(_Count); }
    /// <summary>
    /// Every allocator here returns uninitialized storage for _Count elements from Allocate, to be
    /// filled by a copy or construct call and freed with delete.
    /// </summary>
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
    /// <summary>
    /// The copy and the plain form of each construct call do the same whole-block assignment, so
    /// code may call either.
    /// </summary>
    internal static unsafe void ConstructSectfaceCopyAt(std.SectFaceAllocator* _Al, qmd_sectface* _Pdest, qmd_sectface* _Src) { *_Pdest = *_Src; }
    /// <summary>
    /// A move here leaves _Src unchanged, since a plain block has nothing to hand over.
    /// </summary>
    internal static unsafe void ConstructSectfaceAt(std.SectFaceAllocator* _Al, qmd_sectface* _Pdest, qmd_sectface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructSegfaceCopyAt(std.SegFaceAllocator* _Al, qmd_segface* _Pdest, qmd_segface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructSegfaceAt(std.SegFaceAllocator* _Al, qmd_segface* _Pdest, qmd_segface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructRingSectfaceCopyAt(std.RingSectFaceAllocator* _Al, qmd_ringsectface* _Pdest, qmd_ringsectface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructRingSectfaceAt(std.RingSectFaceAllocator* _Al, qmd_ringsectface* _Pdest, qmd_ringsectface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructArcfaceCopyAt(std.ArcFaceAllocator* _Al, qmd_arcface* _Pdest, qmd_arcface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructArcfaceAt(std.ArcFaceAllocator* _Al, qmd_arcface* _Pdest, qmd_arcface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCircfaceCopyAt(std.CircFaceAllocator* _Al, qmd_circface* _Pdest, qmd_circface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCircfaceAt(std.CircFaceAllocator* _Al, qmd_circface* _Pdest, qmd_circface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPolyfaceCopyAt(std.PolyFaceAllocator* _Al, qmd_polyface* _Pdest, qmd_polyface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPolyfaceAt(std.PolyFaceAllocator* _Al, qmd_polyface* _Pdest, qmd_polyface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCccollarCopyAt(std.CcCollarAllocator* _Al, qmd_cccollar* _Pdest, qmd_cccollar* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCccollarAt(std.CcCollarAllocator* _Al, qmd_cccollar* _Pdest, qmd_cccollar* _Src) { *_Pdest = *_Src; }
    /// <summary>
    /// Cylinder and Nut follow the same pattern as the qmd element types.
    /// </summary>
    internal static unsafe void ConstructCylCopyAt(std.CylAllocator* _Al, Cylinder* _Pdest, Cylinder* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCylAt(std.CylAllocator* _Al, Cylinder* _Pdest, Cylinder* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructConeCopyAt(std.ConeAllocator* _Al, qmd_cone* _Pdest, qmd_cone* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructConeAt(std.ConeAllocator* _Al, qmd_cone* _Pdest, qmd_cone* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCirRectReductionCopyAt(std.CirRectReductionAllocator* _Al, qmd_Cir_Rect_Reduction* _Pdest, qmd_Cir_Rect_Reduction* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCirRectReductionAt(std.CirRectReductionAllocator* _Al, qmd_Cir_Rect_Reduction* _Pdest, qmd_Cir_Rect_Reduction* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructBoxCopyAt(std.BoxAllocator* _Al, qmd_box* _Pdest, qmd_box* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructBoxAt(std.BoxAllocator* _Al, qmd_box* _Pdest, qmd_box* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPafaceCopyAt(std.PaFaceAllocator* _Al, qmd_paface* _Pdest, qmd_paface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPafaceAt(std.PaFaceAllocator* _Al, qmd_paface* _Pdest, qmd_paface* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPafaceZeroWidthCopyAt(std.PaFaceZeroWidthAllocator* _Al, qmd_paface_zero_width* _Pdest, qmd_paface_zero_width* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPafaceZeroWidthAt(std.PaFaceZeroWidthAllocator* _Al, qmd_paface_zero_width* _Pdest, qmd_paface_zero_width* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructElbowCopyAt(std.ElbowAllocator* _Al, qmd_elbow* _Pdest, qmd_elbow* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructElbowAt(std.ElbowAllocator* _Al, qmd_elbow* _Pdest, qmd_elbow* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructNutCopyAt(std.NutAllocator* _Al, Nut* _Pdest, Nut* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructNutAt(std.NutAllocator* _Al, Nut* _Pdest, Nut* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructBallsegmentCopyAt(std.BallSegmentAllocator* _Al, qmd_ballsegment* _Pdest, qmd_ballsegment* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructBallsegmentAt(std.BallSegmentAllocator* _Al, qmd_ballsegment* _Pdest, qmd_ballsegment* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructBallCopyAt(std.BallAllocator* _Al, qmd_ball* _Pdest, qmd_ball* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructBallAt(std.BallAllocator* _Al, qmd_ball* _Pdest, qmd_ball* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCpcollarCopyAt(std.CpCollarAllocator* _Al, qmd_cpcollar* _Pdest, qmd_cpcollar* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCpcollarAt(std.CpCollarAllocator* _Al, qmd_cpcollar* _Pdest, qmd_cpcollar* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructTorusCopyAt(std.TorusAllocator* _Al, qmd_torus* _Pdest, qmd_torus* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructTorusAt(std.TorusAllocator* _Al, qmd_torus* _Pdest, qmd_torus* _Src) { *_Pdest = *_Src; }
    /// <summary>
    /// Connection points are constructed the same way, by whole-block assignment.
    /// </summary>
    internal static unsafe void ConstructConnectionPointCopyAt(std.ConnectionPointAllocator* _Al, qmd_connectionpoint* _Pdest, qmd_connectionpoint* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructConnectionPointAt(std.ConnectionPointAllocator* _Al, qmd_connectionpoint* _Pdest, qmd_connectionpoint* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPolylineCopyAt(std.PolylineAllocator* _Al, qmd_polyline* _Pdest, qmd_polyline* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructPolylineAt(std.PolylineAllocator* _Al, qmd_polyline* _Pdest, qmd_polyline* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCircularArcCopyAt(std.CircularArcAllocator* _Al, qmd_circular_arc* _Pdest, qmd_circular_arc* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCircularArcAt(std.CircularArcAllocator* _Al, qmd_circular_arc* _Pdest, qmd_circular_arc* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCircleCopyAt(std.CircleAllocator* _Al, qmd_circle* _Pdest, qmd_circle* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructCircleAt(std.CircleAllocator* _Al, qmd_circle* _Pdest, qmd_circle* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructEllipticalArcCopyAt(std.EllipticalArcAllocator* _Al, qmd_elliptical_arc* _Pdest, qmd_elliptical_arc* _Src) { *_Pdest = *_Src; }
    internal static unsafe void ConstructEllipticalArcAt(std.EllipticalArcAllocator* _Al, qmd_elliptical_arc* _Pdest, qmd_elliptical_arc* _Src) { *_Pdest = *_Src; }

    // copies into raw storage, returning the end of the copy
    internal static unsafe qmd_point* UninitializedCopyPoint(qmd_point* _First, qmd_point* _Last, qmd_point* _Dest, std.PointAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    /// <summary>
    /// Each copy returns _Dest plus the number of elements copied; copying 4 sectfaces returns
    /// _Dest + 4, where a following append continues.
    /// </summary>
    internal static unsafe qmd_sectface* UninitializedCopySectface(qmd_sectface* _First, qmd_sectface* _Last, qmd_sectface* _Dest, std.SectFaceAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_segface* UninitializedCopySegface(qmd_segface* _First, qmd_segface* _Last, qmd_segface* _Dest, std.SegFaceAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_ringsectface* UninitializedCopyRingSectface(qmd_ringsectface* _First, qmd_ringsectface* _Last, qmd_ringsectface* _Dest, std.RingSectFaceAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_arcface* UninitializedCopyArcface(qmd_arcface* _First, qmd_arcface* _Last, qmd_arcface* _Dest, std.ArcFaceAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_circface* UninitializedCopyCircface(qmd_circface* _First, qmd_circface* _Last, qmd_circface* _Dest, std.CircFaceAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_polyface* UninitializedCopyPolyface(qmd_polyface* _First, qmd_polyface* _Last, qmd_polyface* _Dest, std.PolyFaceAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_cccollar* UninitializedCopyCccollar(qmd_cccollar* _First, qmd_cccollar* _Last, qmd_cccollar* _Dest, std.CcCollarAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe Cylinder* UninitializedCopyCyl(Cylinder* _First, Cylinder* _Last, Cylinder* _Dest, std.CylAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_cone* UninitializedCopyCone(qmd_cone* _First, qmd_cone* _Last, qmd_cone* _Dest, std.ConeAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_Cir_Rect_Reduction* UninitializedCopyCirRectReduction(qmd_Cir_Rect_Reduction* _First, qmd_Cir_Rect_Reduction* _Last, qmd_Cir_Rect_Reduction* _Dest, std.CirRectReductionAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_box* UninitializedCopyBox(qmd_box* _First, qmd_box* _Last, qmd_box* _Dest, std.BoxAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_paface* UninitializedCopyPaface(qmd_paface* _First, qmd_paface* _Last, qmd_paface* _Dest, std.PaFaceAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_paface_zero_width* UninitializedCopyPafaceZeroWidth(qmd_paface_zero_width* _First, qmd_paface_zero_width* _Last, qmd_paface_zero_width* _Dest, std.PaFaceZeroWidthAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_elbow* UninitializedCopyElbow(qmd_elbow* _First, qmd_elbow* _Last, qmd_elbow* _Dest, std.ElbowAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe Nut* UninitializedCopyNut(Nut* _First, Nut* _Last, Nut* _Dest, std.NutAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_ballsegment* UninitializedCopyBallsegment(qmd_ballsegment* _First, qmd_ballsegment* _Last, qmd_ballsegment* _Dest, std.BallSegmentAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_ball* UninitializedCopyBall(qmd_ball* _First, qmd_ball* _Last, qmd_ball* _Dest, std.BallAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_cpcollar* UninitializedCopyCpcollar(qmd_cpcollar* _First, qmd_cpcollar* _Last, qmd_cpcollar* _Dest, std.CpCollarAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }
    internal static unsafe qmd_torus* UninitializedCopyTorus(qmd_torus* _First, qmd_torus* _Last, qmd_torus* _Dest, std.TorusAllocator* _Al) { return UninitializedCopy(_First, _Last, _Dest); }

    // destruction of a range: a plain block holds nothing to release
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetSectfaceIteratorTag(qmd_sectface* _First, qmd_sectface* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    /// <summary>
    /// Destroying a range does nothing, so releasing a container of these elements only means
    /// freeing its storage with delete.
    /// </summary>
    internal static unsafe void DestroySectfaceRange(qmd_sectface* _First, qmd_sectface* _Last, std.SectFaceAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    /// <summary>
    /// The tag value is default and carries no data; it only selects the matching Destroy overload.
    /// </summary>
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetSegfaceIteratorTag(qmd_segface* _First, qmd_segface* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroySegfaceRange(qmd_segface* _First, qmd_segface* _Last, std.SegFaceAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetRingSectfaceIteratorTag(qmd_ringsectface* _First, qmd_ringsectface* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyRingSectfaceRange(qmd_ringsectface* _First, qmd_ringsectface* _Last, std.RingSectFaceAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetArcfaceIteratorTag(qmd_arcface* _First, qmd_arcface* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyArcfaceRange(qmd_arcface* _First, qmd_arcface* _Last, std.ArcFaceAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetCircfaceIteratorTag(qmd_circface* _First, qmd_circface* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyCircfaceRange(qmd_circface* _First, qmd_circface* _Last, std.CircFaceAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetPolyfaceIteratorTag(qmd_polyface* _First, qmd_polyface* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyPolyfaceRange(qmd_polyface* _First, qmd_polyface* _Last, std.PolyFaceAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetCccollarIteratorTag(qmd_cccollar* _First, qmd_cccollar* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyCccollarRange(qmd_cccollar* _First, qmd_cccollar* _Last, std.CcCollarAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetCylIteratorTag(Cylinder* _First, Cylinder* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyCylRange(Cylinder* _First, Cylinder* _Last, std.CylAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetConeIteratorTag(qmd_cone* _First, qmd_cone* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyConeRange(qmd_cone* _First, qmd_cone* _Last, std.ConeAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetCirRectReductionIteratorTag(qmd_Cir_Rect_Reduction* _First, qmd_Cir_Rect_Reduction* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyCirRectReductionRange(qmd_Cir_Rect_Reduction* _First, qmd_Cir_Rect_Reduction* _Last, std.CirRectReductionAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetBoxIteratorTag(qmd_box* _First, qmd_box* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyBoxRange(qmd_box* _First, qmd_box* _Last, std.BoxAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetPafaceIteratorTag(qmd_paface* _First, qmd_paface* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyPafaceRange(qmd_paface* _First, qmd_paface* _Last, std.PaFaceAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetPafaceZeroWidthIteratorTag(qmd_paface_zero_width* _First, qmd_paface_zero_width* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyPafaceZeroWidthRange(qmd_paface_zero_width* _First, qmd_paface_zero_width* _Last, std.PaFaceZeroWidthAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetElbowIteratorTag(qmd_elbow* _First, qmd_elbow* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyElbowRange(qmd_elbow* _First, qmd_elbow* _Last, std.ElbowAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetNutIteratorTag(Nut* _First, Nut* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyNutRange(Nut* _First, Nut* _Last, std.NutAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetBallsegmentIteratorTag(qmd_ballsegment* _First, qmd_ballsegment* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyBallsegmentRange(qmd_ballsegment* _First, qmd_ballsegment* _Last, std.BallSegmentAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetBallIteratorTag(qmd_ball* _First, qmd_ball* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    internal static unsafe void DestroyBallRange(qmd_ball* _First, qmd_ball* _Last, std.BallAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
    internal static unsafe std._Nonscalar_ptr_iterator_tag GetCpcollarIteratorTag(qmd_cpcollar* _First, qmd_cpcollar* _Last) { return default(std._Nonscalar_ptr_iterator_tag); }
    /// <summary>
    /// The last range destructor is empty like the others, which keeps destroy-then-free valid for
    /// every element type in this file.
    /// </summary>
    internal static unsafe void DestroyCpcollarRange(qmd_cpcollar* _First, qmd_cpcollar* _Last, std.CpCollarAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag) { }
}
