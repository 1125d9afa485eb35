/*
 * Provides pointer-level helpers over native memory layouts: wide-char string routines built on
 * memcpy and memmove, bounds-checked element accessors and counts for many record vectors, the
 * allocate, destroy and release steps of a point vector, and three Revit curve helpers. A string
 * keeps its length in the word at offset 16, a capacity word at offset 20 and an allocator at
 * offset 24. A vector keeps begin, end and capacity-end words at offsets 0, 4 and 8, with an
 * allocator at 12. String edits follow one route: check the offset, clamp the count, call
 * ResizeStorage, copy, then call SetEndOfString. Each vector count divides the begin-to-end byte
 * span by the same stride its accessor multiplies by.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using Microsoft.VisualC;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

internal sealed partial class Module1
{
	/// <summary>
	/// Copy-assigns an exception pointer by passing both operands to __ExceptionPtrCopy, then
	/// returns a so assignments can chain.
	/// </summary>
	[SpecialName]
	internal static unsafe std._Exception_ptr* AssignExceptionPtr(std._Exception_ptr* a, std._Exception_ptr* _Rhs)
	{
		__ExceptionPtrCopy(a, _Rhs);
		return a;
	}

	/// <summary>
	/// Counts are in wide chars and each char is two bytes, so _N * 2 bytes are copied; 5 chars
	/// move 10 bytes. It uses memcpy, so the two ranges must not overlap.
	/// </summary>
	internal static unsafe char* wmemcpy(char* _S1, char* _S2, uint _N)
	{
		return (char*)memcpy(_S1, _S2, _N * 2u);
	}

	/// <summary>
	/// Uses the same byte doubling as wmemcpy but goes through memmove, which handles overlapping
	/// ranges. EraseRange depends on this when it shifts a string's tail down inside its own
	/// buffer.
	/// </summary>
	internal static unsafe char* wmemmove(char* _S1, char* _S2, uint _N)
	{
		return (char*)memmove(_S1, _S2, _N * 2u);
	}

	internal static unsafe char* CopyWideChars(char* _First1, char* _First2, uint _Count)
	{
		return Module1.wmemcpy(_First1, _First2, _Count);
	}

	internal static unsafe char* MoveWideChars(char* _First1, char* _First2, uint _Count)
	{
		return Module1.wmemmove(_First1, _First2, _Count);
	}

	internal static unsafe void CopyWideChar(char* _Left, char* _Right)
	{
		*(ushort*)_Left = *(ushort*)_Right;
	}

	/// <summary>
	/// Copy-assigns an iterator: a's two words at offsets 0 and 4 are cleared first, then _Right is
	/// assigned into a, and a is returned.
	/// </summary>
	[SpecialName]
	internal static unsafe std._Iterator_base12* ResetIterator(std._Iterator_base12* a, std._Iterator_base12* _Right)
	{
		*(int*)a = 0;
		*(int*)((int)a + 4) = 0;
		// Both link words are cleared before AssignIterator runs, so the target never keeps links from an old
		// container.
		Module1.AssignIterator(a, _Right);
		return a;
	}

	/// <summary>
	/// Copies the container's first word, its proxy pointer, into the iterator's first word. A null
	/// _Parent leaves the iterator unchanged.
	/// </summary>
	internal static unsafe void AttachIteratorToContainer(std._Iterator_base12* a, std._Container_base12* _Parent)
	{
		if (_Parent != null)
		{
			std._Container_proxy* ptr = (std._Container_proxy*)(*(int*)_Parent);
			*(int*)a = (int)ptr;
		}
	}

	[SpecialName]
	internal static unsafe std.bw* CopyBwAssign(std.bw* a, std.bw* c)
	{
		return a;
	}

	/// <summary>
	/// Part of a release chain: ReleaseIosFailure calls ReleaseSystemError, which calls this
	/// method, which calls ReleaseException. Each level reuses its base's release by casting the
	/// same pointer.
	/// </summary>
	internal static unsafe void ReleaseRuntimeError(std.runtime_error* a)
	{
		Module1.ReleaseException((std.exception*)a);
	}

	[SpecialName]
	internal static unsafe std.locale* AssignLocale(std.locale* a, std.locale* _Right)
	{
		*(int*)a = *(int*)_Right;
		// Both locale objects now refer to the same implementation word, and AddLocaleReference is called on it.
		Module1.AddLocaleReference(*(int*)a);
		return a;
	}

	internal static unsafe void ReleaseSystemError(std.system_error* a)
	{
		Module1.ReleaseRuntimeError((std.runtime_error*)a);
	}

	internal static unsafe void ReleaseIosFailure(std.ios_base.failure* a)
	{
		Module1.ReleaseSystemError((std.system_error*)a);
	}

	/// <summary>
	/// ReleaseModel always runs. The memory is freed only when bit 0 of c is set, so a caller destroying an
	/// embedded object passes 0.
	/// </summary>
	internal static unsafe void* DestroyModel(CGmModel* a, uint c)
	{
		Module1.ReleaseModel(a);
		if ((c & 1u) != 0u)
		{
			Module1.delete(a);
		}
		return a;
	}

	[SpecialName]
	internal static unsafe std.NativeCopyBlock* AssignDd(std.NativeCopyBlock* a, std.NativeCopyBlock* c)
	{
		return a;
	}

	/// <summary>
	/// Copies up to _Count wide chars of _Right, starting at _Roff, into a. _Roff beyond the source
	/// length goes to ThrowOutOfRange. The copied count is clamped to what remains, so with source length 10,
	/// _Roff 3 and _Count 4 exactly 4 chars are copied.
	/// </summary>
	internal static unsafe std.wstring* Assign(std.wstring* a, std.wstring* _Right, uint _Roff, uint _Count)
	{
		if (Module1.GetStringLength(_Right) < _Roff)
		{
			Module1.ThrowOutOfRange(a);
		}
		uint num = Module1.GetStringLength(_Right) - _Roff;
		if (_Count < num)
		{
			num = _Count;
		}
		// When a and _Right are the same string, nothing is copied: the tail after _Roff + num is
		// erased first and then the first _Roff chars, so the second erase's offsets are still
		// valid. For "abcdefgh" with _Roff 2 and _Count 3, erasing from 5 leaves "abcde", and
		// erasing 2 chars at 0 leaves "cde".
		if ((int)a == (int)_Right)
		{
			Module1.EraseRange(a, _Roff + num, Module1.npos);
			Module1.EraseRange(a, 0u, _Roff);
		}
		else if (Module1.ResizeStorage(a, num, false))
		{
			// Runs only when ResizeStorage returned true, which means num is above zero. The
			// source address is _Right's chars plus _Roff * 2 bytes, so _Roff 3 starts 6 bytes in.
			Module1.CopyWideChars(Module1.GetChars(a), (char*)((int)Module1.GetConstChars(_Right) + (int)(_Roff * 2u)), num);
			Module1.SetEndOfString(a, num);
		}
		return a;
	}

	/// <summary>
	/// Reads the length in chars from the word at offset 16. EraseRange, ResizeStorage and Append
	/// read that same word directly.
	/// </summary>
	internal static unsafe uint GetStringLength(std.wstring* a)
	{
		return (uint)(*(int*)((int)a + 16));
	}

	/// <summary>
	/// Moves a string back into its inline storage. If _Built is set and the capacity word at
	/// offset 20 is 8 or more, word 0 holds a separate buffer: the first _Newsize chars are copied
	/// into the object's own bytes and the buffer, capacity + 1 chars, goes to FreeBuffer. The
	/// capacity word is then set to 7 and the length to _Newsize, so _Newsize must fit inline;
	/// ResizeStorage passes only values below 8.
	/// </summary>
	internal static unsafe void ResetBuffer(std.wstring* a, [MarshalAs(UnmanagedType.U1)] bool _Built, uint _Newsize)
	{
		if (_Built && 8u <= (uint)(*(int*)((int)a + 20)))
		{
			char* ptr = (char*)(*(int*)a);
			if (0u < _Newsize)
			{
				Module1.CopyWideChars((char*)a, ptr, _Newsize);
			}
			Module1.FreeBuffer((std.CharAllocator*)((int)a + 24), ptr, (uint)(*(int*)((int)a + 20) + 1));
		}
		*(int*)((int)a + 20) = 7;
		Module1.SetEndOfString(a, _Newsize);
	}

	/// <summary>
	/// Copies _Al into the holder's allocator slot at offset 24, the same offset that wstring
	/// methods use for their allocator.
	/// </summary>
	internal static unsafe std.WideStringHolder* InitAllocatorHolder(std.WideStringHolder* a, std.CharAllocator* _Al)
	{
		Module1.CopyAllocator((std.CharAllocator*)((int)a + 24), _Al);
		return a;
	}

	internal static unsafe void DisposeAllocatorHolder(std.WideStringHolder* a)
	{
	}

	[SpecialName]
	internal static unsafe std.CharAllocator* CopyAllocator(std.CharAllocator* a, std.CharAllocator* c)
	{
		return a;
	}

	/// <summary>
	/// Removes up to _Count chars at _Off and moves the tail down over them. _Off beyond the length
	/// goes to ThrowOutOfRange. _Count is clamped so it never runs past the end, so erasing 5 at offset 8 of a
	/// 10-char string removes 2.
	/// </summary>
	internal static unsafe std.wstring* EraseRange(std.wstring* a, uint _Off, uint _Count)
	{
		if ((uint)(*(int*)((int)a + 16)) < _Off)
		{
			Module1.ThrowOutOfRange(a);
		}
		if ((uint)(*(int*)((int)a + 16) - (int)_Off) < _Count)
		{
			_Count = (uint)(*(int*)((int)a + 16)) - _Off;
		}
		// A zero count, including the case where _Off equals the length, skips both the move and
		// SetEndOfString and leaves the string untouched.
		if (0u < _Count)
		{
			// The chars after the erased block, length - _Off - _Count of them, are moved down
			// with MoveWideChars because source and destination overlap. Example: length 10, _Off
			// 2 and _Count 3 move 5 chars from index 5 to index 2 and set the length to 7.
			Module1.MoveWideChars((char*)((int)Module1.GetChars(a) + (int)(_Off * 2u)), (char*)((int)Module1.GetChars(a) + (int)(_Off * 2u) + (int)(_Count * 2u)), (uint)(*(int*)((int)a + 16)) - _Off - _Count);
			Module1.SetEndOfString(a, (uint)(*(int*)((int)a + 16)) - _Count);
		}
		return a;
	}

	/// <summary>
	/// Makes room for _Newsize chars. If _Newsize is above the capacity word, GrowBuffer grows the
	/// buffer and keeps the current length's chars. With _Trim set and _Newsize below 8,
	/// ResetBuffer returns the string to inline storage and keeps min(_Newsize, length) chars. A
	/// size of 0 empties the string. The result is true only for a nonzero _Newsize, and callers
	/// use it to decide whether to copy.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ResizeStorage(std.wstring* a, uint _Newsize, [MarshalAs(UnmanagedType.U1)] bool _Trim)
	{
		// Sizes above GetMaxSize go to ThrowLengthError before any allocation.
		if (Module1.GetMaxSize(a) < _Newsize)
		{
			Module1.ThrowLengthError(a);
		}
		int num;
		if ((uint)(*(int*)((int)a + 20)) < _Newsize)
		{
			Module1.GrowBuffer(a, _Newsize, (uint)(*(int*)((int)a + 16)));
		}
		else if (_Trim && _Newsize < 8u)
		{
			num = ((_Newsize < (uint)(*(int*)((int)a + 16))) ? ((int)_Newsize) : ((int)(*(int*)((int)a + 16))));
			Module1.ResetBuffer(a, true, (uint)num);
		}
		else if (_Newsize == 0u)
		{
			Module1.SetEndOfString(a, 0u);
		}
		num = ((_Newsize > 0u) ? 1 : 0);
		return num != 0;
	}

	/// <summary>
	/// _Count is accepted for the allocator interface, but delete frees the block by its pointer
	/// alone.
	/// </summary>
	internal static unsafe void FreeBuffer(std.CharAllocator* a, char* _Ptr, uint _Count)
	{
		Module1.delete(_Ptr);
	}

	/// <summary>
	/// Returns one less than the allocator maximum, with a floor of 1. With the 2147483647 from
	/// GetMaxAllocCount this gives 2147483646, and ResizeStorage rejects any size above it.
	/// </summary>
	internal static unsafe uint GetMaxSize(std.wstring* a)
	{
		uint num = Module1.GetMaxAllocCount((std.CharAllocator*)((int)a + 24));
		return ((num <= 1u) ? 1u : (num - 1u));
	}

	internal static unsafe char* AllocateChars(std.CharAllocator* a, uint _Count)
	{
		return Module1.AllocateWideChars(_Count, 0);
	}

	internal static unsafe uint GetMaxAllocCount(std.CharAllocator* a)
	{
		uint num = 2147483647u;
		return ((num <= 0u) ? 1u : num);
	}

	/// <summary>
	/// Counts chars up to the terminating null with wcslen. Append(char*) and Assign(char*) take
	/// their length from here, so _First must be null-terminated.
	/// </summary>
	internal static unsafe uint GetWideLength(char* _First)
	{
		return (uint)Module1.wcslen(_First);
	}

	/// <summary>
	/// Fills the scope's four words (trace id pointer, level, a zeroed word, name pointer) before
	/// EnterTraceScope runs, so EnterTraceScope sees a fully initialised scope.
	/// </summary>
	internal static unsafe MTraceInternal.CTraceScope* InitTraceScope(MTraceInternal.CTraceScope* a, char* traceId, uint level, sbyte* name)
	{
		*(int*)a = (int)traceId;
		*(int*)((int)a + 4) = (int)level;
		*(int*)((int)a + 8) = 0;
		*(int*)((int)a + 12) = (int)name;
		Module1.EnterTraceScope(a);
		return a;
	}

	internal static unsafe std.wstring* AppendOperator(std.wstring* a, std.wstring* _Right)
	{
		return Module1.Append(a, _Right);
	}

	internal static unsafe std.wstring* AppendOperator(std.wstring* a, char* _Ptr)
	{
		return Module1.Append(a, _Ptr);
	}

	internal static unsafe char* GetDataPointer(std.wstring* a)
	{
		return Module1.GetConstChars(a);
	}

	/// <summary>
	/// Appends all of _Right by passing offset 0 and count npos; the four-argument Append clamps
	/// that count to _Right's length.
	/// </summary>
	internal static unsafe std.wstring* Append(std.wstring* a, std.wstring* _Right)
	{
		return Module1.Append(a, _Right, 0u, Module1.npos);
	}

	internal static unsafe std.wstring* Append(std.wstring* a, char* _Ptr)
	{
		return Module1.AppendChars(a, _Ptr, Module1.GetWideLength(_Ptr));
	}

	internal static unsafe std.wstring* Assign(std.wstring* a, char* _Ptr)
	{
		return Module1.AssignChars(a, _Ptr, Module1.GetWideLength(_Ptr));
	}

	internal static unsafe std.CharAllocator* CopyAllocator(std.CharAllocator* a)
	{
		return a;
	}

	internal static unsafe std.wstring* AssignStringCopy(std.wstring* a, std.wstring* _Right)
	{
		return Module1.AssignAll(a, _Right);
	}

	/// <summary>
	/// Appends up to _Count chars of _Right starting at _Roff. The count is clamped to the source
	/// remainder. If the resulting length would reach Module1.npos, the call goes to ThrowLengthError before
	/// anything is written.
	/// </summary>
	internal static unsafe std.wstring* Append(std.wstring* a, std.wstring* _Right, uint _Roff, uint _Count)
	{
		if (Module1.GetStringLength(_Right) < _Roff)
		{
			Module1.ThrowOutOfRange(a);
		}
		uint num = Module1.GetStringLength(_Right) - _Roff;
		if (num < _Count)
		{
			_Count = num;
		}
		// This check runs after clamping, so it tests the count that would actually be written.
		// Example: if npos minus the length is 10, appending 10 chars is rejected, while 9 chars
		// go ahead.
		if ((uint)((int)Module1.npos - *(int*)((int)a + 16)) <= _Count)
		{
			Module1.ThrowLengthError(a);
		}
		if (0u < _Count)
		{
			num = (uint)(*(int*)((int)a + 16)) + _Count;
			if (Module1.ResizeStorage(a, num, false))
			{
				// The copy target is the old end, begin + length * 2 bytes, read before
				// SetEndOfString stores the new length. Example: appending 3 chars to a 4-char
				// string writes at char index 4 and sets the length to 7.
				Module1.CopyWideChars((char*)((int)Module1.GetChars(a) + *(int*)((int)a + 16) * 2), (char*)((int)Module1.GetConstChars(_Right) + (int)(_Roff * 2u)), _Count);
				Module1.SetEndOfString(a, num);
			}
		}
		return a;
	}

	/// <summary>
	/// Copies the string's allocator at offset 24 into c and returns c.
	/// </summary>
	internal static unsafe std.CharAllocator* CopyAllocatorOut(std.wstring* a, std.CharAllocator* c)
	{
		Module1.CopyAllocator(c, (std.CharAllocator*)((int)a + 24));
		return c;
	}

	/// <summary>
	/// Offset 0 with count npos clamps to the whole of _Right, so a becomes a full copy of _Right.
	/// If a and _Right are the same string, it is left as it was.
	/// </summary>
	internal static unsafe std.wstring* AssignAll(std.wstring* a, std.wstring* _Right)
	{
		return Module1.Assign(a, _Right, 0u, Module1.npos);
	}

	/// <summary>
	/// True only for a non-null pointer in the half-open byte range from the buffer start to start
	/// + length * 2. A pointer to the terminator slot therefore counts as outside.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsPointerInside(std.wstring* a, char* _Ptr)
	{
		return (!(_Ptr == null) && (uint)_Ptr >= (uint)Module1.GetChars(a) && (uint)_Ptr < (uint)((int)Module1.GetChars(a) + *(int*)((int)a + 16) * 2));
	}

	internal static unsafe std.CharAllocator* ForwardAllocator(std.CharAllocator* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.wstring* ForwardString(std.wstring* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// EqualAllocator returns true for every pair, so this always yields false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool NotEqualAllocator(std.CharAllocator* _Left, std.CharAllocator* _Right)
	{
		return !Module1.EqualAllocator(_Left, _Right);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool EqualAllocator(std.CharAllocator* a, std.CharAllocator* c)
	{
		return true;
	}

	/// <summary>
	/// Builds an arc concentric with sourceArc at radius sourceArc.Radius + offsetPostvNegtv; a
	/// negative offset shrinks it. A result of zero or less sets *iErr to -1 and returns sourceArc
	/// itself, while success leaves *iErr as the caller set it. Each end point and pntOnSourceArc
	/// is projected from the centre onto the new radius, so with radius 2 and offset 1 an end point
	/// at (2,0,0) about the origin moves to (3,0,0).
	/// </summary>
	internal static unsafe Arc OffsetArcOutward(Autodesk.Revit.ApplicationServices.Application m_revit, Arc sourceArc, XYZ pntOnSourceArc, double offsetPostvNegtv, int* iErr)
	{
		Arc result;
		double radius = sourceArc.Radius + offsetPostvNegtv;
		if (radius < 0.0 || radius == 0.0)
		{
			*iErr = -1;
			result = sourceArc;
		}
		else
		{
			XYZ center = sourceArc.Center;
			XYZ end0 = sourceArc.get_EndPoint(0);
			XYZ end1 = sourceArc.get_EndPoint(1);
			XYZ direction = end0.Subtract(center);
			// The vector is normalised before scaling, so the new point lies exactly radius from
			// the centre whatever the source radius is.
			direction = direction.Divide(direction.GetLength());
			XYZ newEnd0 = center.Add(direction.Multiply(radius));
			direction = end1.Subtract(center);
			direction = direction.Divide(direction.GetLength());
			XYZ newEnd1 = center.Add(direction.Multiply(radius));
			direction = pntOnSourceArc.Subtract(center);
			direction = direction.Divide(direction.GetLength());
			XYZ newPointOnArc = center.Add(direction.Multiply(radius));
			// Arc.Create takes newEnd1 as its first end and newEnd0 as its second. The projected
			// pntOnSourceArc lies in the same direction from the centre as on the source arc, so
			// the new arc bulges toward the same side.
			result = Arc.Create(newEnd1, newEnd0, newPointOnArc);
		}
		return result;
	}

	/// <summary>
	/// Returns the point on the line from the centre through the chord midpoint at distance |radius
	/// / cos(angle / 2)|, where angle is the swept angle Length / radius. This is where the
	/// tangents at the two end points meet. For radius 1 and a quarter arc, angle is π/2 and the
	/// point is √2 ≈ 1.414 from the centre.
	/// </summary>
	internal static unsafe XYZ ComputeArcCenter(Autodesk.Revit.ApplicationServices.Application m_revit, Arc sourceArc, int* iErr)
	{
		XYZ result;
		double radius = sourceArc.Radius;
		double angle = sourceArc.Length / radius;
		XYZ center = sourceArc.Center;
		// Math.Abs keeps the distance positive when the swept angle exceeds π, where the
		// half-angle cosine is negative.
		double distance = Math.Abs(radius / Math.Cos(angle / 2.0));
		XYZ end0 = sourceArc.get_EndPoint(0);
		XYZ end1 = sourceArc.get_EndPoint(1);
		XYZ direction = end1.Subtract(end0);
		// Coincident end points give a zero-length chord with no direction to normalise, so *iErr
		// becomes -1 and the centre is returned.
		if (direction.GetLength() == 0.0)
		{
			*iErr = -1;
			result = center;
		}
		else
		{
			direction = direction.Divide(direction.GetLength());
			double chordLength = end0.DistanceTo(end1);
			XYZ chordMidpoint = end0.Add(direction.Multiply(chordLength / 2.0));
			direction = chordMidpoint.Subtract(center);
			// A chord through the centre, as on a half circle, has its midpoint at the centre and
			// so gives no direction; *iErr is -1 and the centre is returned. Only the successful
			// path below sets *iErr to 0.
			if (direction.GetLength() == 0.0)
			{
				*iErr = -1;
				result = center;
			}
			else
			{
				direction = direction.Divide(direction.GetLength());
				*iErr = 0;
				result = center.Add(direction.Multiply(distance));
			}
		}
		return result;
	}

	/// <summary>
	/// Bounds _ellipse from parameter 0 to the smallest U among its intersections with an unbound
	/// line through its centre along _dir, and returns the same, now modified, ellipse.
	/// endParameter starts at 6.283185307179586 and only ever decreases, so if no intersection has
	/// a smaller U the bound runs from 0 to that starting value.
	/// </summary>
	internal static Ellipse TrimEllipseToLine(Ellipse _ellipse, Autodesk.Revit.ApplicationServices.Application _rvtApp, XYZ _dir)
	{
		double endParameter = 6.283185307179586;
		Line line = Line.CreateUnbound(_ellipse.Center, _dir);
		IntersectionResultArray intersectionResultArray = null;
		_ellipse.Intersect(line, out intersectionResultArray);
		// The ?? covers a null out array by looping over an empty array instead, which runs zero
		// times.
		IEnumerator enumerator = (intersectionResultArray ?? new IntersectionResultArray()).GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				IntersectionResult intersectionResult = (IntersectionResult)enumerator.Current;
				double u = intersectionResult.UVPoint.U;
				if (u < endParameter)
				{
					endParameter = u;
				}
			}
		}
		finally
		{
			if (enumerator is IDisposable)
			{
				(enumerator as IDisposable).Dispose();
			}
		}
		_ellipse.MakeBound(0.0, endParameter);
		return _ellipse;
	}

	/// <summary>
	/// Placement form: no memory is allocated. The caller's _Where is returned as the object's
	/// storage.
	/// </summary>
	[SpecialName]
	internal static unsafe void* @new(uint _Size, void* _Where)
	{
		return _Where;
	}

	internal static unsafe void delete(void* a, void* c)
	{
	}

	internal static unsafe void AdoptIterator(std._Iterator_base0* a, void* c)
	{
	}

	/// <summary>
	/// Follows the same flag rule as DestroyModel: ReleaseReader always runs, and delete only when bit 0 of c
	/// is set.
	/// </summary>
	internal static unsafe void* DestroyReader(CReadQmd* a, uint c)
	{
		Module1.ReleaseReader(a);
		if ((c & 1u) != 0u)
		{
			Module1.delete(a);
		}
		return a;
	}

	/// <summary>
	/// Releases the point container embedded at offset 4 of the polyline record.
	/// </summary>
	internal static unsafe void ReleasePolyline(qmd_polyline* a)
	{
		Module1.ReleasePointContainer((std.PointContainer*)((int)a + 4));
	}

	/// <summary>
	/// The count is the byte span from begin (word 0) to end (word 4) divided by the 24-byte
	/// element size that GetPointAt also uses, so 72 bytes give 3 points.
	/// </summary>
	internal static unsafe uint GetPolylinePointCount(std.PointContainer* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 24);
	}

	/// <summary>
	/// Valid positions run from 0 to count - 1; a position equal to the count or above goes to
	/// ThrowInvalidSubscript. The element address is begin + _Pos * 24, so position 2 lies 48 bytes
	/// in.
	/// </summary>
	internal static unsafe qmd_point* GetPointAt(std.PointContainer* a, uint _Pos)
	{
		if (Module1.GetPolylinePointCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_point*)(*(int*)a + (int)(_Pos * 24u));
	}

	/// <summary>
	/// Follows the same checked pattern as GetPointAt with a 146-byte stride, so position 2 lies
	/// 292 bytes past begin. Each accessor below differs only in its stride and its matching count
	/// method.
	/// </summary>
	internal static unsafe qmd_sectface* GetSectFaceAt(std.SectFaceVector* a, uint _Pos)
	{
		if (Module1.GetSectFaceCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_sectface*)(*(int*)a + (int)(_Pos * 146u));
	}

	internal static unsafe qmd_segface* GetSegFaceAt(std.SegFaceVector* a, uint _Pos)
	{
		if (Module1.GetSegFaceCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_segface*)(*(int*)a + (int)(_Pos * 146u));
	}

	internal static unsafe qmd_ringsectface* GetRingSectFaceAt(std.RingSectFaceList* a, uint _Pos)
	{
		if (Module1.GetRingSectFaceCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_ringsectface*)(*(int*)a + (int)(_Pos * 226u));
	}

	internal static unsafe qmd_arcface* GetArcFaceAt(std.ArcFaceList* a, uint _Pos)
	{
		if (Module1.GetArcFaceCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_arcface*)(*(int*)a + (int)(_Pos * 154u));
	}

	internal static unsafe qmd_circface* GetCircFaceAt(std.CircFaceList* a, uint _Pos)
	{
		if (Module1.GetCircFaceCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_circface*)(*(int*)a + (int)(_Pos * 74u));
	}

	internal static unsafe qmd_polyface* GetPolyFaceAt(std.PolyFaceList* a, uint _Pos)
	{
		if (Module1.GetPolyFaceCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_polyface*)(*(int*)a + (int)(_Pos * 278u));
	}

	/// <summary>
	/// Uses the same address arithmetic as GetPolyFaceAt but skips the count check, so the caller
	/// must keep _Pos below GetPolyFaceCount.
	/// </summary>
	internal static unsafe qmd_polyface* GetPolyFaceAtUnchecked(std.PolyFaceList* a, uint _Pos)
	{
		return (qmd_polyface*)(*(int*)a + (int)(_Pos * 278u));
	}

	internal static unsafe qmd_cccollar* GetCollarAt(std.CcCollarList* a, uint _Pos)
	{
		if (Module1.GetCollarCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_cccollar*)(*(int*)a + (int)(_Pos * 122u));
	}

	internal static unsafe Cylinder* GetCylinderAt(std.CylContainer* a, uint _Pos)
	{
		if (Module1.GetCylinderCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (Cylinder*)(*(int*)a + (int)(_Pos * 108u));
	}

	internal static unsafe qmd_cone* GetConeAt(std.ConeContainer* a, uint _Pos)
	{
		if (Module1.GetConeCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_cone*)(*(int*)a + (int)(_Pos * 170u));
	}

	internal static unsafe qmd_Cir_Rect_Reduction* GetCirRectReductionAt(std.CirRectReductionContainer* a, uint _Pos)
	{
		if (Module1.GetCirRectReductionCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_Cir_Rect_Reduction*)(*(int*)a + (int)(_Pos * 170u));
	}

	internal static unsafe qmd_box* GetBoxAt(std.BoxContainer* a, uint _Pos)
	{
		if (Module1.GetBoxCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_box*)(*(int*)a + (int)(_Pos * 210u));
	}

	internal static unsafe qmd_paface* GetPaFaceAt(std.PaFaceList* a, uint _Pos)
	{
		if (Module1.GetPaFaceCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_paface*)(*(int*)a + (int)(_Pos * 154u));
	}

	internal static unsafe qmd_paface_zero_width* GetPaFaceZeroWidthAt(std.PaFaceZeroWidthList* a, uint _Pos)
	{
		if (Module1.GetPaFaceZeroWidthCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_paface_zero_width*)(*(int*)a + (int)(_Pos * 106u));
	}

	internal static unsafe qmd_elbow* GetElbowAt(std.ElbowContainer* a, uint _Pos)
	{
		if (Module1.GetElbowCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_elbow*)(*(int*)a + (int)(_Pos * 114u));
	}

	internal static unsafe Nut* GetNutAt(std.NutContainer* a, uint _Pos)
	{
		if (Module1.GetNutCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (Nut*)(*(int*)a + (int)(_Pos * 102u));
	}

	internal static unsafe qmd_ballsegment* GetBallSegmentAt(std.BallSegmentList* a, uint _Pos)
	{
		if (Module1.GetBallSegmentCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_ballsegment*)(*(int*)a + (int)(_Pos * 122u));
	}

	internal static unsafe qmd_ball* GetBallAt(std.BallContainer* a, uint _Pos)
	{
		if (Module1.GetBallCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_ball*)(*(int*)a + (int)(_Pos * 42u));
	}

	internal static unsafe qmd_cpcollar* GetCpCollarAt(std.CpCollarList* a, uint _Pos)
	{
		if (Module1.GetCpCollarCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_cpcollar*)(*(int*)a + (int)(_Pos * 114u));
	}

	internal static unsafe qmd_torus* GetTorusAt(std.TorusContainer* a, uint _Pos)
	{
		if (Module1.GetTorusCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_torus*)(*(int*)a + (int)(_Pos * 74u));
	}

	internal static unsafe qmd_connectionpoint* GetConnectionPointAt(std.ConnectionPointContainer* a, uint _Pos)
	{
		if (Module1.GetConnectionPointCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_connectionpoint*)(*(int*)a + (int)(_Pos * 164u));
	}

	internal static unsafe qmd_polyline* GetPolylineAt(std.PolylineContainer* a, uint _Pos)
	{
		if (Module1.GetPolylineCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_polyline*)(*(int*)a + (int)(_Pos * 30u));
	}

	internal static unsafe qmd_circular_arc* GetCircularArcAt(std.CircularArcContainer* a, uint _Pos)
	{
		if (Module1.GetCircularArcCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_circular_arc*)(*(int*)a + (int)(_Pos * 190u));
	}

	internal static unsafe qmd_circle* GetCircleAt(std.CircleContainer* a, uint _Pos)
	{
		if (Module1.GetCircleCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_circle*)(*(int*)a + (int)(_Pos * 70u));
	}

	internal static unsafe qmd_elliptical_arc* GetEllipticalArcAt(std.EllipticalArcContainer* a, uint _Pos)
	{
		if (Module1.GetEllipticalArcCount(a) <= _Pos)
		{
			Module1.ThrowInvalidSubscript(a);
		}
		return (qmd_elliptical_arc*)(*(int*)a + (int)(_Pos * 126u));
	}

	/// <summary>
	/// BeginOf wraps word 0 and EndOf wraps word 4. Walking from one to the other visits exactly
	/// GetPolylinePointCount elements, and an empty container gives two equal iterators.
	/// </summary>
	internal static unsafe std.PointIterator* BeginOf(std.PointContainer* a, std.PointIterator* c)
	{
		Module1.InitIteratorAt(c, (qmd_point*)(*(int*)a), (std._Container_base0*)a);
		return c;
	}

	internal static unsafe std.PointIterator* EndOf(std.PointContainer* a, std.PointIterator* c)
	{
		Module1.InitIteratorAt(c, (qmd_point*)(*(int*)((int)a + 4)), (std._Container_base0*)a);
		return c;
	}

	/// <summary>
	/// Begins by zeroing begin, end and capacity-end, so a zero _Capacity leaves an empty vector
	/// and returns false without allocating.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReserveStorage(std.PointContainer* a, uint _Capacity)
	{
		*(int*)a = 0;
		*(int*)((int)a + 4) = 0;
		*(int*)((int)a + 8) = 0;
		bool result;
		if (_Capacity == 0u)
		{
			result = false;
		}
		else
		{
			// Requests above the allocator maximum go to ThrowVectorTooLong. Otherwise begin equals end and the
			// capacity end sits _Capacity * 24 bytes further on.
			if (Module1.GetCapacity(a) < _Capacity)
			{
				Module1.ThrowVectorTooLong(a);
			}
			else
			{
				*(int*)a = (int)Module1.AllocatePoints((std.PointAllocator*)((int)a + 12), _Capacity);
				*(int*)((int)a + 4) = *(int*)a;
				*(int*)((int)a + 8) = *(int*)a + (int)_Capacity * 24;
			}
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Tears down in a fixed order: OrphanAll detaches iterators, DestroyRange destroys each live
	/// element, then FreeStorage releases a block sized as (capacity-end - begin) / 24 points. The
	/// three words are zeroed either way, so a second call finds begin at 0 and does nothing more.
	/// </summary>
	internal static unsafe void ReleaseStorage(std.PointContainer* a)
	{
		if (*(int*)a != 0)
		{
			Module1.OrphanAll((std._Container_base0*)a);
			Module1.DestroyRange(a, (qmd_point*)(*(int*)a), (qmd_point*)(*(int*)((int)a + 4)));
			Module1.FreeStorage((std.PointAllocator*)((int)a + 12), (qmd_point*)(*(int*)a), (uint)((*(int*)((int)a + 8) - *(int*)a) / 24));
		}
		*(int*)a = 0;
		*(int*)((int)a + 4) = 0;
		*(int*)((int)a + 8) = 0;
	}

	/// <summary>
	/// Sets the allocator at offset 12, then leaves the vector empty with all three pointer words
	/// at zero.
	/// </summary>
	internal static unsafe std.PointVectorHolder* InitVectorAllocator(std.PointVectorHolder* a, std.PointAllocator* _Al)
	{
		Module1.AssignAllocatorRef((std.PointAllocator*)((int)a + 12), _Al);
		*(int*)a = 0;
		*(int*)((int)a + 4) = 0;
		*(int*)((int)a + 8) = 0;
		return a;
	}

	internal static unsafe void DisposePointVectorHolder(std.PointVectorHolder* a)
	{
	}

	[SpecialName]
	internal static unsafe std.PointAllocator* AssignAllocatorRef(std.PointAllocator* a, std.PointAllocator* c)
	{
		return a;
	}

	/// <summary>
	/// Divides end minus begin by the 146-byte stride that GetSectFaceAt uses, so 438 bytes give 3
	/// faces. Each count method below pairs with its accessor's stride in the same way.
	/// </summary>
	internal static unsafe uint GetSectFaceCount(std.SectFaceVector* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 146);
	}

	internal static unsafe uint GetSegFaceCount(std.SegFaceVector* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 146);
	}

	internal static unsafe uint GetRingSectFaceCount(std.RingSectFaceList* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 226);
	}

	internal static unsafe uint GetArcFaceCount(std.ArcFaceList* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 154);
	}

	internal static unsafe uint GetCircFaceCount(std.CircFaceList* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 74);
	}

	internal static unsafe uint GetPolyFaceCount(std.PolyFaceList* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 278);
	}

	internal static unsafe uint GetCollarCount(std.CcCollarList* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 122);
	}

	internal static unsafe uint GetCylinderCount(std.CylContainer* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 108);
	}

	internal static unsafe uint GetConeCount(std.ConeContainer* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 170);
	}

	internal static unsafe uint GetCirRectReductionCount(std.CirRectReductionContainer* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 170);
	}

	internal static unsafe uint GetBoxCount(std.BoxContainer* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 210);
	}

	internal static unsafe uint GetPaFaceCount(std.PaFaceList* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 154);
	}

	internal static unsafe uint GetPaFaceZeroWidthCount(std.PaFaceZeroWidthList* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 106);
	}

	internal static unsafe uint GetElbowCount(std.ElbowContainer* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 114);
	}

	internal static unsafe uint GetNutCount(std.NutContainer* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 102);
	}

	internal static unsafe uint GetBallSegmentCount(std.BallSegmentList* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 122);
	}

	internal static unsafe uint GetBallCount(std.BallContainer* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 42);
	}

	internal static unsafe uint GetCpCollarCount(std.CpCollarList* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 114);
	}

	internal static unsafe uint GetTorusCount(std.TorusContainer* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 74);
	}

	internal static unsafe uint GetConnectionPointCount(std.ConnectionPointContainer* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 164);
	}

	internal static unsafe uint GetPolylineCount(std.PolylineContainer* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 30);
	}

	internal static unsafe uint GetCircularArcCount(std.CircularArcContainer* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 190);
	}

	internal static unsafe uint GetCircleCount(std.CircleContainer* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 70);
	}

	internal static unsafe uint GetEllipticalArcCount(std.EllipticalArcContainer* a)
	{
		return (uint)((*(int*)((int)a + 4) - *(int*)a) / 126);
	}

	/// <summary>
	/// Returns the allocator's maximum element count from GetMaxAllocatorSize, not the space
	/// currently reserved. ReserveStorage compares requests against this value.
	/// </summary>
	internal static unsafe uint GetCapacity(std.PointContainer* a)
	{
		return Module1.GetMaxAllocatorSize((std.PointAllocator*)((int)a + 12));
	}

	internal static unsafe void DestroyRange(std.PointContainer* a, qmd_point* _First, qmd_point* _Last)
	{
		Module1.DestroyPoints(_First, _Last, (std.PointAllocator*)((int)a + 12));
	}

	internal static unsafe void FreeStorage(std.PointAllocator* a, qmd_point* _Ptr, uint _Count)
	{
		Module1.delete(_Ptr);
	}

	internal static unsafe qmd_point* AllocatePoints(std.PointAllocator* a, uint _Count)
	{
		return Module1.AllocatePoints(_Count, 0);
	}

	internal static unsafe std.PointIterator* InitIteratorAt(std.PointIterator* a, qmd_point* _Parg, std._Container_base0* _Pvector)
	{
		*(int*)a = (int)_Parg;
		Module1.AdoptIterator((std._Iterator_base0*)a, _Pvector);
		return a;
	}

	internal static unsafe uint GetMaxAllocatorSize(std.PointAllocator* a)
	{
		uint num = 178956970u;
		return ((num <= 0u) ? 1u : num);
	}

	/// <summary>
	/// Forwards to UninitializedCopyPoint with the container's allocator at offset 12, copying
	/// [_First, _Last) into raw storage at _Ptr.
	/// </summary>
	internal static unsafe qmd_point* UninitializedCopyRange(std.PointContainer* a, std.PointIterator _First, std.PointIterator _Last, qmd_point* _Ptr)
	{
		return Module1.UninitializedCopyPoint(_First, _Last, _Ptr, (std.PointAllocator*)((int)a + 12));
	}

	/// <summary>
	/// Picks the tag-based overload. SelectIteratorTag returns the non-scalar tag, so elements are
	/// destroyed one at a time.
	/// </summary>
	internal static unsafe void DestroyPoints(qmd_point* _First, qmd_point* _Last, std.PointAllocator* _Al)
	{
		Module1.DestroyPoints(_First, _Last, _Al, Module1.SelectIteratorTag(_First, _Last));
	}

	internal static unsafe std._Nonscalar_ptr_iterator_tag SelectIteratorTag(qmd_point* a, qmd_point* c)
	{
		return default(std._Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Walks [_First, _Last) in 24-byte steps and calls DestroyAt on each element; equal pointers
	/// destroy nothing.
	/// </summary>
	internal static unsafe void DestroyPoints(qmd_point* _First, qmd_point* _Last, std.PointAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag)
	{
		while (_First != _Last)
		{
			Module1.DestroyAt(_Al, _First);
			_First = (qmd_point*)((int)_First + 24);
		}
	}

	internal static unsafe std._Nonscalar_ptr_iterator_tag GetIteratorTag(std.PointIterator* a, qmd_point** c)
	{
		return default(std._Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Forwards one element's destruction to DestroyPoint with the given allocator.
	/// </summary>
	internal static unsafe void DestroyAt(std.PointAllocator* _Alval, qmd_point* _Pdest)
	{
		Module1.DestroyPoint(_Alval, _Pdest);
	}
}
