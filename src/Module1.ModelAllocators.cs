/*
 * Allocation, construction and destruction helpers for the model's geometry element types, each a
 * thin wrapper over routines declared elsewhere in Module1. For each element type, an Allocate
 * method forwards the requested count and a literal 0 to a plural allocation routine, and a
 * MaxSize method reports a fixed element limit. Copy and Move construction both pass the source
 * pointer through an identity PassThrough method, then call a CopyAt or an At constructor. Range
 * methods copy a span into uninitialized storage using an allocator found 12 bytes into the
 * container, and Destroy range methods choose an iterator tag before calling a tagged overload. No
 * fields are declared here.
 */
using System.Security;

internal partial class Module1
{
        /// <summary>
        /// Releases elliptical-arc storage by handing _Ptr to delete; neither the allocator pointer
        /// nor _Count is passed on, so the element count plays no part in how much is freed.
        /// </summary>
        internal static unsafe void DeallocateEllipticalArc(std.EllipticalArcAllocator* allocator, qmd_elliptical_arc* _Ptr, uint _Count)
        {
            delete(_Ptr);
        }
        /// <summary>
        /// Forwards _Count and a literal 0 to AllocateSectfaces and returns its pointer unchanged.
        /// The allocator argument is not forwarded, so nothing stored in it affects where the
        /// storage comes from.
        /// </summary>
        internal static unsafe qmd_sectface* AllocateSectface(std.SectFaceAllocator* allocator, uint _Count)
        {
            return AllocateSectfaces(_Count, 0);
        }
        /// <summary>
        /// Reports the largest sectface count as a fixed constant; the allocator pointer is not
        /// read, so every allocator of this type gets the same limit.
        /// </summary>
        internal static unsafe uint SectfaceMaxSize(std.SectFaceAllocator* allocator)
        {
            // Same literal as SegfaceMaxSize, so the two face kinds share one limit.
            uint num = 29417584u;
            uint result;
            // The unchecked cast reinterprets the bits as a signed int, so any constant at or
            // above 2^31 would turn negative and fail this test. 29417584 is well below that, so
            // this branch is taken and the constant is returned as is.
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                // Fallback that keeps the reported maximum at least 1. For example, 3000000000u
                // cast to int gives -1294967296, which is not above 0 and would land here.
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Same forwarding as AllocateSectface: the count and a literal 0 go to AllocateSegfaces,
        /// and the allocator argument is not forwarded.
        /// </summary>
        internal static unsafe qmd_segface* AllocateSegface(std.SegFaceAllocator* allocator, uint _Count)
        {
            return AllocateSegfaces(_Count, 0);
        }
        /// <summary>
        /// Same guarded-constant pattern as SectfaceMaxSize with the identical limit 29417584,
        /// which passes the positive test and is returned.
        /// </summary>
        internal static unsafe uint SegfaceMaxSize(std.SegFaceAllocator* allocator)
        {
            uint num = 29417584u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateRingSectfaces and returns its result
        /// directly.
        /// </summary>
        internal static unsafe qmd_ringsectface* AllocateRingSectface(std.RingSectFaceAllocator* allocator, uint _Count)
        {
            return AllocateRingSectfaces(_Count, 0);
        }
        /// <summary>
        /// Limit 19004280 is positive as an int, so the first branch returns it; the fallback to 1
        /// is not reached for this constant.
        /// </summary>
        internal static unsafe uint RingSectfaceMaxSize(std.RingSectFaceAllocator* allocator)
        {
            uint num = 19004280u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateArcfaces; the allocator pointer is not
        /// forwarded.
        /// </summary>
        internal static unsafe qmd_arcface* AllocateArcface(std.ArcFaceAllocator* allocator, uint _Count)
        {
            return AllocateArcfaces(_Count, 0);
        }
        /// <summary>
        /// Returns 27888398-style fixed limit 27889398, the same value PafaceMaxSize uses; it
        /// passes the signed check unchanged.
        /// </summary>
        internal static unsafe uint ArcfaceMaxSize(std.ArcFaceAllocator* allocator)
        {
            uint num = 27889398u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateCircfaces and returns that pointer.
        /// </summary>
        internal static unsafe qmd_circface* AllocateCircface(std.CircFaceAllocator* allocator, uint _Count)
        {
            return AllocateCircfaces(_Count, 0);
        }
        /// <summary>
        /// Limit 58040098, shared with TorusMaxSize, is positive as an int and is returned
        /// unchanged.
        /// </summary>
        internal static unsafe uint CircfaceMaxSize(std.CircFaceAllocator* allocator)
        {
            uint num = 58040098u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocatePolyfaces.
        /// </summary>
        internal static unsafe qmd_polyface* AllocatePolyface(std.PolyFaceAllocator* allocator, uint _Count)
        {
            return AllocatePolyfaces(_Count, 0);
        }
        /// <summary>
        /// Limit 15449522 passes the signed test, so callers receive it rather than the fallback of
        /// 1.
        /// </summary>
        internal static unsafe uint PolyfaceMaxSize(std.PolyFaceAllocator* allocator)
        {
            uint num = 15449522u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateCccollars.
        /// </summary>
        internal static unsafe qmd_cccollar* AllocateCccollar(std.CcCollarAllocator* allocator, uint _Count)
        {
            return AllocateCccollars(_Count, 0);
        }
        /// <summary>
        /// Limit 35204649 is the same value BallsegmentMaxSize reports, and it stays positive after
        /// the cast.
        /// </summary>
        internal static unsafe uint CccollarMaxSize(std.CcCollarAllocator* allocator)
        {
            uint num = 35204649u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateCyls; the returned pointer is typed
        /// Cylinder* to match the rest of the cylinder helpers.
        /// </summary>
        internal static unsafe Cylinder* AllocateCyl(std.CylAllocator* allocator, uint _Count)
        {
            return AllocateCyls(_Count, 0);
        }
        /// <summary>
        /// Limit 39768215 is positive as an int and is returned; the else branch is only a floor
        /// for constants that would wrap negative.
        /// </summary>
        internal static unsafe uint CylMaxSize(std.CylAllocator* allocator)
        {
            uint num = 39768215u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateCones.
        /// </summary>
        internal static unsafe qmd_cone* AllocateCone(std.ConeAllocator* allocator, uint _Count)
        {
            return AllocateCones(_Count, 0);
        }
        /// <summary>
        /// Limit 25264513 is identical to CirRectReductionMaxSize and passes the signed test.
        /// </summary>
        internal static unsafe uint ConeMaxSize(std.ConeAllocator* allocator)
        {
            uint num = 25264513u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateCirRectReductions.
        /// </summary>
        internal static unsafe qmd_Cir_Rect_Reduction* AllocateCirRectReduction(std.CirRectReductionAllocator* allocator, uint _Count)
        {
            return AllocateCirRectReductions(_Count, 0);
        }
        /// <summary>
        /// Shares the value 25264513 with ConeMaxSize; it passes the positive check and is
        /// returned.
        /// </summary>
        internal static unsafe uint CirRectReductionMaxSize(std.CirRectReductionAllocator* allocator)
        {
            uint num = 25264513u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateBoxes.
        /// </summary>
        internal static unsafe qmd_box* AllocateBox(std.BoxAllocator* allocator, uint _Count)
        {
            return AllocateBoxes(_Count, 0);
        }
        /// <summary>
        /// Limit 20452225 survives the unchecked cast as a positive int and is returned.
        /// </summary>
        internal static unsafe uint BoxMaxSize(std.BoxAllocator* allocator)
        {
            uint num = 20452225u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocatePafaces.
        /// </summary>
        internal static unsafe qmd_paface* AllocatePaface(std.PaFaceAllocator* allocator, uint _Count)
        {
            return AllocatePafaces(_Count, 0);
        }
        /// <summary>
        /// Returns 27889398, the same limit as ArcfaceMaxSize, after the positive check succeeds.
        /// </summary>
        internal static unsafe uint PafaceMaxSize(std.PaFaceAllocator* allocator)
        {
            uint num = 27889398u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocatePafacesZeroWidth, the zero-width
        /// counterpart of AllocatePafaces.
        /// </summary>
        internal static unsafe qmd_paface_zero_width* AllocatePafaceZeroWidth(std.PaFaceZeroWidthAllocator* allocator, uint _Count)
        {
            return AllocatePafacesZeroWidth(_Count, 0);
        }
        /// <summary>
        /// Limit 40518559 is positive as an int, so it is returned rather than 1.
        /// </summary>
        internal static unsafe uint PafaceZeroWidthMaxSize(std.PaFaceZeroWidthAllocator* allocator)
        {
            uint num = 40518559u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateElbows.
        /// </summary>
        internal static unsafe qmd_elbow* AllocateElbow(std.ElbowAllocator* allocator, uint _Count)
        {
            return AllocateElbows(_Count, 0);
        }
        /// <summary>
        /// Limit 37675151, shared with CpcollarMaxSize, is returned after passing the signed check.
        /// </summary>
        internal static unsafe uint ElbowMaxSize(std.ElbowAllocator* allocator)
        {
            uint num = 37675151u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateNuts; the result is typed Nut*.
        /// </summary>
        internal static unsafe Nut* AllocateNut(std.NutAllocator* allocator, uint _Count)
        {
            return AllocateNuts(_Count, 0);
        }
        /// <summary>
        /// Limit 42107522 passes the positive test and is returned.
        /// </summary>
        internal static unsafe uint NutMaxSize(std.NutAllocator* allocator)
        {
            uint num = 42107522u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateBallsegments.
        /// </summary>
        internal static unsafe qmd_ballsegment* AllocateBallsegment(std.BallSegmentAllocator* allocator, uint _Count)
        {
            return AllocateBallsegments(_Count, 0);
        }
        /// <summary>
        /// Returns 35204649, the same limit as CccollarMaxSize, once the signed check passes.
        /// </summary>
        internal static unsafe uint BallsegmentMaxSize(std.BallSegmentAllocator* allocator)
        {
            uint num = 35204649u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateBalls.
        /// </summary>
        internal static unsafe qmd_ball* AllocateBall(std.BallAllocator* allocator, uint _Count)
        {
            return AllocateBalls(_Count, 0);
        }
        /// <summary>
        /// Limit 102261126 is still below 2^31, so the unchecked cast keeps it positive and it is
        /// returned.
        /// </summary>
        internal static unsafe uint BallMaxSize(std.BallAllocator* allocator)
        {
            uint num = 102261126u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateCpcollars.
        /// </summary>
        internal static unsafe qmd_cpcollar* AllocateCpcollar(std.CpCollarAllocator* allocator, uint _Count)
        {
            return AllocateCpcollars(_Count, 0);
        }
        /// <summary>
        /// Shares 37675151 with ElbowMaxSize; it passes the check and is returned.
        /// </summary>
        internal static unsafe uint CpcollarMaxSize(std.CpCollarAllocator* allocator)
        {
            uint num = 37675151u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateTori, the plural routine for tori.
        /// </summary>
        internal static unsafe qmd_torus* AllocateTorus(std.TorusAllocator* allocator, uint _Count)
        {
            return AllocateTori(_Count, 0);
        }
        /// <summary>
        /// Returns 58040098, the same limit as CircfaceMaxSize, after the positive test.
        /// </summary>
        internal static unsafe uint TorusMaxSize(std.TorusAllocator* allocator)
        {
            uint num = 58040098u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocatePolylines.
        /// </summary>
        internal static unsafe qmd_polyline* AllocatePolyline(std.PolylineAllocator* allocator, uint _Count)
        {
            return AllocatePolylines(_Count, 0);
        }
        /// <summary>
        /// 143165576 is the largest limit in this group and is still below 2^31, so it stays
        /// positive after the cast and is returned.
        /// </summary>
        internal static unsafe uint PolylineMaxSize(std.PolylineAllocator* allocator)
        {
            uint num = 143165576u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateCircularArcs.
        /// </summary>
        internal static unsafe qmd_circular_arc* AllocateCircularArc(std.CircularArcAllocator* allocator, uint _Count)
        {
            return AllocateCircularArcs(_Count, 0);
        }
        /// <summary>
        /// Limit 22605091 passes the signed test and is returned.
        /// </summary>
        internal static unsafe uint CircularArcMaxSize(std.CircularArcAllocator* allocator)
        {
            uint num = 22605091u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateCircles.
        /// </summary>
        internal static unsafe qmd_circle* AllocateCircle(std.CircleAllocator* allocator, uint _Count)
        {
            return AllocateCircles(_Count, 0);
        }
        /// <summary>
        /// Limit 61356675 is positive as an int and comes back unchanged.
        /// </summary>
        internal static unsafe uint CircleMaxSize(std.CircleAllocator* allocator)
        {
            uint num = 61356675u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Forwards the count and a literal 0 to AllocateEllipticalArcs; storage from here is what
        /// DeallocateEllipticalArc hands to delete.
        /// </summary>
        internal static unsafe qmd_elliptical_arc* AllocateEllipticalArc(std.EllipticalArcAllocator* allocator, uint _Count)
        {
            return AllocateEllipticalArcs(_Count, 0);
        }
        /// <summary>
        /// Limit 34087042 passes the positive check and is returned.
        /// </summary>
        internal static unsafe uint EllipticalArcMaxSize(std.EllipticalArcAllocator* allocator)
        {
            uint num = 34087042u;
            uint result;
            if (0 < unchecked((int)num))
            {
                result = num;
            }
            else
            {
                result = 1u;
            }
            return result;
        }
        /// <summary>
        /// Returns _Val unchanged, so the pointer that ConstructPointCopy passes on is exactly
        /// _Src.
        /// </summary>
        internal static unsafe qmd_point* PassThroughPoint(qmd_point* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy-constructs a point at _Pdest from *_Src through ConstructPointCopyAt. Nothing here
        /// destroys a value already at _Pdest, so callers should target storage that holds no live
        /// point.
        /// </summary>
        internal static unsafe void ConstructPointCopy(std.PointAllocator* _Alval, qmd_point* _Pdest, qmd_point* _Src)
        {
            ConstructPointCopyAt(_Alval, _Pdest, PassThroughPoint(_Src));
        }
        /// <summary>
        /// Identity on a sectface pointer; both ConstructSectfaceCopy and ConstructSectfaceMove
        /// pass their source through it.
        /// </summary>
        internal static unsafe qmd_sectface* PassThroughSectface(qmd_sectface* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Constructs a sectface at _Pdest by copy through ConstructSectfaceCopyAt, forwarding the
        /// allocator as given.
        /// </summary>
        internal static unsafe void ConstructSectfaceCopy(std.SectFaceAllocator* _Alval, qmd_sectface* _Pdest, qmd_sectface* _Src)
        {
            // The copy path goes through the pass-through, which leaves _Src as it was.
            ConstructSectfaceCopyAt(_Alval, _Pdest, PassThroughSectface(_Src));
        }
        /// <summary>
        /// Differs from the copy path only in calling ConstructSectfaceAt instead of
        /// ConstructSectfaceCopyAt; the allocator and destination are forwarded the same way.
        /// </summary>
        internal static unsafe void ConstructSectfaceMove(std.SectFaceAllocator* _Alval, qmd_sectface* _Pdest, qmd_sectface* _Src)
        {
            // The move path goes through the pass-through too. After it, _Src may no longer hold
            // its resources and should only be destroyed or reassigned.
            ConstructSectfaceAt(_Alval, _Pdest, PassThroughSectface(_Src));
        }
        /// <summary>
        /// Identity on a segface pointer, shared by the segface copy and move paths.
        /// </summary>
        internal static unsafe qmd_segface* PassThroughSegface(qmd_segface* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructSegfaceCopyAt; *_Src is left as a valid source.
        /// </summary>
        internal static unsafe void ConstructSegfaceCopy(std.SegFaceAllocator* _Alval, qmd_segface* _Pdest, qmd_segface* _Src)
        {
            ConstructSegfaceCopyAt(_Alval, _Pdest, PassThroughSegface(_Src));
        }
        /// <summary>
        /// Move construction via ConstructSegfaceAt; afterwards _Src may have given up its contents
        /// and should only be destroyed or reassigned.
        /// </summary>
        internal static unsafe void ConstructSegfaceMove(std.SegFaceAllocator* _Alval, qmd_segface* _Pdest, qmd_segface* _Src)
        {
            ConstructSegfaceAt(_Alval, _Pdest, PassThroughSegface(_Src));
        }
        /// <summary>
        /// Identity on a ring-sectface pointer for the two construction paths below.
        /// </summary>
        internal static unsafe qmd_ringsectface* PassThroughRingSectface(qmd_ringsectface* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructRingSectfaceCopyAt.
        /// </summary>
        internal static unsafe void ConstructRingSectfaceCopy(std.RingSectFaceAllocator* _Alval, qmd_ringsectface* _Pdest, qmd_ringsectface* _Src)
        {
            ConstructRingSectfaceCopyAt(_Alval, _Pdest, PassThroughRingSectface(_Src));
        }
        /// <summary>
        /// Move construction via ConstructRingSectfaceAt; treat *_Src as spent afterwards.
        /// </summary>
        internal static unsafe void ConstructRingSectfaceMove(std.RingSectFaceAllocator* _Alval, qmd_ringsectface* _Pdest, qmd_ringsectface* _Src)
        {
            ConstructRingSectfaceAt(_Alval, _Pdest, PassThroughRingSectface(_Src));
        }
        /// <summary>
        /// Identity on an arcface pointer.
        /// </summary>
        internal static unsafe qmd_arcface* PassThroughArcface(qmd_arcface* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructArcfaceCopyAt.
        /// </summary>
        internal static unsafe void ConstructArcfaceCopy(std.ArcFaceAllocator* _Alval, qmd_arcface* _Pdest, qmd_arcface* _Src)
        {
            ConstructArcfaceCopyAt(_Alval, _Pdest, PassThroughArcface(_Src));
        }
        /// <summary>
        /// Move construction via ConstructArcfaceAt; after it *_Src should only be destroyed or
        /// overwritten.
        /// </summary>
        internal static unsafe void ConstructArcfaceMove(std.ArcFaceAllocator* _Alval, qmd_arcface* _Pdest, qmd_arcface* _Src)
        {
            ConstructArcfaceAt(_Alval, _Pdest, PassThroughArcface(_Src));
        }
        /// <summary>
        /// Identity on a circface pointer.
        /// </summary>
        internal static unsafe qmd_circface* PassThroughCircface(qmd_circface* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructCircfaceCopyAt.
        /// </summary>
        internal static unsafe void ConstructCircfaceCopy(std.CircFaceAllocator* _Alval, qmd_circface* _Pdest, qmd_circface* _Src)
        {
            ConstructCircfaceCopyAt(_Alval, _Pdest, PassThroughCircface(_Src));
        }
        /// <summary>
        /// Move construction via ConstructCircfaceAt; the source may no longer own its contents
        /// afterwards.
        /// </summary>
        internal static unsafe void ConstructCircfaceMove(std.CircFaceAllocator* _Alval, qmd_circface* _Pdest, qmd_circface* _Src)
        {
            ConstructCircfaceAt(_Alval, _Pdest, PassThroughCircface(_Src));
        }
        /// <summary>
        /// Identity on a polyface pointer.
        /// </summary>
        internal static unsafe qmd_polyface* PassThroughPolyface(qmd_polyface* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructPolyfaceCopyAt.
        /// </summary>
        internal static unsafe void ConstructPolyfaceCopy(std.PolyFaceAllocator* _Alval, qmd_polyface* _Pdest, qmd_polyface* _Src)
        {
            ConstructPolyfaceCopyAt(_Alval, _Pdest, PassThroughPolyface(_Src));
        }
        /// <summary>
        /// Move construction via ConstructPolyfaceAt; treat *_Src as moved-from afterwards.
        /// </summary>
        internal static unsafe void ConstructPolyfaceMove(std.PolyFaceAllocator* _Alval, qmd_polyface* _Pdest, qmd_polyface* _Src)
        {
            ConstructPolyfaceAt(_Alval, _Pdest, PassThroughPolyface(_Src));
        }
        /// <summary>
        /// Identity on a cccollar pointer.
        /// </summary>
        internal static unsafe qmd_cccollar* PassThroughCccollar(qmd_cccollar* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructCccollarCopyAt.
        /// </summary>
        internal static unsafe void ConstructCccollarCopy(std.CcCollarAllocator* _Alval, qmd_cccollar* _Pdest, qmd_cccollar* _Src)
        {
            ConstructCccollarCopyAt(_Alval, _Pdest, PassThroughCccollar(_Src));
        }
        /// <summary>
        /// Move construction via ConstructCccollarAt; the source should only be destroyed or
        /// reassigned afterwards.
        /// </summary>
        internal static unsafe void ConstructCccollarMove(std.CcCollarAllocator* _Alval, qmd_cccollar* _Pdest, qmd_cccollar* _Src)
        {
            ConstructCccollarAt(_Alval, _Pdest, PassThroughCccollar(_Src));
        }
        /// <summary>
        /// Identity on a Cylinder pointer.
        /// </summary>
        internal static unsafe Cylinder* PassThroughCyl(Cylinder* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructCylCopyAt.
        /// </summary>
        internal static unsafe void ConstructCylCopy(std.CylAllocator* _Alval, Cylinder* _Pdest, Cylinder* _Src)
        {
            ConstructCylCopyAt(_Alval, _Pdest, PassThroughCyl(_Src));
        }
        /// <summary>
        /// Move construction via ConstructCylAt; *_Src may be left empty.
        /// </summary>
        internal static unsafe void ConstructCylMove(std.CylAllocator* _Alval, Cylinder* _Pdest, Cylinder* _Src)
        {
            ConstructCylAt(_Alval, _Pdest, PassThroughCyl(_Src));
        }
        /// <summary>
        /// Identity on a cone pointer.
        /// </summary>
        internal static unsafe qmd_cone* PassThroughCone(qmd_cone* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructConeCopyAt.
        /// </summary>
        internal static unsafe void ConstructConeCopy(std.ConeAllocator* _Alval, qmd_cone* _Pdest, qmd_cone* _Src)
        {
            ConstructConeCopyAt(_Alval, _Pdest, PassThroughCone(_Src));
        }
        /// <summary>
        /// Move construction via ConstructConeAt; treat the source as spent afterwards.
        /// </summary>
        internal static unsafe void ConstructConeMove(std.ConeAllocator* _Alval, qmd_cone* _Pdest, qmd_cone* _Src)
        {
            ConstructConeAt(_Alval, _Pdest, PassThroughCone(_Src));
        }
        /// <summary>
        /// Identity on a circle-to-rectangle reduction pointer.
        /// </summary>
        internal static unsafe qmd_Cir_Rect_Reduction* PassThroughCirRectReduction(qmd_Cir_Rect_Reduction* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructCirRectReductionCopyAt.
        /// </summary>
        internal static unsafe void ConstructCirRectReductionCopy(std.CirRectReductionAllocator* _Alval, qmd_Cir_Rect_Reduction* _Pdest, qmd_Cir_Rect_Reduction* _Src)
        {
            ConstructCirRectReductionCopyAt(_Alval, _Pdest, PassThroughCirRectReduction(_Src));
        }
        /// <summary>
        /// Move construction via ConstructCirRectReductionAt; the source should only be destroyed
        /// or reassigned afterwards.
        /// </summary>
        internal static unsafe void ConstructCirRectReductionMove(std.CirRectReductionAllocator* _Alval, qmd_Cir_Rect_Reduction* _Pdest, qmd_Cir_Rect_Reduction* _Src)
        {
            ConstructCirRectReductionAt(_Alval, _Pdest, PassThroughCirRectReduction(_Src));
        }
        /// <summary>
        /// Identity on a box pointer.
        /// </summary>
        internal static unsafe qmd_box* PassThroughBox(qmd_box* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructBoxCopyAt.
        /// </summary>
        internal static unsafe void ConstructBoxCopy(std.BoxAllocator* _Alval, qmd_box* _Pdest, qmd_box* _Src)
        {
            ConstructBoxCopyAt(_Alval, _Pdest, PassThroughBox(_Src));
        }
        /// <summary>
        /// Move construction via ConstructBoxAt; *_Src may no longer hold its contents.
        /// </summary>
        internal static unsafe void ConstructBoxMove(std.BoxAllocator* _Alval, qmd_box* _Pdest, qmd_box* _Src)
        {
            ConstructBoxAt(_Alval, _Pdest, PassThroughBox(_Src));
        }
        /// <summary>
        /// Identity on a paface pointer.
        /// </summary>
        internal static unsafe qmd_paface* PassThroughPaface(qmd_paface* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructPafaceCopyAt.
        /// </summary>
        internal static unsafe void ConstructPafaceCopy(std.PaFaceAllocator* _Alval, qmd_paface* _Pdest, qmd_paface* _Src)
        {
            ConstructPafaceCopyAt(_Alval, _Pdest, PassThroughPaface(_Src));
        }
        /// <summary>
        /// Move construction via ConstructPafaceAt; treat the source as moved-from afterwards.
        /// </summary>
        internal static unsafe void ConstructPafaceMove(std.PaFaceAllocator* _Alval, qmd_paface* _Pdest, qmd_paface* _Src)
        {
            ConstructPafaceAt(_Alval, _Pdest, PassThroughPaface(_Src));
        }
        /// <summary>
        /// Identity on a zero-width paface pointer.
        /// </summary>
        internal static unsafe qmd_paface_zero_width* PassThroughPafaceZeroWidth(qmd_paface_zero_width* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructPafaceZeroWidthCopyAt.
        /// </summary>
        internal static unsafe void ConstructPafaceZeroWidthCopy(std.PaFaceZeroWidthAllocator* _Alval, qmd_paface_zero_width* _Pdest, qmd_paface_zero_width* _Src)
        {
            ConstructPafaceZeroWidthCopyAt(_Alval, _Pdest, PassThroughPafaceZeroWidth(_Src));
        }
        /// <summary>
        /// Move construction via ConstructPafaceZeroWidthAt; the source should only be destroyed or
        /// reassigned afterwards.
        /// </summary>
        internal static unsafe void ConstructPafaceZeroWidthMove(std.PaFaceZeroWidthAllocator* _Alval, qmd_paface_zero_width* _Pdest, qmd_paface_zero_width* _Src)
        {
            ConstructPafaceZeroWidthAt(_Alval, _Pdest, PassThroughPafaceZeroWidth(_Src));
        }
        /// <summary>
        /// Identity on an elbow pointer.
        /// </summary>
        internal static unsafe qmd_elbow* PassThroughElbow(qmd_elbow* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructElbowCopyAt.
        /// </summary>
        internal static unsafe void ConstructElbowCopy(std.ElbowAllocator* _Alval, qmd_elbow* _Pdest, qmd_elbow* _Src)
        {
            ConstructElbowCopyAt(_Alval, _Pdest, PassThroughElbow(_Src));
        }
        /// <summary>
        /// Move construction via ConstructElbowAt; *_Src may be left without its contents.
        /// </summary>
        internal static unsafe void ConstructElbowMove(std.ElbowAllocator* _Alval, qmd_elbow* _Pdest, qmd_elbow* _Src)
        {
            ConstructElbowAt(_Alval, _Pdest, PassThroughElbow(_Src));
        }
        /// <summary>
        /// Identity on a Nut pointer.
        /// </summary>
        internal static unsafe Nut* PassThroughNut(Nut* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructNutCopyAt.
        /// </summary>
        internal static unsafe void ConstructNutCopy(std.NutAllocator* _Alval, Nut* _Pdest, Nut* _Src)
        {
            ConstructNutCopyAt(_Alval, _Pdest, PassThroughNut(_Src));
        }
        /// <summary>
        /// Move construction via ConstructNutAt; treat the source as spent afterwards.
        /// </summary>
        internal static unsafe void ConstructNutMove(std.NutAllocator* _Alval, Nut* _Pdest, Nut* _Src)
        {
            ConstructNutAt(_Alval, _Pdest, PassThroughNut(_Src));
        }
        /// <summary>
        /// Identity on a ball-segment pointer.
        /// </summary>
        internal static unsafe qmd_ballsegment* PassThroughBallsegment(qmd_ballsegment* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructBallsegmentCopyAt.
        /// </summary>
        internal static unsafe void ConstructBallsegmentCopy(std.BallSegmentAllocator* _Alval, qmd_ballsegment* _Pdest, qmd_ballsegment* _Src)
        {
            ConstructBallsegmentCopyAt(_Alval, _Pdest, PassThroughBallsegment(_Src));
        }
        /// <summary>
        /// Move construction via ConstructBallsegmentAt; the source should only be destroyed or
        /// reassigned afterwards.
        /// </summary>
        internal static unsafe void ConstructBallsegmentMove(std.BallSegmentAllocator* _Alval, qmd_ballsegment* _Pdest, qmd_ballsegment* _Src)
        {
            ConstructBallsegmentAt(_Alval, _Pdest, PassThroughBallsegment(_Src));
        }
        /// <summary>
        /// Identity on a ball pointer.
        /// </summary>
        internal static unsafe qmd_ball* PassThroughBall(qmd_ball* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructBallCopyAt.
        /// </summary>
        internal static unsafe void ConstructBallCopy(std.BallAllocator* _Alval, qmd_ball* _Pdest, qmd_ball* _Src)
        {
            ConstructBallCopyAt(_Alval, _Pdest, PassThroughBall(_Src));
        }
        /// <summary>
        /// Move construction via ConstructBallAt; *_Src may no longer own its contents.
        /// </summary>
        internal static unsafe void ConstructBallMove(std.BallAllocator* _Alval, qmd_ball* _Pdest, qmd_ball* _Src)
        {
            ConstructBallAt(_Alval, _Pdest, PassThroughBall(_Src));
        }
        /// <summary>
        /// Identity on a cpcollar pointer.
        /// </summary>
        internal static unsafe qmd_cpcollar* PassThroughCpcollar(qmd_cpcollar* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructCpcollarCopyAt.
        /// </summary>
        internal static unsafe void ConstructCpcollarCopy(std.CpCollarAllocator* _Alval, qmd_cpcollar* _Pdest, qmd_cpcollar* _Src)
        {
            ConstructCpcollarCopyAt(_Alval, _Pdest, PassThroughCpcollar(_Src));
        }
        /// <summary>
        /// Move construction via ConstructCpcollarAt; treat the source as moved-from afterwards.
        /// </summary>
        internal static unsafe void ConstructCpcollarMove(std.CpCollarAllocator* _Alval, qmd_cpcollar* _Pdest, qmd_cpcollar* _Src)
        {
            ConstructCpcollarAt(_Alval, _Pdest, PassThroughCpcollar(_Src));
        }
        /// <summary>
        /// Identity on a torus pointer.
        /// </summary>
        internal static unsafe qmd_torus* PassThroughTorus(qmd_torus* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructTorusCopyAt.
        /// </summary>
        internal static unsafe void ConstructTorusCopy(std.TorusAllocator* _Alval, qmd_torus* _Pdest, qmd_torus* _Src)
        {
            ConstructTorusCopyAt(_Alval, _Pdest, PassThroughTorus(_Src));
        }
        /// <summary>
        /// Move construction via ConstructTorusAt; the source should only be destroyed or
        /// reassigned afterwards.
        /// </summary>
        internal static unsafe void ConstructTorusMove(std.TorusAllocator* _Alval, qmd_torus* _Pdest, qmd_torus* _Src)
        {
            ConstructTorusAt(_Alval, _Pdest, PassThroughTorus(_Src));
        }
        /// <summary>
        /// Identity on a connection-point pointer; connection points get copy and move construction
        /// here but no Allocate or MaxSize method.
        /// </summary>
        internal static unsafe qmd_connectionpoint* PassThroughConnectionPoint(qmd_connectionpoint* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructConnectionPointCopyAt.
        /// </summary>
        internal static unsafe void ConstructConnectionPointCopy(std.ConnectionPointAllocator* _Alval, qmd_connectionpoint* _Pdest, qmd_connectionpoint* _Src)
        {
            ConstructConnectionPointCopyAt(_Alval, _Pdest, PassThroughConnectionPoint(_Src));
        }
        /// <summary>
        /// Move construction via ConstructConnectionPointAt; *_Src may be left empty.
        /// </summary>
        internal static unsafe void ConstructConnectionPointMove(std.ConnectionPointAllocator* _Alval, qmd_connectionpoint* _Pdest, qmd_connectionpoint* _Src)
        {
            ConstructConnectionPointAt(_Alval, _Pdest, PassThroughConnectionPoint(_Src));
        }
        /// <summary>
        /// Identity on a polyline pointer.
        /// </summary>
        internal static unsafe qmd_polyline* PassThroughPolyline(qmd_polyline* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructPolylineCopyAt.
        /// </summary>
        internal static unsafe void ConstructPolylineCopy(std.PolylineAllocator* _Alval, qmd_polyline* _Pdest, qmd_polyline* _Src)
        {
            ConstructPolylineCopyAt(_Alval, _Pdest, PassThroughPolyline(_Src));
        }
        /// <summary>
        /// Move construction via ConstructPolylineAt; treat the source as spent afterwards.
        /// </summary>
        internal static unsafe void ConstructPolylineMove(std.PolylineAllocator* _Alval, qmd_polyline* _Pdest, qmd_polyline* _Src)
        {
            ConstructPolylineAt(_Alval, _Pdest, PassThroughPolyline(_Src));
        }
        /// <summary>
        /// Identity on a circular-arc pointer.
        /// </summary>
        internal static unsafe qmd_circular_arc* PassThroughCircularArc(qmd_circular_arc* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructCircularArcCopyAt.
        /// </summary>
        internal static unsafe void ConstructCircularArcCopy(std.CircularArcAllocator* _Alval, qmd_circular_arc* _Pdest, qmd_circular_arc* _Src)
        {
            ConstructCircularArcCopyAt(_Alval, _Pdest, PassThroughCircularArc(_Src));
        }
        /// <summary>
        /// Move construction via ConstructCircularArcAt; the source should only be destroyed or
        /// reassigned afterwards.
        /// </summary>
        internal static unsafe void ConstructCircularArcMove(std.CircularArcAllocator* _Alval, qmd_circular_arc* _Pdest, qmd_circular_arc* _Src)
        {
            ConstructCircularArcAt(_Alval, _Pdest, PassThroughCircularArc(_Src));
        }
        /// <summary>
        /// Identity on a circle pointer.
        /// </summary>
        internal static unsafe qmd_circle* PassThroughCircle(qmd_circle* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructCircleCopyAt.
        /// </summary>
        internal static unsafe void ConstructCircleCopy(std.CircleAllocator* _Alval, qmd_circle* _Pdest, qmd_circle* _Src)
        {
            ConstructCircleCopyAt(_Alval, _Pdest, PassThroughCircle(_Src));
        }
        /// <summary>
        /// Move construction via ConstructCircleAt; *_Src may no longer hold its contents.
        /// </summary>
        internal static unsafe void ConstructCircleMove(std.CircleAllocator* _Alval, qmd_circle* _Pdest, qmd_circle* _Src)
        {
            ConstructCircleAt(_Alval, _Pdest, PassThroughCircle(_Src));
        }
        /// <summary>
        /// Identity on an elliptical-arc pointer.
        /// </summary>
        internal static unsafe qmd_elliptical_arc* PassThroughEllipticalArc(qmd_elliptical_arc* _Val)
        {
            return _Val;
        }
        /// <summary>
        /// Copy construction at _Pdest via ConstructEllipticalArcCopyAt.
        /// </summary>
        internal static unsafe void ConstructEllipticalArcCopy(std.EllipticalArcAllocator* _Alval, qmd_elliptical_arc* _Pdest, qmd_elliptical_arc* _Src)
        {
            ConstructEllipticalArcCopyAt(_Alval, _Pdest, PassThroughEllipticalArc(_Src));
        }
        /// <summary>
        /// Move construction via ConstructEllipticalArcAt; treat the source as moved-from
        /// afterwards.
        /// </summary>
        internal static unsafe void ConstructEllipticalArcMove(std.EllipticalArcAllocator* _Alval, qmd_elliptical_arc* _Pdest, qmd_elliptical_arc* _Src)
        {
            ConstructEllipticalArcAt(_Alval, _Pdest, PassThroughEllipticalArc(_Src));
        }
        /// <summary>
        /// Copy-constructs the points from _First up to _Last into raw storage starting at _Ptr and
        /// returns whatever UninitializedCopyPoint returns. The allocator is not a separate
        /// argument: it is read from the container's address plus 12 bytes, so the container layout
        /// must keep its allocator at exactly that byte offset.
        /// </summary>
        internal static unsafe qmd_point* ConstructPointRange(std.PointContainer* container, qmd_point* _First, qmd_point* _Last, qmd_point* _Ptr)
        {
            return UninitializedCopyPoint(_First, _Last, _Ptr, (std.PointAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Same copy into uninitialized storage for sectfaces; the vector container is also
        /// expected to hold its allocator 12 bytes in.
        /// </summary>
        internal static unsafe qmd_sectface* ConstructSectfaceRange(std.SectFaceVector* container, qmd_sectface* _First, qmd_sectface* _Last, qmd_sectface* _Ptr)
        {
            return UninitializedCopySectface(_First, _Last, _Ptr, (std.SectFaceAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Destroys the sectfaces between _First and _Last using _Al. This form does no destruction
        /// itself; it only chooses which four-argument overload does the work.
        /// </summary>
        internal static unsafe void DestroySectfaceRange(qmd_sectface* _First, qmd_sectface* _Last, std.SectFaceAllocator* _Al)
        {
            // The tag's type, _Nonscalar_ptr_iterator_tag, is what selects the overload on the
            // next line at compile time.
            std._Nonscalar_ptr_iterator_tag tag = GetSectfaceIteratorTag(_First, _Last);
            DestroySectfaceRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies segfaces into raw storage at _Ptr, taking the allocator from offset 12 of the
        /// segface vector.
        /// </summary>
        internal static unsafe qmd_segface* ConstructSegfaceRange(std.SegFaceVector* container, qmd_segface* _First, qmd_segface* _Last, qmd_segface* _Ptr)
        {
            return UninitializedCopySegface(_First, _Last, _Ptr, (std.SegFaceAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Picks the iterator tag for the segface range and hands the range, allocator and tag to
        /// the tagged overload.
        /// </summary>
        internal static unsafe void DestroySegfaceRange(qmd_segface* _First, qmd_segface* _Last, std.SegFaceAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetSegfaceIteratorTag(_First, _Last);
            DestroySegfaceRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies ring sectfaces at _Ptr; the list container uses the same offset-12 allocator
        /// location as the vector containers.
        /// </summary>
        internal static unsafe qmd_ringsectface* ConstructRingSectfaceRange(std.RingSectFaceList* container, qmd_ringsectface* _First, qmd_ringsectface* _Last, qmd_ringsectface* _Ptr)
        {
            return UninitializedCopyRingSectface(_First, _Last, _Ptr, (std.RingSectFaceAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for ring sectfaces, in the same order as the sectface
        /// version.
        /// </summary>
        internal static unsafe void DestroyRingSectfaceRange(qmd_ringsectface* _First, qmd_ringsectface* _Last, std.RingSectFaceAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetRingSectfaceIteratorTag(_First, _Last);
            DestroyRingSectfaceRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies arcfaces at _Ptr using the allocator 12 bytes into the arcface list.
        /// </summary>
        internal static unsafe qmd_arcface* ConstructArcfaceRange(std.ArcFaceList* container, qmd_arcface* _First, qmd_arcface* _Last, qmd_arcface* _Ptr)
        {
            return UninitializedCopyArcface(_First, _Last, _Ptr, (std.ArcFaceAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for arcfaces.
        /// </summary>
        internal static unsafe void DestroyArcfaceRange(qmd_arcface* _First, qmd_arcface* _Last, std.ArcFaceAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetArcfaceIteratorTag(_First, _Last);
            DestroyArcfaceRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies circfaces at _Ptr using the allocator 12 bytes into the circface list.
        /// </summary>
        internal static unsafe qmd_circface* ConstructCircfaceRange(std.CircFaceList* container, qmd_circface* _First, qmd_circface* _Last, qmd_circface* _Ptr)
        {
            return UninitializedCopyCircface(_First, _Last, _Ptr, (std.CircFaceAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for circfaces.
        /// </summary>
        internal static unsafe void DestroyCircfaceRange(qmd_circface* _First, qmd_circface* _Last, std.CircFaceAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetCircfaceIteratorTag(_First, _Last);
            DestroyCircfaceRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies polyfaces at _Ptr using the allocator 12 bytes into the polyface list.
        /// </summary>
        internal static unsafe qmd_polyface* ConstructPolyfaceRange(std.PolyFaceList* container, qmd_polyface* _First, qmd_polyface* _Last, qmd_polyface* _Ptr)
        {
            return UninitializedCopyPolyface(_First, _Last, _Ptr, (std.PolyFaceAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for polyfaces.
        /// </summary>
        internal static unsafe void DestroyPolyfaceRange(qmd_polyface* _First, qmd_polyface* _Last, std.PolyFaceAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetPolyfaceIteratorTag(_First, _Last);
            DestroyPolyfaceRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies cccollars at _Ptr using the allocator 12 bytes into the cccollar list.
        /// </summary>
        internal static unsafe qmd_cccollar* ConstructCccollarRange(std.CcCollarList* container, qmd_cccollar* _First, qmd_cccollar* _Last, qmd_cccollar* _Ptr)
        {
            return UninitializedCopyCccollar(_First, _Last, _Ptr, (std.CcCollarAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for cccollars.
        /// </summary>
        internal static unsafe void DestroyCccollarRange(qmd_cccollar* _First, qmd_cccollar* _Last, std.CcCollarAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetCccollarIteratorTag(_First, _Last);
            DestroyCccollarRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies cylinders at _Ptr using the allocator 12 bytes into the cylinder container.
        /// </summary>
        internal static unsafe Cylinder* ConstructCylRange(std.CylContainer* container, Cylinder* _First, Cylinder* _Last, Cylinder* _Ptr)
        {
            return UninitializedCopyCyl(_First, _Last, _Ptr, (std.CylAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for cylinders.
        /// </summary>
        internal static unsafe void DestroyCylRange(Cylinder* _First, Cylinder* _Last, std.CylAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetCylIteratorTag(_First, _Last);
            DestroyCylRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies cones at _Ptr using the allocator 12 bytes into the cone container.
        /// </summary>
        internal static unsafe qmd_cone* ConstructConeRange(std.ConeContainer* container, qmd_cone* _First, qmd_cone* _Last, qmd_cone* _Ptr)
        {
            return UninitializedCopyCone(_First, _Last, _Ptr, (std.ConeAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for cones.
        /// </summary>
        internal static unsafe void DestroyConeRange(qmd_cone* _First, qmd_cone* _Last, std.ConeAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetConeIteratorTag(_First, _Last);
            DestroyConeRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies reductions at _Ptr using the allocator 12 bytes into their container.
        /// </summary>
        internal static unsafe qmd_Cir_Rect_Reduction* ConstructCirRectReductionRange(std.CirRectReductionContainer* container, qmd_Cir_Rect_Reduction* _First, qmd_Cir_Rect_Reduction* _Last, qmd_Cir_Rect_Reduction* _Ptr)
        {
            return UninitializedCopyCirRectReduction(_First, _Last, _Ptr, (std.CirRectReductionAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for reductions.
        /// </summary>
        internal static unsafe void DestroyCirRectReductionRange(qmd_Cir_Rect_Reduction* _First, qmd_Cir_Rect_Reduction* _Last, std.CirRectReductionAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetCirRectReductionIteratorTag(_First, _Last);
            DestroyCirRectReductionRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies boxes at _Ptr using the allocator 12 bytes into the box container.
        /// </summary>
        internal static unsafe qmd_box* ConstructBoxRange(std.BoxContainer* container, qmd_box* _First, qmd_box* _Last, qmd_box* _Ptr)
        {
            return UninitializedCopyBox(_First, _Last, _Ptr, (std.BoxAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for boxes.
        /// </summary>
        internal static unsafe void DestroyBoxRange(qmd_box* _First, qmd_box* _Last, std.BoxAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetBoxIteratorTag(_First, _Last);
            DestroyBoxRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies pafaces at _Ptr using the allocator 12 bytes into the paface list.
        /// </summary>
        internal static unsafe qmd_paface* ConstructPafaceRange(std.PaFaceList* container, qmd_paface* _First, qmd_paface* _Last, qmd_paface* _Ptr)
        {
            return UninitializedCopyPaface(_First, _Last, _Ptr, (std.PaFaceAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for pafaces.
        /// </summary>
        internal static unsafe void DestroyPafaceRange(qmd_paface* _First, qmd_paface* _Last, std.PaFaceAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetPafaceIteratorTag(_First, _Last);
            DestroyPafaceRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies zero-width pafaces at _Ptr using the allocator 12 bytes into their list.
        /// </summary>
        internal static unsafe qmd_paface_zero_width* ConstructPafaceZeroWidthRange(std.PaFaceZeroWidthList* container, qmd_paface_zero_width* _First, qmd_paface_zero_width* _Last, qmd_paface_zero_width* _Ptr)
        {
            return UninitializedCopyPafaceZeroWidth(_First, _Last, _Ptr, (std.PaFaceZeroWidthAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for zero-width pafaces.
        /// </summary>
        internal static unsafe void DestroyPafaceZeroWidthRange(qmd_paface_zero_width* _First, qmd_paface_zero_width* _Last, std.PaFaceZeroWidthAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetPafaceZeroWidthIteratorTag(_First, _Last);
            DestroyPafaceZeroWidthRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies elbows at _Ptr using the allocator 12 bytes into the elbow container.
        /// </summary>
        internal static unsafe qmd_elbow* ConstructElbowRange(std.ElbowContainer* container, qmd_elbow* _First, qmd_elbow* _Last, qmd_elbow* _Ptr)
        {
            return UninitializedCopyElbow(_First, _Last, _Ptr, (std.ElbowAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for elbows.
        /// </summary>
        internal static unsafe void DestroyElbowRange(qmd_elbow* _First, qmd_elbow* _Last, std.ElbowAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetElbowIteratorTag(_First, _Last);
            DestroyElbowRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies nuts at _Ptr using the allocator 12 bytes into the nut container.
        /// </summary>
        internal static unsafe Nut* ConstructNutRange(std.NutContainer* container, Nut* _First, Nut* _Last, Nut* _Ptr)
        {
            return UninitializedCopyNut(_First, _Last, _Ptr, (std.NutAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for nuts.
        /// </summary>
        internal static unsafe void DestroyNutRange(Nut* _First, Nut* _Last, std.NutAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetNutIteratorTag(_First, _Last);
            DestroyNutRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies ball segments at _Ptr using the allocator 12 bytes into their list.
        /// </summary>
        internal static unsafe qmd_ballsegment* ConstructBallsegmentRange(std.BallSegmentList* container, qmd_ballsegment* _First, qmd_ballsegment* _Last, qmd_ballsegment* _Ptr)
        {
            return UninitializedCopyBallsegment(_First, _Last, _Ptr, (std.BallSegmentAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for ball segments.
        /// </summary>
        internal static unsafe void DestroyBallsegmentRange(qmd_ballsegment* _First, qmd_ballsegment* _Last, std.BallSegmentAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetBallsegmentIteratorTag(_First, _Last);
            DestroyBallsegmentRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies balls at _Ptr using the allocator 12 bytes into the ball container.
        /// </summary>
        internal static unsafe qmd_ball* ConstructBallRange(std.BallContainer* container, qmd_ball* _First, qmd_ball* _Last, qmd_ball* _Ptr)
        {
            return UninitializedCopyBall(_First, _Last, _Ptr, (std.BallAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for balls.
        /// </summary>
        internal static unsafe void DestroyBallRange(qmd_ball* _First, qmd_ball* _Last, std.BallAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetBallIteratorTag(_First, _Last);
            DestroyBallRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies cpcollars at _Ptr using the allocator 12 bytes into the cpcollar list.
        /// </summary>
        internal static unsafe qmd_cpcollar* ConstructCpcollarRange(std.CpCollarList* container, qmd_cpcollar* _First, qmd_cpcollar* _Last, qmd_cpcollar* _Ptr)
        {
            return UninitializedCopyCpcollar(_First, _Last, _Ptr, (std.CpCollarAllocator*)((byte*)container + 12));
        }
        /// <summary>
        /// Tag lookup then tagged destroy for cpcollars.
        /// </summary>
        internal static unsafe void DestroyCpcollarRange(qmd_cpcollar* _First, qmd_cpcollar* _Last, std.CpCollarAllocator* _Al)
        {
            std._Nonscalar_ptr_iterator_tag tag = GetCpcollarIteratorTag(_First, _Last);
            DestroyCpcollarRange(_First, _Last, _Al, tag);
        }
        /// <summary>
        /// Copies tori at _Ptr using the allocator 12 bytes into the torus container, returning
        /// UninitializedCopyTorus's result.
        /// </summary>
        internal static unsafe qmd_torus* ConstructTorusRange(std.TorusContainer* container, qmd_torus* _First, qmd_torus* _Last, qmd_torus* _Ptr)
        {
            return UninitializedCopyTorus(_First, _Last, _Ptr, (std.TorusAllocator*)((byte*)container + 12));
        }
}
