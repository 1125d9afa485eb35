// Stand-in for the Revit API: points, vectors, transforms and curves, computed for real.
using System;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        private readonly double m_x, m_y, m_z;

        public XYZ() { }
        public XYZ(double x, double y, double z) { m_x = x; m_y = y; m_z = z; }

        public double X { get { return m_x; } }
        public double Y { get { return m_y; } }
        public double Z { get { return m_z; } }

        public static XYZ Zero { get { return new XYZ(0, 0, 0); } }
        public static XYZ BasisX { get { return new XYZ(1, 0, 0); } }
        public static XYZ BasisY { get { return new XYZ(0, 1, 0); } }
        public static XYZ BasisZ { get { return new XYZ(0, 0, 1); } }

        public XYZ Add(XYZ p) { return new XYZ(m_x + p.m_x, m_y + p.m_y, m_z + p.m_z); }
        public XYZ Subtract(XYZ p) { return new XYZ(m_x - p.m_x, m_y - p.m_y, m_z - p.m_z); }
        public XYZ Multiply(double d) { return new XYZ(m_x * d, m_y * d, m_z * d); }
        public XYZ Divide(double d) { return new XYZ(m_x / d, m_y / d, m_z / d); }
        public XYZ Negate() { return new XYZ(-m_x, -m_y, -m_z); }
        public double DotProduct(XYZ p) { return m_x * p.m_x + m_y * p.m_y + m_z * p.m_z; }
        public XYZ CrossProduct(XYZ p) { return new XYZ(m_y * p.m_z - m_z * p.m_y, m_z * p.m_x - m_x * p.m_z, m_x * p.m_y - m_y * p.m_x); }
        public double GetLength() { return Math.Sqrt(DotProduct(this)); }
        public XYZ Normalize() { double l = GetLength(); return l == 0 ? new XYZ(0, 0, 0) : Divide(l); }
        public double DistanceTo(XYZ p) { return Subtract(p).GetLength(); }
        public bool IsAlmostEqualTo(XYZ p) { return DistanceTo(p) < 1e-9; }

        public double AngleTo(XYZ p)
        {
            double cos = DotProduct(p) / (GetLength() * p.GetLength());
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos)));
        }

        // Angle from this vector to p about normal, in [0, 2pi)
        public double AngleOnPlaneTo(XYZ p, XYZ normal)
        {
            XYZ n = normal.Normalize();
            XYZ a = Subtract(n.Multiply(DotProduct(n)));
            XYZ b = p.Subtract(n.Multiply(p.DotProduct(n)));
            double angle = Math.Atan2(n.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }


        public override string ToString() { return "(" + m_x + ", " + m_y + ", " + m_z + ")"; }
    }

    public class Transform
    {
        public Transform(Transform source)
        {
            Origin = source.Origin; BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ;
        }
        private Transform() { }

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public static Transform Identity
        {
            get { return new Transform { Origin = XYZ.Zero, BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ }; }
        }

        public static Transform CreateTranslation(XYZ v)
        {
            Transform t = Identity;
            t.Origin = v;
            return t;
        }

        // Rotation by angle about axis through point (right hand rule)
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ point)
        {
            XYZ k = axis.Normalize();
            Func<XYZ, XYZ> rot = v => v.Multiply(Math.Cos(angle)).Add(k.CrossProduct(v).Multiply(Math.Sin(angle)))
                .Add(k.Multiply(k.DotProduct(v) * (1 - Math.Cos(angle))));
            Transform t = new Transform { BasisX = rot(XYZ.BasisX), BasisY = rot(XYZ.BasisY), BasisZ = rot(XYZ.BasisZ) };
            t.Origin = point.Subtract(t.OfVector(point));
            return t;
        }


        // Mirror in the plane: p - 2 ((p - origin) . n) n
        public static Transform CreateReflection(Plane plane)
        {
            XYZ n = plane.Normal;
            Func<XYZ, XYZ> mirror = v => v.Subtract(n.Multiply(2 * v.DotProduct(n)));
            return new Transform
            {
                BasisX = mirror(XYZ.BasisX), BasisY = mirror(XYZ.BasisY), BasisZ = mirror(XYZ.BasisZ),
                Origin = n.Multiply(2 * plane.Origin.DotProduct(n))
            };
        }

        public XYZ OfVector(XYZ v) { return BasisX.Multiply(v.X).Add(BasisY.Multiply(v.Y)).Add(BasisZ.Multiply(v.Z)); }
        public XYZ OfPoint(XYZ p) { return Origin.Add(OfVector(p)); }

        // this * right: right is applied first
        public Transform Multiply(Transform right)
        {
            return new Transform
            {
                Origin = OfPoint(right.Origin), BasisX = OfVector(right.BasisX), BasisY = OfVector(right.BasisY),
                BasisZ = OfVector(right.BasisZ)
            };
        }


        public double Determinant { get { return BasisX.DotProduct(BasisY.CrossProduct(BasisZ)); } }

        public Transform Inverse
        {
            get
            {
                // rows of the inverse of the 3x3 basis matrix
                double det = Determinant;
                XYZ r0 = BasisY.CrossProduct(BasisZ).Divide(det);
                XYZ r1 = BasisZ.CrossProduct(BasisX).Divide(det);
                XYZ r2 = BasisX.CrossProduct(BasisY).Divide(det);
                Transform t = new Transform
                {
                    BasisX = new XYZ(r0.X, r1.X, r2.X), BasisY = new XYZ(r0.Y, r1.Y, r2.Y), BasisZ = new XYZ(r0.Z, r1.Z, r2.Z)
                };
                t.Origin = t.OfVector(Origin).Negate();
                return t;
            }
        }
    }
}
