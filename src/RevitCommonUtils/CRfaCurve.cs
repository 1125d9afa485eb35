using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// A point of a profile in a template family (feet), with the dimensions and the variable that
    /// drive it and the type of curve it belongs to.
    /// </summary>
    class CRfaProfilePoint
    {
        private string m_rfaDimensions;
        private XYZ m_rfaPoint;
        private int m_curveType;
        private string m_variableName;

        public CRfaProfilePoint(string rfaDimensions, XYZ rfaPoint, int curveType, string variableName)
        {
            m_rfaDimensions = rfaDimensions;
            m_rfaPoint = rfaPoint;
            m_curveType = curveType;
            m_variableName = variableName;
        }

        public string rfaDimensions { get { return m_rfaDimensions; } }
        public XYZ rfaPoint { get { return m_rfaPoint; } }
        public int cuveType { get { return m_curveType; } }
        public string variableName { get { return m_variableName; } }
    }

    /// <summary>
    /// A curve of a profile sketch, given by its profile points. isEqual tells whether a Revit
    /// sketch curve is this curve, whichever way it runs.
    /// </summary>
    abstract class CRfaCurve
    {
        protected CRfaProfilePoint[] m_endPoints;

        public CRfaProfilePoint getEndPoint(int index)
        {
            return m_endPoints[index];
        }

        public abstract bool isEqual(Curve curve);

        protected bool endsEqual(Curve curve)
        {
            XYZ p0 = m_endPoints[0].rfaPoint;
            XYZ p1 = m_endPoints[1].rfaPoint;
            return (curve.GetEndPoint(0).IsAlmostEqualTo(p0) && curve.GetEndPoint(1).IsAlmostEqualTo(p1))
                || (curve.GetEndPoint(0).IsAlmostEqualTo(p1) && curve.GetEndPoint(1).IsAlmostEqualTo(p0));
        }
    }

    class CRfaLine : CRfaCurve
    {
        public CRfaLine(CRfaProfilePoint p0, CRfaProfilePoint p1)
        {
            m_endPoints = new CRfaProfilePoint[] { p0, p1 };
        }

        public override bool isEqual(Curve curve)
        {
            return curve is Line && endsEqual(curve);
        }
    }

    /// <summary>
    /// An arc through its two end points and a point on it.
    /// </summary>
    class FamilyArc : CRfaCurve
    {
        private CRfaProfilePoint m_pointOnArc;

        public FamilyArc(CRfaProfilePoint end0, CRfaProfilePoint end1, CRfaProfilePoint pointOnArc)
        {
            m_endPoints = new CRfaProfilePoint[] { end0, end1 };
            m_pointOnArc = pointOnArc;
        }

        public CRfaProfilePoint pointOnArc { get { return m_pointOnArc; } }

        public override bool isEqual(Curve curve)
        {
            return curve is Arc && endsEqual(curve) && curve.Project(m_pointOnArc.rfaPoint).XYZPoint.IsAlmostEqualTo(m_pointOnArc.rfaPoint);
        }
    }

    /// <summary>
    /// A circle on a plane; it has no end points. Revit draws it as arcs, and each of them is equal
    /// to it.
    /// </summary>
    class CRfaCircle : CRfaCurve
    {
        private Plane m_plane;
        private CRfaProfilePoint m_center;
        private double m_radius;
        private bool m_isByDiameter;
        private int m_profileType;

        public CRfaCircle(Plane plane, CRfaProfilePoint center, double radius, bool isByDiameter, int profileType)
        {
            m_endPoints = new CRfaProfilePoint[0];
            m_plane = plane;
            m_center = center;
            m_radius = radius;
            m_isByDiameter = isByDiameter;
            m_profileType = profileType;
        }

        public CRfaProfilePoint center { get { return m_center; } }
        public double radius { get { return m_radius; } }
        public bool isByDiameter { get { return m_isByDiameter; } }
        public int profileType { get { return m_profileType; } }

        public override bool isEqual(Curve curve)
        {
            Arc arc = curve as Arc;
            return arc != null && arc.Center.IsAlmostEqualTo(m_center.rfaPoint) && Math.Abs(arc.Radius - m_radius) < 1e-9
                && arc.Normal.CrossProduct(m_plane.Normal).GetLength() < 1e-9;
        }
    }

    /// <summary>
    /// The curve loops of a profile drawn in a sketch of a template family, with the kind of loop
    /// and the id of the sketch plane in the product's model.
    /// </summary>
    class CRfaSketch
    {
        private Sketch m_rfaSketch;
        private List<List<CRfaCurve>> m_curveLstList;
        private CurveLoopType m_curveLoopType;
        private bool m_isRotatable;
        private int m_qmdSktPlnId;

        public CRfaSketch(Sketch rfaSketch, List<List<CRfaCurve>> curveLstList, CurveLoopType curveLoopType, bool isRotatable, int qmdSktPlnId)
        {
            m_rfaSketch = rfaSketch;
            m_curveLstList = curveLstList;
            m_curveLoopType = curveLoopType;
            m_isRotatable = isRotatable;
            m_qmdSktPlnId = qmdSktPlnId;
        }

        public Sketch rfaSketch { get { return m_rfaSketch; } }
        public List<List<CRfaCurve>> curveLstList { get { return m_curveLstList; } }
        public CurveLoopType curveLoopType { get { return m_curveLoopType; } }
        public bool isRotatable { get { return m_isRotatable; } }
        public int qmdSktPlnId { get { return m_qmdSktPlnId; } }
    }
}
