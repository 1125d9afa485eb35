/*
 * Static helpers for building Revit family geometry from model data. Coordinates arrive in
 * millimetres, or through raw pointers to points in millimetres, and are converted to Revit's
 * internal feet. Other helpers find elements and reference planes with FilteredElementCollector,
 * project points and sketch curves onto planes, and build transforms that move profile curves into
 * a standard position. A chain of lines and arcs can be offset sideways and rejoined, sketch
 * curves can be matched back to their ModelCurve elements, and family parameters can be read or
 * written. No method keeps state between calls, so they can be called in any order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// Holds only static methods and no fields, so no instance is ever needed.
    /// </summary>
    class CQmdToRfaUtils
    {
        public static List<Element> getElements(Autodesk.Revit.DB.Document document, BuiltInCategory  category, Type type)
        {
            FilteredElementCollector collector = null;
            IEnumerator<Element> iter;
            List<Element> elementList;
            Element element;
            IList<Element> allElements = null;

            elementList = null;
            iter = null;
            element = null;

            collector = new FilteredElementCollector(document);
            // OfClass and OfCategory both narrow the same collector, so only elements that match
            // both the class and the category are returned.
            collector = collector.OfClass(type);
            collector = collector.OfCategory(category);
            allElements = collector.ToElements();
            elementList = new List<Element>();

            // Copies the collector's results into a new List, which is empty when nothing matches.
            iter = allElements.GetEnumerator();
            while (iter.MoveNext() == true)
            {
                element = iter.Current;
                elementList.Add(element);
            }

            return elementList;
        }
        /// <summary>
        /// Category-only overload. Unlike the class-and-category version, it also drops every
        /// element whose GetTypeId is InvalidElementId.
        /// </summary>
        public static List<Element> getElements(Autodesk.Revit.DB.Document document, BuiltInCategory category)
        {
            ElementCategoryFilter elementCategoryFilter = null;
            FilteredElementCollector collector = null;
            IEnumerator<Element> iter;
            List<Element> elementList;
            Element element;
            IList<Element> allElements = null;

            collector = null;
            allElements = null;
            elementList = null;
            iter = null;
            element = null;
            elementCategoryFilter = new ElementCategoryFilter(category);

            collector = new FilteredElementCollector(document);
            // WherePasses applies the filter to this collector itself, so its return value is not
            // needed.
            collector.WherePasses(elementCategoryFilter);
            allElements = collector.ToElements();
            elementList = new List<Element>();

            iter = allElements.GetEnumerator();

            while (iter.MoveNext() == true)
            {
                element = iter.Current;
                // Only elements that report a valid type id are kept. Other elements in the
                // category are silently left out.
                if (element.GetTypeId() != ElementId.InvalidElementId)
                {
                    elementList.Add(element);
                }
            }

            return elementList;
        }
        /// <summary>
        /// Scans every ReferencePlane in the family document for an exact, case-sensitive name
        /// match. Returns null when no plane has that name.
        /// </summary>
        public static ReferencePlane getRefPlane(string refPlnName, Autodesk.Revit.DB.Document familyDoc)
        {
            ReferencePlane refPlane = null;
            FilteredElementIterator iter = null;
            FilteredElementCollector collector = null;
            ReferencePlane result = null;
            Element element = null;	
             
            refPlane = null;
            collector = new FilteredElementCollector(familyDoc);
            collector.OfClass(typeof(ReferencePlane));
            iter = collector.GetElementIterator();

            result = null;
            while(iter.MoveNext() == true)
            {
                element =  iter.Current;
                refPlane = (ReferencePlane)element;
                // The loop stops at the first match, so if names repeat, the result is whichever
                // plane the collector yields first.
                if (refPlane.Name == refPlnName)
                {
                    result = refPlane;
                    break;
                }
            }

            return result;

        }
        /// <summary>
        /// One foot is exactly 304.8 mm, and Revit's internal length unit is the foot. For example,
        /// (1000, 0, 304.8) mm becomes about (3.2808, 0, 1) ft.
        /// </summary>
        public static XYZ MmToFeetPoint(XYZ mmIn)
        {
            XYZ XYZ_Result = new XYZ(mmIn.X / 304.8, mmIn.Y / 304.8, mmIn.Z / 304.8);
            return XYZ_Result;
        }
        /// <summary>
        /// Scalar form of the same conversion. For example, 609.6 mm gives 2 ft.
        /// </summary>
        public static double MmToFeet(double mmIn)
        {
            double dbResult = mmIn / 304.8;
            return dbResult;
        }
        public static XYZ MmToFeetXyz(double mmInX, double mmInY, double mmInZ)
        {
            XYZ XYZ_Result = new XYZ(mmInX / 304.8, mmInY / 304.8, mmInZ / 304.8);
            return XYZ_Result;
        }
        /// <summary>
        /// Inverse of MmToFeetPoint: each coordinate is multiplied by 304.8. For example, 0.5 ft
        /// gives 152.4 mm.
        /// </summary>
        public static XYZ FeetToMmPoint(XYZ ftIn)
        {
            XYZ XYZ_Result = new XYZ(ftIn.X * 304.8, ftIn.Y * 304.8, ftIn.Z * 304.8);
            return XYZ_Result;
        }
        public static double FeetToMm(double ftIn)
        {
            double dbResult = ftIn * 304.8;
            return dbResult;
        }
        public static XYZ FeetToMmXyz(double ftInX, double ftInY, double ftInZ)
        {
            XYZ XYZ_Result = new XYZ(ftInX * 304.8, ftInY * 304.8, ftInZ * 304.8);
            return XYZ_Result;
        }
        /// <summary>
        /// Reads x, y and z through the raw pointer as millimetres and returns the point in feet.
        /// The pointer is dereferenced without a null check.
        /// </summary>
        public static unsafe XYZ getXYZ(CGmPoint* p)
        {
            return new XYZ(CQmdToRfaUtils.MmToFeet(p->x), CQmdToRfaUtils.MmToFeet(p->y), CQmdToRfaUtils.MmToFeet(p->z));
        }
        public static unsafe string getDesignPlaneOffsetVariable(CQmodelRfa* qmdRfaMdl, int plnId)
        {
            string s = null;

            // Looks up the design plane by id in the given model, then takes its offset variable
            // as a character pointer.
            CQmrDsgPlane* dsgPln = Module1.getDesignPlane(qmdRfaMdl, plnId);
            // The string(char*) constructor copies characters up to the first null character, so
            // the returned string does not depend on native memory after this call.
            s = new string(Module1.getOffsetVariable(dsgPln));

            return s;
        }
        /// <summary>
        /// Rebuilds every curve of the sketch projected onto the plane of the sketch's own
        /// SketchPlane. The nesting of loops is kept, one new list per input loop. Only curves
        /// whose exact runtime type is CRfaLine, FamilyArc or CRfaCircle are copied; any other
        /// type, including subclasses, is dropped without notice. The returned sketch shares the
        /// original Revit sketch, loop type, rotatable flag and plane id.
        /// </summary>
        public static CRfaSketch projectToSketchPlaneBlendTopProfile(CRfaSketch rfaSketch)
        {
            CRfaCurve rfaCurve = null;
            Plane plane = null;
            CRfaLine rfaLine;
            FamilyArc rfaArc;
            CRfaCircle rfaCircle;
            List<CRfaCurve> tmpCurveLst = null;

            List<CRfaCurve> proLst;
            List<List<CRfaCurve>> crvLstLst;
            CRfaSketch returnSketch = null;

            rfaLine = null;
            tmpCurveLst = null;
            rfaCurve = null;
            rfaArc = null;
            rfaLine  = null;
            rfaCircle = null;
            proLst = null;
            returnSketch = null;

            // Every curve in every loop is projected onto this one plane.
            plane = rfaSketch.rfaSketch.SketchPlane.Plane;
            crvLstLst =  new List<List<CRfaCurve>>();
            
            foreach (List<CRfaCurve> curveLst in rfaSketch.curveLstList)
            {
                tmpCurveLst =  new List<CRfaCurve>();                
                    foreach (CRfaCurve crv in curveLst)
                    {
                        if (crv.GetType() == typeof(CRfaLine))
                        {
                            // A line is rebuilt from its two projected end points.
                            rfaLine = new CRfaLine(projectToPlane(plane, crv.getEndPoint(0)), projectToPlane(plane, crv.getEndPoint(1)));
                            tmpCurveLst.Add(rfaLine);
                        }
                        else if (crv.GetType() == typeof(FamilyArc))
                        {
                            rfaArc = (FamilyArc)crv;                
                            // An arc is rebuilt as a three-point arc from its projected end points
                            // and its projected pointOnArc.
                            rfaCurve = new FamilyArc(projectToPlane(plane, rfaArc.getEndPoint(0))
                                    , projectToPlane(plane, rfaArc.getEndPoint(1))
                                    , projectToPlane(plane, rfaArc.pointOnArc));

                            tmpCurveLst.Add(rfaCurve);
                        }
                        else if (crv.GetType() == typeof(CRfaCircle))
                        {
                             rfaCircle = (CRfaCircle)crv;

                             // Only the circle's centre is projected. The radius, diameter flag
                             // and profile type are copied unchanged.
                             rfaCurve = new CRfaCircle(plane
                                     , projectToPlane(plane, rfaCircle.center)
                                     , rfaCircle.radius
                                     , rfaCircle.isByDiameter
                                     , rfaCircle.profileType);

                            tmpCurveLst.Add(rfaCurve);
                        }
                    }
                    
                crvLstLst.Add(tmpCurveLst);
            }
            returnSketch = new CRfaSketch(rfaSketch.rfaSketch, crvLstLst, rfaSketch.curveLoopType, rfaSketch.isRotatable, rfaSketch.qmdSktPlnId);
            return returnSketch;
        }
        /// <summary>
        /// Orthogonal projection of p0 onto the plane n·x + d0 = 0, with d0 = -n·origin. k is the
        /// signed offset along n, divided by |n|² so that a normal of any length works. Worked
        /// example: origin (0,0,5), normal (0,0,2) and p0 (1,2,9) give d0 = -10, w = 4 and k = (18
        /// - 10) / 4 = 2, so the result is (1, 2, 9 - 2·2) = (1,2,5). A zero normal makes w zero.
        /// </summary>
        public static XYZ projectToPlane(Plane plane, XYZ p0) 
        {
            double x, y, z;
            double x0, y0, z0;
            double w, nx, ny, nz;
            double k;
            x0 = p0.X;
            y0 = p0.Y;
            z0 = p0.Z;

            nx = plane.Normal.X;
            ny = plane.Normal.Y;
            nz = plane.Normal.Z;
            double d0 = 0 - (plane.Origin.X * nx + plane.Origin.Y * ny + plane.Origin.Z * nz);
            w = (nx * nx + ny * ny + nz * nz);
            k = (nx * x0 + ny * y0 + nz * z0 + d0) / w;

            x = x0 - nx * k;
            y = y0 - ny * k;
            z = z0 - nz * k;
            XYZ pointResult = new XYZ(x, y, z);
            return pointResult;
        }
        /// <summary>
        /// Projects only the point's rfaPoint. The dimensions, curve type and variable name are
        /// copied unchanged into a new CRfaProfilePoint.
        /// </summary>
        public static CRfaProfilePoint projectToPlane(Plane plane, CRfaProfilePoint pointToProject)
        {
            CRfaProfilePoint crfaPoint = null; 
            XYZ pointResult = null;
            crfaPoint = null;

            pointResult = projectToPlane(plane, pointToProject.rfaPoint);
            crfaPoint = new CRfaProfilePoint(pointToProject.rfaDimensions, 
                                            pointResult, 
                                            pointToProject.cuveType, 
                                            pointToProject.variableName);
            return crfaPoint;
        }
        /// <summary>
        /// Signed distance from p0 to the plane through pOnPlane with the given plane's normal; the
        /// plane's own origin is not used. The value is positive on the side the normal points to.
        /// Example: normal (0,0,1), pOnPlane at the origin and p0 (0,0,-3) give -3.
        /// </summary>
        public static double distanceToPlane(Plane plane, XYZ pOnPlane, XYZ p0) 
        {
            double ax, ay, az, x1, y1, z1, x0, y0, z0;
            double k, w;
            ax = plane.Normal.X;
            ay = plane.Normal.Y;
            az = plane.Normal.Z;
            x0 = p0.X;
            y0 = p0.Y;
            z0 = p0.Z;
            double d0 = 0 - (pOnPlane.X * ax + pOnPlane.Y * ay + pOnPlane.Z * az);
            k = (ax * x0 + ay * y0 + az * z0 + d0);
            w = Math.Sqrt(ax * ax + ay * ay + az * az);
            return k / w;
        }
        /// <summary>
        /// Projects onto the infinite line through the segment's first end point, so the result can
        /// lie beyond the segment's ends. It is null only when Project returns null.
        /// </summary>
        public static XYZ projectToLine(Line line, XYZ p0)
        {
            IntersectionResult intResult = null;
            Line unboundLine = null;
            XYZ returnPoint;

            intResult = null;
            unboundLine = Line.CreateUnbound(line.GetEndPoint(0), line.Direction);
            intResult = unboundLine.Project(p0);
            if (intResult != null)
            {
                returnPoint = intResult.XYZPoint;
            }
            else
            {
                returnPoint = null;
            }

            return returnPoint;
        }
        /// <summary>
        /// Returns a full circle as two half arcs, from 0 to π and from π to 2π, with the input's
        /// centre, radius and normal. The input arc's own start and end are ignored. Angle 0 lies
        /// on the X direction that the new Plane chooses, so the split points need not match any
        /// point of the input.
        /// </summary>
        public static CurveArray splitCircle(Autodesk.Revit.DB.Arc arc)
        {
            Plane plane = null;
            Autodesk.Revit.DB.Arc arc1= null, arc2 = null;
            CurveArray result;

            arc2 = null;
            result = null;

            plane = new Plane(arc.Normal, arc.Center);

            arc1 = Autodesk.Revit.DB.Arc.Create(plane, arc.Radius, 0, Math.PI);
            arc2 = Autodesk.Revit.DB.Arc.Create(plane, arc.Radius, Math.PI, 2 * Math.PI);

            result = new CurveArray();
            result.Append(arc1);
            result.Append(arc2);

            return result;
        }
        /// <summary>
        /// Walks every curve of every sketch loop and stops at the first one that CRfaCurve.isEqual
        /// accepts. Its Reference is resolved to a ModelCurve. If that element is null, null is
        /// returned at once and later curves are not tried. A match whose element is not a
        /// ModelCurve fails the cast. Null is also returned when nothing matches.
        /// </summary>
        public static ModelCurve getRfaSketchCurve(Document familyDoc, CRfaCurve curve, CurveArrArray  sktchCvArrArr)
        {
            CurveArray cvArr = null;
            IEnumerator iterArr = null;
            ModelCurve resultCurve = null;
            Curve currentCurve;
            Element crvElement  = null;

            iterArr = null;
            currentCurve = null;
            crvElement = null;
            resultCurve = null;

            iterArr = sktchCvArrArr.GetEnumerator();

            while (iterArr.MoveNext() == true)
            {
                cvArr = (CurveArray)iterArr.Current;

                IEnumerator iterCurv1 = cvArr.GetEnumerator();

                while (iterCurv1.MoveNext() == true)
                {
                    currentCurve = (Curve)iterCurv1.Current;
                    if (curve.isEqual(currentCurve) == true)
                    {
                        crvElement = familyDoc.GetElement(currentCurve.Reference);
                        if (crvElement != null)
                        {
                            resultCurve = (ModelCurve) crvElement;
                            return resultCurve;

                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Collects ModelCurves only when the curve is a CRfaCircle; for any other type the list
        /// comes back empty. In each loop, only the first curve is compared. If it matches, the
        /// ModelCurve of every curve in that loop that resolves to an element is added. Several
        /// loops can add to the same list.
        /// </summary>
        public static List<ModelCurve> getRfaSketchCurves(Document familyDoc, CRfaCurve curve, CurveArrArray sktchCvArrArr)
        {
            CurveArray cvArr = null;
            ModelCurve resultCurve = null;
            List<ModelCurve> listMdlCurves = null;

            Curve currentCurve = null;
            Curve currentCurveInArr = null;
            Element crvElement = null;

            IEnumerator iterArr = null;
            IEnumerator iterCurv = null;
            IEnumerator iterCurvInArr = null;

            listMdlCurves = new List<ModelCurve>();
            iterArr = sktchCvArrArr.GetEnumerator();

            while (iterArr.MoveNext() == true)
            {
                cvArr = (CurveArray)iterArr.Current;

                iterCurv = cvArr.GetEnumerator();

                while (iterCurv.MoveNext() == true)
                {
                    currentCurve = (Curve)iterCurv.Current;

                    if (curve.GetType() == typeof(CRfaCircle))
                    {
                        if (curve.isEqual(currentCurve) == true)
                        {
                            iterCurvInArr = cvArr.GetEnumerator();
                            while (iterCurvInArr.MoveNext() == true)
                            {
                                currentCurveInArr = (Curve)iterCurvInArr.Current;

                                crvElement = familyDoc.GetElement(currentCurveInArr.Reference);
                                if (crvElement != null)
                                {
                                    resultCurve = (ModelCurve)crvElement;
                                    listMdlCurves.Add(resultCurve);
                                }
                            }
                        }
                        // Ends the inner scan after the loop's first curve, whether it matched or
                        // not.
                        break;
                    }
                }
            }

            return listMdlCurves;
        }
        /// <summary>
        /// Returns the angle between the plane's normal and the Z axis, from 0 to π. Asin gives the
        /// normal's elevation above the XY plane. A normal of (0,0,1) gives |π/2 - π/2| = 0, a
        /// horizontal normal gives π/2, and (0,0,-1) gives π.
        /// </summary>
        public static double angleToPlane(Plane plane) 
        {
            double angZ = Math.Asin(XYZ.BasisZ.DotProduct(plane.Normal));
            return Math.Abs(angZ - Math.PI / 2);
        }
        /// <summary>
        /// Builds one transform that first moves origin to the world origin, then turns
        /// profileNormal onto +Z, then spins about Z so that the path-plane normal, after that
        /// first turn, points along +Y. The three steps are combined right to left, so translation
        /// is applied first.
        /// </summary>
        public static Autodesk.Revit.DB.Transform curveTransform(XYZ origin, XYZ profileNormal, XYZ pathPlaneNormal)
        {
            Curve zAxis = null;
            double angle;

            Transform translation = null;
            Transform rotation = null;
            XYZ newX;
            double tol;
            Transform rotationY, rotationZ;
            Transform totalTransform;
            Line _line = null;

            newX = null;
            rotation = null;
            translation = null;
            rotationZ = null;
            rotationY = null;
            totalTransform = null;

            //apply it to the z-axis
            zAxis = Line.CreateUnbound(origin, pathPlaneNormal);

            //translation
            tol = 0.000000001;

            // Translating the unbound line does not change its direction. Only the rotation below
            // changes the direction that is read back later.
            translation = Autodesk.Revit.DB.Transform.CreateTranslation(XYZ.Zero.Subtract(origin));
            zAxis = zAxis.CreateTransformed(translation);

            //rotation
            angle = XYZ.BasisZ.AngleTo(profileNormal);

            // See if the transform is already aligned!
            if (tol <= Math.Abs(Math.PI - angle) && tol <= Math.Abs(angle))
            {
                // The rotation axis is perpendicular to both Z and the profile normal. When the
                // two are parallel or opposite, the cross product is zero, so BasisX is used
                // instead.
                newX = XYZ.BasisZ.CrossProduct(profileNormal); // new x-Axis
            }
            else
            {
                // if normals are parallel, use BasisX as vector to define Axis
                newX = XYZ.BasisX;
            }

            XYZ newZ = newX;
            newZ = newZ.Normalize();
            // Measures, around newZ, the angle that turns profileNormal onto Z. For profileNormal
            // = (0,0,-1) the axis is X and the angle is π, a half turn.
            angle = profileNormal.AngleOnPlaneTo(XYZ.BasisZ, newZ);

            // An angle below the tolerance means the normal already lies on Z, so no rotation is
            // built.
            if (tol > Math.Abs(angle))
            {
                rotation = Autodesk.Revit.DB.Transform.Identity; // Vectors are already aligned..
            }
            else
            {
                rotation = Autodesk.Revit.DB.Transform.CreateRotationAtPoint(newZ, angle, XYZ.Zero);
            }

            // The path normal is carried through the same rotation, so the Z spin is measured in
            // the rotated frame.
            zAxis = zAxis.CreateTransformed(rotation);
            _line = (Line)zAxis;
            pathPlaneNormal = _line.Direction;
            

            // The angle from the rotated path normal to +Y, measured around Z. Rotating by it
            // about Z brings the normal's XY part onto +Y.
            angle = pathPlaneNormal.AngleOnPlaneTo(XYZ.BasisY, XYZ.BasisZ);
            rotationZ = Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, XYZ.Zero);

            if (rotationZ != null)
            {
                // Multiply applies the right-hand transform first: translation, then rotation,
                // then rotationZ.
                totalTransform = rotationZ.Multiply(rotation.Multiply(translation));
            }
            else
            {
                totalTransform = rotation.Multiply(translation);
            }

            return totalTransform;
        }

        /// <summary>
        /// Moves a profile curve so origin is at the world origin, tilts it by profileAngleToXY
        /// about profileXaxis, then chooses a further Z spin and reflection from the orientation of
        /// the path plane. The case split uses a tolerance of 1e-7 on pathPlaneNormal.Z and on the
        /// cross-product lengths.
        /// </summary>
        public static Curve curveTransform(Curve curve, double profileAngleToXY, XYZ origin, XYZ profileNormal, XYZ profileXaxis, XYZ pathPlaneNormal)
        {
            Transform translation = null;
            Transform rotationZ = null;
            Transform reflection = null;
            double angle;
            double profileAngleToYZ;
            XYZ _XAxis;
            XYZ _YAxis;
            XYZ _ZAxis;

            Plane _planeXZ, _planeYZ;

            _YAxis = null;
            
            // translation
            translation = Autodesk.Revit.DB.Transform.CreateTranslation(XYZ.Zero.Subtract(origin));
            // Each step creates a new curve, and the steps are applied in this order; reordering
            // them changes the result.
            curve = curve.CreateTransformed(translation);

            // rotation - profile x axis
            rotationZ = Autodesk.Revit.DB.Transform.CreateRotationAtPoint( profileXaxis, 
                                                                           profileAngleToXY, 
                                                                           XYZ.Zero);

            curve = curve.CreateTransformed(rotationZ);

            _XAxis = XYZ.BasisX;
            _YAxis = XYZ.BasisY;
            _ZAxis = XYZ.BasisZ;

            // Case where the path plane's normal has a Z component. The profile is spun about Z to
            // undo the angle of its X axis, then mirrored through the YZ plane, which turns x into
            // -x.
            if (Math.Abs(pathPlaneNormal.Z) >= 0.0000001)
            {
                // AngleTo gives an unsigned angle from 0 to π. When profileXaxis points to
                // negative Y, the angle is turned into 2π - θ. Example: (0,-1,0) gives θ = π/2 and
                // a spin of 3π/2.
                profileAngleToYZ = _XAxis.AngleTo(profileXaxis);

                // Angles within 0.00001 of zero or within 0.0001 of π skip the spin.
                if( profileAngleToYZ > 0.00001 && Math.Abs (profileAngleToYZ - Math.PI) > 0.0001)
                {
                    if( _YAxis.AngleTo(profileXaxis) > Math.PI/2)
                    {
                        profileAngleToYZ = 2 * Math.PI - profileAngleToYZ;
                    }
                    rotationZ = Autodesk.Revit.DB.Transform.CreateRotationAtPoint(XYZ.BasisZ,
                                                                       profileAngleToYZ,
                                                                        XYZ.Zero);

                    curve = curve.CreateTransformed(rotationZ);
                }
                _planeYZ = new Plane(XYZ.BasisX, XYZ.Zero);
                reflection = Autodesk.Revit.DB.Transform.CreateReflection(_planeYZ);
                curve = curve.CreateTransformed(reflection);
            }
            else if (Math.Abs(pathPlaneNormal.Z) < 0.0000001 
                && profileNormal.CrossProduct(_ZAxis).GetLength() < 0.0000001)
            {
                // YZ
                if (pathPlaneNormal.CrossProduct(_YAxis).GetLength() < 0.0000001)
                {
                    // rotation -  z axis
                    profileAngleToYZ = _XAxis.AngleTo(profileXaxis);

                    // Horizontal path normal along ±Y, with the profile normal parallel to Z: the
                    // same Z spin as above, but no reflection.
                    if (profileAngleToYZ > 0.00001 && Math.Abs(profileAngleToYZ - Math.PI) > 0.0001)
                    {
                        if (_YAxis.AngleTo(profileXaxis) > Math.PI / 2)
                        {
                            profileAngleToYZ = 2 * Math.PI - profileAngleToYZ;
                        }
                        rotationZ = Autodesk.Revit.DB.Transform.CreateRotationAtPoint(XYZ.BasisZ,
                                                                           profileAngleToYZ,
                                                                            XYZ.Zero);

                        curve = curve.CreateTransformed(rotationZ);
                    }
                }
                // XZ
                else if (pathPlaneNormal.CrossProduct(_XAxis).GetLength() < 0.0000001)
                {
                    // rotation -  z axis
                    profileAngleToYZ = _XAxis.AngleTo(profileXaxis);
                    // Horizontal path normal along ±X: the same Z spin, followed by the YZ mirror.
                    // A horizontal path normal that lies along neither axis gets no further change
                    // in this branch.
                    if (profileAngleToYZ > 0.00001 && Math.Abs(profileAngleToYZ - Math.PI) > 0.0001)
                    {
                        if (_YAxis.AngleTo(profileXaxis) > Math.PI / 2)
                        {
                            profileAngleToYZ = 2 * Math.PI - profileAngleToYZ;
                        }
                        rotationZ = Autodesk.Revit.DB.Transform.CreateRotationAtPoint(XYZ.BasisZ,
                                                                           profileAngleToYZ,
                                                                            XYZ.Zero);

                        curve = curve.CreateTransformed(rotationZ);
                    }
                    _planeYZ = new Plane(XYZ.BasisX, XYZ.Zero);
                    reflection = Autodesk.Revit.DB.Transform.CreateReflection(_planeYZ);
                    curve = curve.CreateTransformed(reflection);
                }
            }
            else if (Math.Abs(pathPlaneNormal.Z) < 0.0000001 && Math.Abs(pathPlaneNormal.Z) < 0.0000001)
            {
                // Horizontal path normal with a profile normal not parallel to Z: the spin uses
                // the angle from +Y, without the 2π - θ correction, and there is no reflection.
                angle = _YAxis.AngleTo(profileXaxis);
                if (angle > 0.00001 && Math.Abs(angle - Math.PI) > 0.0001)
                {
                    rotationZ = Autodesk.Revit.DB.Transform.CreateRotationAtPoint(XYZ.BasisZ,
                                                                       angle,
                                                                        XYZ.Zero);

                    curve = curve.CreateTransformed(rotationZ);
                }
            }

            return curve;
        }
        /// <summary>
        /// Offsets a chain of lines and circular arcs sideways by offset, joins each neighbouring
        /// pair at their new intersection, and returns the chain reversed. Non-cyclic curves are
        /// cast to Line and cyclic ones to Arc, so the input must hold only lines and circular
        /// arcs. A negative offset moves the curves to the other side.
        /// </summary>
        public static CurveArray getOffsetedCurves(CurveArray curveArrIn, XYZ profileNormal, Double offset)
        {
            CurveArray retCurveArr;
            List<Curve> crvList;
            List<Curve> retCurveList;

            // Curve types
            Curve curve = null;
            Line line = null;
            Line line0 = null;
            Line line1 = null;
            Line line2 = null;

            Arc arc = null;
            Arc arc0 = null;
            Arc arc1 = null;
            Arc arc2 = null;

            XYZ p20 = null;
            XYZ p21 = null;
            XYZ pm1 = null;
            XYZ pm2 = null;
            XYZ p10 = null;
            XYZ p11 = null;

            XYZ vertex0 = null;
            XYZ vertex1 = null;

            XYZ vctrArc = null;
            XYZ vctrBase = null;
            XYZ vctrP0 = null;
            XYZ vctrP1 = null;
            XYZ vctrP2 = null;
            XYZ vctrPm = null;
            XYZ pc = null;

            IntersectionResult pInt = null;
            IntersectionResultArray resultArray = null;
            IntersectionResult pI1 = null;
            IntersectionResult pI2 = null;
            IntersectionResult pIa = null;
            IntersectionResult pIz = null;


            Line _line = null;
            Line _line0 = null;
            Line _line1 = null;
            Line _line2 = null;
            Line _lineX = null;
            Line _lineY = null;

            Line line3 = null;
            Line line4 = null;

            Arc _arc = null;
            Arc _arc0 = null;
            Arc _arc1 = null;

            Curve curve2 = null;
            Curve cC1 = null;
            Curve cC2 = null;

            int idx;
            
            bool arcYZreversed;
            
            retCurveList = null;
            retCurveArr = null;
            curve = null;
            
            line0 = null;
            line1 = null;
            line2 = null;
            line3 = null;
            line4 = null;
            
            arc = null;
            arc0 = null;
            arc1 = null;
            arc2 = null;
            
            vertex0 = null;
            vertex1 = null;
            
            resultArray = null;
            cC1 = null;
            cC2 = null;

            retCurveArr = new CurveArray();
            retCurveList = new List<Curve>();
            IEnumerator iterSktCur = curveArrIn.GetEnumerator();

            while (iterSktCur.MoveNext() == true)
            {
                curve = (Curve)iterSktCur.Current;

                // Apply offset on linear curves 
                if (curve.IsCyclic == false)
                {
                    line = (Line)curve;

                    // The offset side is profileNormal × direction. Example: normal (0,0,1) and a
                    // line from (0,0,0) to (10,0,0) give (0,1,0), so an offset of 2 yields
                    // (0,2,0)-(10,2,0), to the left of travel.
                    vctrBase = profileNormal.CrossProduct(line.Direction);
                    p20 = line.get_EndPoint(0).Add(vctrBase.Multiply(offset));
                    p21 = line.get_EndPoint(1).Add(vctrBase.Multiply(offset));

                    retCurveList.Add(Line.CreateBound(p20, p21));

                }
                // Apply offset on circular arcs
                else
                {
                    // A short chord from the arc start to the point a tenth along the arc gives the
                    // local travel direction, which decides whether this arc bends toward or away
                    // from the offset side.
                    line = Line.CreateBound(curve.get_EndPoint(0), curve.Evaluate(0.1, true));
                    // The same side rule as for lines, applied to the arc's direction at its
                    // start.
                    vctrPm = profileNormal.CrossProduct(line.Direction);
                    
                    arc = (Autodesk.Revit.DB.Arc)curve;

                    // pc points from the centre outward through the chord's midpoint. inside is
                    // true when the offset side points away from the centre, so the radius grows;
                    // otherwise the radial vectors are negated and the radius shrinks.
                    pc = line.Evaluate(0.5, false).Subtract(arc.Center).Normalize();
                    bool inside = vctrPm.AngleTo(pc) < Math.PI / 2;

                    p10 = arc.get_EndPoint(0);
                    pm1 = arc.Evaluate(0.5, true);
                    p11 = arc.get_EndPoint(1);

                    vctrP0 = p10.Subtract(arc.Center).Normalize();
                    vctrPm = pm1.Subtract(arc.Center).Normalize();
                    vctrP1 = p11.Subtract(arc.Center).Normalize();
                    
                    // Example: a counter-clockwise arc of radius 5 about the origin, with normal
                    // (0,0,1). At (5,0,0) the side vector is (-1,0,0), toward the centre, so
                    // inside is false and an offset of 1 gives radius 4.
                    if (inside == false)
                    {
                        vctrP0 = vctrP0.Negate();
                        vctrPm = vctrPm.Negate();
                        vctrP1 = vctrP1.Negate();
                    }

                    vctrP0 = p10.Add(vctrP0.Multiply(offset));
                    vctrPm = pm1.Add(vctrPm.Multiply(offset));
                    vctrP1 = p11.Add(vctrP1.Multiply(offset));

                    // Rebuilt from the moved start, end and middle points, so the centre stays the
                    // same and only the radius changes.
                    retCurveList.Add(Arc.Create( vctrP0, vctrP1, vctrPm));
                }                
            }

            // extending and shorten linear and arc circulars
            for( idx = 0; idx < retCurveList.Count - 1; idx++)
            {
                // line - line
                if (retCurveList[idx].IsCyclic == false && retCurveList[idx + 1].IsCyclic == false)
                {
                    resultArray = new IntersectionResultArray();
                    line0 = (Line)retCurveList[idx];
                    line1 = (Line)retCurveList[idx + 1];

                    line3 = Line.CreateUnbound(line0.get_EndPoint(0), line0.Direction);
                    line4 = Line.CreateUnbound(line1.get_EndPoint(0), line1.Direction);

                    // Overlap means the two infinite lines meet at one point. Any other result,
                    // such as parallel lines, leaves the pair unchanged. Example: an L from (0,0)
                    // to (10,0) to (10,10) with offset 1 gives (0,1)-(10,1) and (9,0)-(9,10),
                    // which meet at (9,1).
                    SetComparisonResult result = line3.Intersect(line4, out resultArray);
                    if (result == SetComparisonResult.Overlap)
                    {
                        pInt = resultArray[0];
                        retCurveList[idx] = Line.CreateBound( retCurveList[idx].get_EndPoint(0), pInt.XYZPoint);
                        retCurveList[idx + 1] = Line.CreateBound (pInt.XYZPoint, retCurveList[idx + 1].get_EndPoint(1));
                    }
                }
                // line - arc
                else if (retCurveList[idx].IsCyclic == false && retCurveList[idx + 1].IsCyclic == true)
                {
                    resultArray = new IntersectionResultArray();
                    line0 = (Line)retCurveList[idx];
                    line3 = Line.CreateUnbound(line0.get_EndPoint(0), line0.Direction);

                    arc0 = (Arc)retCurveList[idx + 1];
                    // Intersecting with the full circle, rather than the arc, also finds meeting
                    // points beyond the arc's current span.
                    cC1 = Arc.Create(arc0.Center, arc0.Radius, 0, 2 * Math.PI, arc0.XDirection, arc0.YDirection);
                    
                    
                    SetComparisonResult result = line3.Intersect(cC1, out resultArray);
                    if (result == SetComparisonResult.Overlap)
                    {
                        pI1 = resultArray[0];
                        vertex0 = pI1.XYZPoint;
                        if (resultArray.Size > 1)
                        {
                            pI2 = resultArray[1];
                            vertex1 = pI2.XYZPoint;

                            // The sum of distances to the line's two end points is smallest for a
                            // point on the segment or near it, so the intersection nearer the line
                            // is kept.
                            double d0p0 = line0.get_EndPoint(0).DistanceTo(vertex0) + line0.get_EndPoint(1).DistanceTo(vertex0);
                            double d0p1 = line0.get_EndPoint(0).DistanceTo(vertex1) + line0.get_EndPoint(1).DistanceTo(vertex1);
                            if (d0p0 > d0p1)
                            {
                                vertex0 = vertex1;
                            }
                        }

                        retCurveList[idx] = Line.CreateBound(retCurveList[idx].get_EndPoint(0), vertex0);
                        // The point 0.8 along the old arc gives the third point of the rebuilt
                        // arc; this assumes that point still lies between the new start and the
                        // old end.
                        retCurveList[idx + 1] = Arc.Create(vertex0, retCurveList[idx + 1].get_EndPoint(1), retCurveList[idx + 1].Evaluate(0.8, true));
                    }
                }

                // arc - line
                else if (retCurveList[idx].IsCyclic == true && retCurveList[idx + 1].IsCyclic == false)
                {
                    resultArray = new IntersectionResultArray();

                    arc0 = (Arc)retCurveList[idx];
                    arc1 = Arc.Create(arc0.Center, 
                                      arc0.Radius, 
                                      0, 
                                      2 * Math.PI, 
                                      arc0.XDirection, 
                                      arc0.YDirection);

                    line = (Line)retCurveList[idx + 1];
                    line4 = Line.CreateUnbound(line.get_EndPoint(0), line.Direction);


                    // Same approach as the line–arc case, with the arc first: the nearer of up to
                    // two intersections with the following line becomes the shared vertex.
                    SetComparisonResult result = arc1.Intersect(line4, out resultArray);
                    if (result == SetComparisonResult.Overlap)
                    {
                        pI1 = resultArray[0];
                        vertex0 = pI1.XYZPoint;
                        if (resultArray.Size > 1)
                        {
                            pI2 = resultArray[1];
                            vertex1 = pI2.XYZPoint;

                            double d0p0 = line.get_EndPoint(1).DistanceTo(vertex0) + line.get_EndPoint(0).DistanceTo(vertex0);
                            double d0p1 = line.get_EndPoint(1).DistanceTo(vertex1) + line.get_EndPoint(0).DistanceTo(vertex1);

                            if (d0p0 > d0p1)
                            {
                                vertex0 = vertex1;
                            }
                        }

                        // Here the point 0.2 along is used the same way, as a point on the old arc
                        // that should stay between its start and the new end point.
                        retCurveList[idx] = Arc.Create(retCurveList[idx].get_EndPoint(0), vertex0, retCurveList[idx].Evaluate(0.2, true));
                        retCurveList[idx + 1] = Line.CreateBound(vertex0, retCurveList[idx + 1].get_EndPoint(1));
                    }
                }

            } // End loop

            // reverse
            for (idx = 0; idx < retCurveList.Count; idx ++)
            {
                retCurveList[idx] = retCurveList[idx].CreateReversed();
            }

            retCurveList.Reverse();

            foreach (Curve crv in retCurveList)
            {
                retCurveArr.Append(crv);
            }
            
            return retCurveArr;
        }
        /// <summary>
        /// Writes dblVal to fParam on the family's current type; a null parameter does nothing.
        /// When allowNegative is false the absolute value is written, so -3.5 becomes 3.5. Any
        /// exception from Set is caught and kept only in local variables, so the caller is never
        /// told of a failure. FamilyManager.Set changes the document, which Revit allows only
        /// inside an open transaction.
        /// </summary>
        public static void setDblValue(FamilyManager familyMng, FamilyParameter fParam, double dblVal, bool allowNegative)
        {
            string exceptionString = null;
            Exception ex = null;
            ex = null;

            try
            {
               if (fParam != null)
               {
                 if (allowNegative == false)
                     {
                        dblVal = Math.Abs(dblVal);
                     }
                     familyMng.Set(fParam, dblVal);
                }
            }
            catch (Exception exc)
            {
                ex = exc;
                exceptionString = ex.ToString();
            }
        }
        /// <summary>
        /// Reads the named family parameter as an integer from the family's current type. It
        /// returns 0 when no parameter has that name, and Convert.ToInt32 also turns a null value
        /// into 0.
        /// </summary>
        public static Int32 getCA_Plane_Data(Autodesk.Revit.DB.Document familyDoc, string paramName)
        {
            FamilyParameter paramCA_Plane_Data = null;
            Int32 calcPlaneInfo;

            paramCA_Plane_Data = familyDoc.FamilyManager.get_Parameter(paramName);
            if (paramCA_Plane_Data != null)
            {
                calcPlaneInfo = Convert.ToInt32(familyDoc.FamilyManager.CurrentType.AsInteger(paramCA_Plane_Data));
            }
            else
            {
                calcPlaneInfo = 0;
            }

            return calcPlaneInfo;

        }
    }
    
}
