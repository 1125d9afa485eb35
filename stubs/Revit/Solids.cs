// Stand-in for the Revit API: element geometry. A family document carries its solids as FreeFormElements (in the
// family file a box: <Element class="Autodesk.Revit.DB.FreeFormElement" min="x y z" max="x y z"/>); an instance's
// geometry is a GeometryInstance whose symbol geometry holds them in family coordinates. Faces are planar convex
// polygons that project points and triangulate for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Autodesk.Revit.DB
{
    public class Options
    {
        public ViewDetailLevel DetailLevel { get; set; }
        public bool ComputeReferences { get; set; }
    }

    public abstract class GeometryObject
    {
    }

    public class GeometryElement : IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> m_objects;

        internal GeometryElement(IEnumerable<GeometryObject> objects) { m_objects = objects.ToList(); }

        public IEnumerator<GeometryObject> GetEnumerator() { return m_objects.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class GeometryInstance : GeometryObject
    {
        internal GeometryInstance(GeometryElement symbolGeometry) { SymbolGeometry = symbolGeometry; }

        public GeometryElement SymbolGeometry { get; private set; }
    }

    public class Solid : GeometryObject
    {
        internal Solid(IEnumerable<Face> faces) { Faces = new FaceArray(faces); }

        public FaceArray Faces { get; private set; }
    }

    public class FaceArray : IEnumerable
    {
        private readonly List<Face> m_faces;

        internal FaceArray(IEnumerable<Face> faces) { m_faces = faces.ToList(); }

        public int Size { get { return m_faces.Count; } }
        public Face this[int index] { get { return m_faces[index]; } }
        public IEnumerator GetEnumerator() { return m_faces.GetEnumerator(); }
    }

    public abstract class Face : GeometryObject
    {
        // Whether the surface is periodic in the direction (0: u, 1: v)
        public abstract bool get_IsCyclic(int direction);

        // The nearest point of the face, or null when the point's foot lies outside it
        public abstract IntersectionResult Project(XYZ point);

        public abstract Mesh Triangulate();
    }

    public class PlanarFace : Face
    {
        private readonly List<XYZ> m_corners;
        private readonly XYZ m_normal;

        // Corners of a convex polygon, counterclockwise seen from outside
        internal PlanarFace(params XYZ[] corners)
        {
            m_corners = corners.ToList();
            m_normal = corners[1].Subtract(corners[0]).CrossProduct(corners[2].Subtract(corners[1])).Normalize();
        }

        public override bool get_IsCyclic(int direction) { return false; }

        public override IntersectionResult Project(XYZ point)
        {
            double height = point.Subtract(m_corners[0]).DotProduct(m_normal);
            XYZ foot = point.Subtract(m_normal.Multiply(height));
            for (int i = 0; i < m_corners.Count; i++)
            {
                XYZ edge = m_corners[(i + 1) % m_corners.Count].Subtract(m_corners[i]);
                if (edge.CrossProduct(foot.Subtract(m_corners[i])).DotProduct(m_normal) < -1e-9)
                    return null;
            }
            return new IntersectionResult { XYZPoint = foot, Distance = Math.Abs(height) };
        }

        // A fan of triangles from the first corner
        public override Mesh Triangulate()
        {
            List<XYZ[]> triangles = new List<XYZ[]>();
            for (int i = 1; i + 1 < m_corners.Count; i++)
                triangles.Add(new[] { m_corners[0], m_corners[i], m_corners[i + 1] });
            return new Mesh(triangles);
        }
    }

    public class Mesh : GeometryObject
    {
        private readonly List<XYZ[]> m_triangles;

        internal Mesh(List<XYZ[]> triangles) { m_triangles = triangles; }

        public int NumTriangles { get { return m_triangles.Count; } }
        public MeshTriangle get_Triangle(int index) { return new MeshTriangle(m_triangles[index]); }
    }

    public class MeshTriangle
    {
        private readonly XYZ[] m_vertices;

        internal MeshTriangle(XYZ[] vertices) { m_vertices = vertices; }

        public XYZ get_Vertex(int index) { return m_vertices[index]; }
    }

    // A solid of a family document: here a box between two corners
    public partial class FreeFormElement : Element
    {
        internal XYZ m_min, m_max;

        internal Solid solid()
        {
            Func<double, double, double, XYZ> p = (x, y, z) => new XYZ(x == 0 ? m_min.X : m_max.X, y == 0 ? m_min.Y : m_max.Y, z == 0 ? m_min.Z : m_max.Z);
            return new Solid(new Face[]
            {
                new PlanarFace(p(0, 0, 0), p(0, 1, 0), p(1, 1, 0), p(1, 0, 0)), new PlanarFace(p(0, 0, 1), p(1, 0, 1), p(1, 1, 1), p(0, 1, 1)),
                new PlanarFace(p(0, 0, 0), p(1, 0, 0), p(1, 0, 1), p(0, 0, 1)), new PlanarFace(p(0, 1, 0), p(0, 1, 1), p(1, 1, 1), p(1, 1, 0)),
                new PlanarFace(p(0, 0, 0), p(0, 0, 1), p(0, 1, 1), p(0, 1, 0)), new PlanarFace(p(1, 0, 0), p(1, 1, 0), p(1, 1, 1), p(1, 0, 1))
            });
        }

        internal override void writeAttributes(XmlWriter w)
        {
            w.WriteAttributeString("min", FamilyFile.pointText(m_min));
            w.WriteAttributeString("max", FamilyFile.pointText(m_max));
        }

        internal override void readData(XmlElement x)
        {
            m_min = FamilyFile.point(x.GetAttribute("min"));
            m_max = FamilyFile.point(x.GetAttribute("max"));
        }
    }

    public partial class Element
    {
        // Null for an element without geometry
        public GeometryElement get_Geometry(Options options) { return geometry(); }

        internal virtual GeometryElement geometry() { return null; }
    }

    public partial class FamilyInstance
    {
        // The solids of the family definition, in family coordinates
        internal override GeometryElement geometry()
        {
            Document definition = Symbol.Family.m_definition;
            return new GeometryElement(new[] { new GeometryInstance(new GeometryElement(definition.elements.OfType<FreeFormElement>().Select(f => f.solid()))) });
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Application
    {
        public DB.Options NewGeometryOptions() { return new DB.Options(); }
    }
}
