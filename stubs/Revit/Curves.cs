// Stand-in for the Revit API: planes, curves, their arrays, intersections and projections, computed for real.
// Raw parameters: a line's is the distance from its origin along its direction, an arc's or an ellipse's is the
// angle from its x direction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class UV
    {
        public UV(double u, double v) { U = u; V = v; }

        public double U { get; private set; }
        public double V { get; private set; }
    }

    public class Plane
    {
        public Plane(XYZ normal, XYZ origin)
        {
            Normal = normal.Normalize();
            Origin = origin;
            // x direction by the arbitrary axis rule: Y x normal when the normal is near Z, else Z x normal
            XYZ axis = Math.Abs(Normal.X) < 1.0 / 64 && Math.Abs(Normal.Y) < 1.0 / 64 ? XYZ.BasisY : XYZ.BasisZ;
            XVec = axis.CrossProduct(Normal).Normalize();
            YVec = Normal.CrossProduct(XVec);
        }

        public XYZ Normal { get; private set; }
        public XYZ Origin { get; private set; }
        public XYZ XVec { get; private set; }
        public XYZ YVec { get; private set; }
    }

    public class IntersectionResult
    {
        public XYZ XYZPoint { get; internal set; }
        public UV UVPoint { get; internal set; }
        public double Parameter { get; internal set; }
        public double Distance { get; internal set; }
    }

    public class IntersectionResultArray : IEnumerable
    {
        private readonly List<IntersectionResult> m_items = new List<IntersectionResult>();

        public int Size { get { return m_items.Count; } }
        public IntersectionResult this[int index] { get { return m_items[index]; } }
        public void Append(IntersectionResult item) { m_items.Add(item); }
        public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
    }

    public abstract class Curve
    {
        internal const double Tolerance = 1e-9;

        private bool m_bound;
        private double m_start, m_end;

        // The model curve element a sketch curve belongs to
        public Reference Reference { get; internal set; }
        public bool IsBound { get { return m_bound; } }
        public virtual bool IsCyclic { get { return false; } }
        public abstract double Length { get; }

        public XYZ GetEndPoint(int index)
        {
            if (!m_bound)
                throw new Exceptions.InvalidOperationException("An unbound curve has no end points.");
            // Any index other than 0 gives the end point here, while Revit throws for an index
            // that is not 0 or 1.
            return PointAt(index == 0 ? m_start : m_end);
        }

        public XYZ get_EndPoint(int index) { return GetEndPoint(index); }

        public XYZ Evaluate(double parameter, bool normalized)
        {
            return PointAt(normalized ? m_start + parameter * (m_end - m_start) : parameter);
        }

        public void MakeBound(double startParameter, double endParameter)
        {
            m_start = startParameter;
            m_end = endParameter;
            m_bound = true;
        }

        public abstract Curve CreateTransformed(Transform transform);
        public abstract Curve CreateReversed();

        internal double StartParameter { get { return m_start; } }
        internal double EndParameter { get { return m_end; } }

        // The nearest point of the curve, an end point when the foot of the perpendicular lies outside a bound curve.
        public IntersectionResult Project(XYZ point)
        {
            double t = ParameterOf(point);
            if (!Contains(ref t))
                t = point.DistanceTo(PointAt(m_start)) <= point.DistanceTo(PointAt(m_end)) ? m_start : m_end;
            XYZ p = PointAt(t);
            return new IntersectionResult { XYZPoint = p, Parameter = t, Distance = p.DistanceTo(point), UVPoint = new UV(t, 0) };
        }

        // Intersections with a line only. U of each result is the parameter on this curve, V on the other.
        // Coincident lines give Equal, no common point Disjoint (and a null array), common points Overlap.
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            Line line = this as Line ?? curve as Line;
            if (line == null)
                throw new NotSupportedException("Only intersections with a line are computed.");
            List<XYZ> points = line.Meet(ReferenceEquals(line, this) ? curve : this);
            // Any two collinear lines give Equal here, even when their bounds differ or do not
            // meet, while Revit tells those cases apart as Subset, Superset, Overlap or Disjoint.
            if (points == null)
                return SetComparisonResult.Equal;
            IntersectionResultArray results = new IntersectionResultArray();
            foreach (XYZ p in points)
            {
                double u = ParameterOf(p), v = curve.ParameterOf(p);
                if (Contains(ref u) && curve.Contains(ref v))
                    results.Append(new IntersectionResult { XYZPoint = p, UVPoint = new UV(u, v), Parameter = u });
            }
            if (results.Size == 0)
                return SetComparisonResult.Disjoint;
            resultArray = results;
            return SetComparisonResult.Overlap;
        }

        internal abstract XYZ PointAt(double parameter);
        internal abstract double ParameterOf(XYZ point);
        internal virtual Conic Conic { get { return null; } }

        // Whether the parameter lies within the bounds; an angle is first brought into the turn that starts at the start.
        private bool Contains(ref double t)
        {
            if (!m_bound)
                return true;
            if (IsCyclic)
            {
                double turn = 2 * Math.PI;
                t = m_start + ((t - m_start) % turn + turn) % turn;
                if (t > m_end + Tolerance && t - turn > m_start - Tolerance)
                    t -= turn;
            }
            return t >= m_start - Tolerance && t <= m_end + Tolerance;
        }
    }

    public class Line : Curve
    {
        private readonly XYZ m_origin, m_direction;

        private Line(XYZ origin, XYZ direction) { m_origin = origin; m_direction = direction; }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            double length = endpoint1.DistanceTo(endpoint2);
            // Only end points within 1e-9 of each other are rejected here, while Revit rejects any
            // line shorter than its short curve tolerance, which is a far larger length.
            if (length <= Tolerance)
                throw new Exceptions.ArgumentException("The end points of the line are too close.");
            Line line = new Line(endpoint1, endpoint2.Subtract(endpoint1).Divide(length));
            line.MakeBound(0, length);
            return line;
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction) { return new Line(origin, direction.Normalize()); }

        public XYZ Origin { get { return m_origin; } }
        public XYZ Direction { get { return m_direction; } }

        public override double Length
        {
            get { return IsBound ? EndParameter - StartParameter : double.PositiveInfinity; }
        }

        public override Curve CreateTransformed(Transform transform)
        {
            XYZ direction = transform.OfVector(m_direction);
            double scale = direction.GetLength();
            Line line = new Line(transform.OfPoint(m_origin), direction.Divide(scale));
            if (IsBound)
                line.MakeBound(StartParameter * scale, EndParameter * scale);
            return line;
        }

        public override Curve CreateReversed()
        {
            Line line = new Line(m_origin, m_direction.Negate());
            line.MakeBound(-EndParameter, -StartParameter);
            return line;
        }

        internal override XYZ PointAt(double parameter) { return m_origin.Add(m_direction.Multiply(parameter)); }
        internal override double ParameterOf(XYZ point) { return point.Subtract(m_origin).DotProduct(m_direction); }

        // Points this line, taken unbound, shares with the other curve taken whole (a full conic); null when two lines coincide.
        internal List<XYZ> Meet(Curve other)
        {
            List<XYZ> points = new List<XYZ>();
            Line line = other as Line;
            if (line != null)
            {
                XYZ w = m_origin.Subtract(line.m_origin);
                double b = m_direction.DotProduct(line.m_direction), denom = 1 - b * b;
                if (denom <= Tolerance)
                    return w.Subtract(line.m_direction.Multiply(w.DotProduct(line.m_direction))).GetLength() <= Tolerance ? null : points;
                double d = m_direction.DotProduct(w), e = line.m_direction.DotProduct(w);
                XYZ p = PointAt((b * e - d) / denom);
                if (p.DistanceTo(line.PointAt((e - b * d) / denom)) <= Tolerance)
                    points.Add(p);
                return points;
            }
            Conic c = other.Conic;
            XYZ o = m_origin.Subtract(c.Center), n = c.X.CrossProduct(c.Y);
            double oz = o.DotProduct(n), dz = m_direction.DotProduct(n);
            if (Math.Abs(dz) > Tolerance)
            {
                // crossing the conic's plane: one candidate point
                XYZ p = PointAt(-oz / dz);
                if (p.DistanceTo(c.PointAt(c.ParameterOf(p))) <= Tolerance)
                    points.Add(p);
                return points;
            }
            if (Math.Abs(oz) > Tolerance)
                return points;
            // in the plane: ((ox + s dx) / a)^2 + ((oy + s dy) / b)^2 = 1
            double ox = o.DotProduct(c.X) / c.A, oy = o.DotProduct(c.Y) / c.B;
            double dx = m_direction.DotProduct(c.X) / c.A, dy = m_direction.DotProduct(c.Y) / c.B;
            double qa = dx * dx + dy * dy, qb = 2 * (ox * dx + oy * dy), qc = ox * ox + oy * oy - 1;
            double disc = qb * qb - 4 * qa * qc;
            if (Math.Abs(disc) <= Tolerance * Math.Max(1, qb * qb))
                points.Add(PointAt(-qb / (2 * qa)));
            else if (disc > 0)
            {
                points.Add(PointAt((-qb - Math.Sqrt(disc)) / (2 * qa)));
                points.Add(PointAt((-qb + Math.Sqrt(disc)) / (2 * qa)));
            }
            return points;
        }
    }

    // An ellipse in its plane: center + X a cos t + Y b sin t (X, Y unit and perpendicular); a circle when a == b.
    internal sealed class Conic
    {
        internal readonly XYZ Center, X, Y;
        internal readonly double A, B;

        internal Conic(XYZ center, XYZ x, XYZ y, double a, double b) { Center = center; X = x; Y = y; A = a; B = b; }

        internal XYZ PointAt(double t) { return Center.Add(X.Multiply(A * Math.Cos(t))).Add(Y.Multiply(B * Math.Sin(t))); }

        // The angle of a point of the conic (for a circle also of any point of its plane seen from the center)
        internal double ParameterOf(XYZ point)
        {
            XYZ v = point.Subtract(Center);
            return Math.Atan2(v.DotProduct(Y) / B, v.DotProduct(X) / A);
        }

        internal double Length(double t0, double t1)
        {
            if (A == B)
                return A * Math.Abs(t1 - t0);
            // Simpson's rule on the speed
            int n = 256;
            double h = (t1 - t0) / n, sum = 0;
            for (int i = 0; i <= n; i++)
            {
                double t = t0 + i * h, speed = Math.Sqrt(Math.Pow(A * Math.Sin(t), 2) + Math.Pow(B * Math.Cos(t), 2));
                sum += speed * (i == 0 || i == n ? 1 : i % 2 == 1 ? 4 : 2);
            }
            return Math.Abs(sum * h / 3);
        }

        // The same points run the other way: the point at -t is the point at t of this one
        internal Conic Reversed() { return new Conic(Center, X, Y.Negate(), A, B); }

        internal Conic Transformed(Transform transform)
        {
            XYZ x = transform.OfVector(X), y = transform.OfVector(Y);
            double scale = x.GetLength();
            return new Conic(transform.OfPoint(Center), x.Divide(scale), y.Divide(scale), A * scale, B * scale);
        }
    }

    public class Arc : Curve
    {
        private readonly Conic m_conic;

        private Arc(Conic conic, double startAngle, double endAngle)
        {
            m_conic = conic;
            MakeBound(startAngle, endAngle);
        }

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
        {
            return new Arc(new Conic(plane.Origin, plane.XVec, plane.YVec, radius, radius), startAngle, endAngle);
        }

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            // The axes are normalized and their angle is not checked here, while Revit rejects an
            // xAxis or yAxis that is not unit length or not perpendicular to the other.
            return new Arc(new Conic(center, xAxis.Normalize(), yAxis.Normalize(), radius, radius), startAngle, endAngle);
        }

        // The arc from end0 through pointOnArc to end1; its x direction points at end0, so it runs from 0 to its sweep.
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ u = pointOnArc.Subtract(end0), v = end1.Subtract(end0), w = u.CrossProduct(v);
            if (w.GetLength() <= Tolerance * Math.Max(1, u.GetLength() * v.GetLength()))
                throw new Exceptions.ArgumentException("The three points of the arc are on one line.");
            XYZ center = end0.Add(v.CrossProduct(w).Multiply(u.DotProduct(u)).Add(w.CrossProduct(u).Multiply(v.DotProduct(v)))
                .Divide(2 * w.DotProduct(w)));
            XYZ x = end0.Subtract(center);
            double radius = x.GetLength();
            x = x.Divide(radius);
            XYZ y = w.Normalize().CrossProduct(x);
            Conic conic = new Conic(center, x, y, radius, radius);
            double sweep = conic.ParameterOf(end1);
            return new Arc(conic, 0, sweep <= 0 ? sweep + 2 * Math.PI : sweep);
        }

        public XYZ Center { get { return m_conic.Center; } }
        public double Radius { get { return m_conic.A; } }
        public XYZ XDirection { get { return m_conic.X; } }
        public XYZ YDirection { get { return m_conic.Y; } }
        public XYZ Normal { get { return m_conic.X.CrossProduct(m_conic.Y); } }
        public override bool IsCyclic { get { return true; } }
        public override double Length { get { return m_conic.Length(StartParameter, EndParameter); } }

        public override Curve CreateTransformed(Transform transform)
        {
            return new Arc(m_conic.Transformed(transform), StartParameter, EndParameter);
        }

        public override Curve CreateReversed() { return new Arc(m_conic.Reversed(), -EndParameter, -StartParameter); }

        internal override XYZ PointAt(double parameter) { return m_conic.PointAt(parameter); }
        internal override double ParameterOf(XYZ point) { return m_conic.ParameterOf(point); }
        internal override Conic Conic { get { return m_conic; } }
    }

    public class Ellipse : Curve
    {
        private readonly Conic m_conic;

        private Ellipse(Conic conic, double startParameter, double endParameter)
        {
            m_conic = conic;
            MakeBound(startParameter, endParameter);
        }

        public static Ellipse Create(XYZ center, double xRadius, double yRadius, XYZ xAxis, XYZ yAxis, double startParameter, double endParameter)
        {
            // As with Arc, the axes are normalized and their angle is not checked here, while
            // Revit rejects axes that are not unit length or not perpendicular.
            return new Ellipse(new Conic(center, xAxis.Normalize(), yAxis.Normalize(), xRadius, yRadius), startParameter, endParameter);
        }

        public XYZ Center { get { return m_conic.Center; } }
        public double RadiusX { get { return m_conic.A; } }
        public double RadiusY { get { return m_conic.B; } }
        public XYZ XDirection { get { return m_conic.X; } }
        public XYZ YDirection { get { return m_conic.Y; } }
        public override bool IsCyclic { get { return true; } }
        public override double Length { get { return m_conic.Length(StartParameter, EndParameter); } }

        public override Curve CreateTransformed(Transform transform)
        {
            return new Ellipse(m_conic.Transformed(transform), StartParameter, EndParameter);
        }

        public override Curve CreateReversed() { return new Ellipse(m_conic.Reversed(), -EndParameter, -StartParameter); }

        internal override XYZ PointAt(double parameter) { return m_conic.PointAt(parameter); }
        internal override double ParameterOf(XYZ point) { return m_conic.ParameterOf(point); }
        internal override Conic Conic { get { return m_conic; } }
    }

    public class CurveArray : IEnumerable
    {
        private readonly List<Curve> m_curves = new List<Curve>();

        public int Size { get { return m_curves.Count; } }
        public bool IsEmpty { get { return m_curves.Count == 0; } }
        public void Append(Curve curve) { m_curves.Add(curve); }
        public IEnumerator GetEnumerator() { return m_curves.GetEnumerator(); }
    }

    public class CurveArrArray : IEnumerable
    {
        private readonly List<CurveArray> m_arrays = new List<CurveArray>();

        public int Size { get { return m_arrays.Count; } }
        public void Append(CurveArray curves) { m_arrays.Add(curves); }
        public IEnumerator GetEnumerator() { return m_arrays.GetEnumerator(); }
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> m_curves = new List<Curve>();

        public static CurveLoop Create(IList<Curve> curves)
        {
            CurveLoop loop = new CurveLoop();
            foreach (Curve curve in curves)
                loop.Append(curve);
            return loop;
        }

        /// <summary>
        /// Any curve is appended here, while Revit's CurveLoop.Append throws when the curve is not
        /// contiguous with the loop's last curve, so CurveLoop.Create here accepts curves in any
        /// order.
        /// </summary>
        public void Append(Curve curve) { m_curves.Add(curve); }
        public IEnumerator<Curve> GetEnumerator() { return m_curves.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_curves.GetEnumerator(); }
    }
}
