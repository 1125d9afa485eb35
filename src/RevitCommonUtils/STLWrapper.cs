/*
 * Turns a Revit family instance's solid geometry into an indexed triangle mesh held in unmanaged
 * memory. GmModelFromFamilyInstance collects solids, recursing into nested symbol geometry, and
 * sorts their faces by periodicity. It triangulates each face, splits the triangles of periodic
 * faces into four and pulls the new points onto the surface. It then merges equal corners into
 * shared nodes scaled from feet to millimetres. The solid and face lists are fields that one step
 * fills and the next reads; nothing clears them, so a second call on the same object appends to
 * what the first collected.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Welvidor.RevitCommonUtils
{
	/// <summary>
	/// Mesh Triangle
	/// </summary>
	public class MrvMeshTriangle
	{
		/// <summary>
		/// Always three slots; a slot stays null until SetVertex fills it.
		/// </summary>
		private XYZ[] m_MeshTriangle;

        public MrvMeshTriangle()
		{
			m_MeshTriangle = new XYZ[3];
        }

		/// <summary>
		/// Returns the stored XYZ reference itself, not a copy; the XYZ created first is discarded.
		/// An index outside 0..2 makes Array.GetValue throw IndexOutOfRangeException.
		/// </summary>
		public XYZ GetVertex(int index)
		{
            XYZ value = null;
            value = new XYZ();

			value = (XYZ)m_MeshTriangle.GetValue(index);
			return value;
		}   //  EOF ~GetVertex()

		/// <summary>
		/// Stores the reference as given, so two triangles can share one XYZ object; an index
		/// outside 0..2 throws IndexOutOfRangeException.
		/// </summary>
		public void SetVertex(int index, XYZ value)
		{
			m_MeshTriangle.SetValue(value, index);
		}   //  EOF ~SetVertex()
	}

    /// <summary>
    /// Class for retrieving GM3D analytic model data from Revit Element
    /// </summary>
    /// 
    public class CElementToGmModel
    {
        private Autodesk.Revit.ApplicationServices.Application m_application;
        private Autodesk.Revit.DB.Document m_document;
        private Autodesk.Revit.DB.FamilyInstance m_familyInstance;
        private List<Solid> m_allSolids;
        private List<Face> m_planarFaces;
        private List<Face> m_curvedFaces;
        /// <summary>
        /// Millimetres per foot: Revit returns coordinates in feet, and each node coordinate is
        /// multiplied by this when written to the model.
        /// </summary>
        private double m_FT_TO_MM; // milimeter coefficient

        public CElementToGmModel(Autodesk.Revit.ApplicationServices.Application application, Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.FamilyInstance familyInstance)
        {
            m_application = application;
            m_document = document;
            m_familyInstance = familyInstance;
            m_allSolids = new List<Solid>();
            m_planarFaces = new List<Face>();
            m_curvedFaces = new List<Face>();
            m_FT_TO_MM = 304.8;
        }

        /// <summary>
        /// The faces of the element's symbol geometry as one triangle mesh in millimetres, in family
        /// coordinates. Each triangle of a curved face is split in four and the new corners are
        /// projected back onto the face.
        /// </summary>
        public unsafe CGmModel GmModelFromFamilyInstance()
        {
            List<MrvMeshTriangle> triangles = new List<MrvMeshTriangle>();
            List<XYZ> nodes = new List<XYZ>();
            List<int> corners = new List<int>();
            CGmModel gmModel = new CGmModel();

            // Must run first: it fills m_allSolids, which the face sorting below reads, and that
            // sorting fills the two face lists used next.
            GeomObjectFromFamilyInstance();
            foreach (Solid solid in m_allSolids)
                FacesFromSolid(solid);
            foreach (Face face in m_planarFaces)
                triangles.AddRange(TrianglesFromFace(face));
            foreach (Face face in m_curvedFaces)
            {
                foreach (MrvMeshTriangle triangle in TrianglesFromFace(face))
                {
                    // Only triangles from periodic faces are refined; each becomes four, and every
                    // corner of the four is passed through ProjectToFace before being kept.
                    foreach (MrvMeshTriangle part in TriangleOneToFour(triangle))
                    {
                        for (int i = 0; i < 3; i++)
                            part.SetVertex(i, ProjectToFace(face, part.GetVertex(i)));
                        triangles.Add(part);
                    }
                }
            }
            // corners shared by triangles become one node
            foreach (MrvMeshTriangle triangle in triangles)
            {
                for (int i = 0; i < 3; i++)
                {
                    XYZ vertex = triangle.GetVertex(i);
                    // Each lookup scans all nodes found so far, comparing with Revit's
                    // IsAlmostEqualTo tolerance in feet before scaling. Example: triangles (A,B,C)
                    // and (B,D,C) sharing an edge give nodes A,B,C,D and corners 0,1,2,1,3,2.
                    int node = nodes.FindIndex(n => n.IsAlmostEqualTo(vertex));
                    if (node < 0)
                    {
                        node = nodes.Count;
                        nodes.Add(vertex);
                    }
                    corners.Add(node);
                }
            }
            gmModel.nNodes = nodes.Count;
            // AllocHGlobal memory is not freed by the garbage collector; the returned CGmModel
            // holds the only pointers to both blocks, so whoever receives it owns them.
            gmModel.nodes = (CGmPoint*)System.Runtime.InteropServices.Marshal.AllocHGlobal(nodes.Count * sizeof(CGmPoint));
            for (int i = 0; i < nodes.Count; i++)
            {
                gmModel.nodes[i].x = nodes[i].X * m_FT_TO_MM;
                gmModel.nodes[i].y = nodes[i].Y * m_FT_TO_MM;
                gmModel.nodes[i].z = nodes[i].Z * m_FT_TO_MM;
            }
            gmModel.nTriangles = triangles.Count;
            // Three ints per triangle, so corners.Count equals 3 × nTriangles; triangle k uses
            // entries 3k to 3k+2, each an index into nodes.
            gmModel.triangles = (int*)System.Runtime.InteropServices.Marshal.AllocHGlobal(corners.Count * sizeof(int));
            for (int i = 0; i < corners.Count; i++)
                gmModel.triangles[i] = corners[i];
            return gmModel;
        }

        private List<MrvMeshTriangle> TrianglesFromFace(Face face)
        {
            List<MrvMeshTriangle> triangles = new List<MrvMeshTriangle>();
            // Vertices are copied per triangle, so a vertex shared inside one face is stored once
            // for each triangle that uses it and merged only later by the node search.
            Mesh mesh = face.Triangulate();
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MrvMeshTriangle triangle = new MrvMeshTriangle();
                for (int j = 0; j < 3; j++)
                    triangle.SetVertex(j, mesh.get_Triangle(i).get_Vertex(j));
                triangles.Add(triangle);
            }
            return triangles;
        }

        private void GeomObjectFromFamilyInstance()
        {
            Options geomOptions = null;
            GeometryElement geomElem = null;
            geomOptions = m_application.Create.NewGeometryOptions();
            // Fine detail asks Revit for its most detailed geometry representation of the element.
            geomOptions.DetailLevel = ViewDetailLevel.Fine;
            // if computed reference is not set, we cannot retrieve face center!!
            geomOptions.ComputeReferences = true;
            geomElem = m_familyInstance.get_Geometry(geomOptions);
            PrimitivesFromGeomObject(geomElem); // the geometry element is iterable list of the geometry primitives
        }

        private void PrimitivesFromGeomObject(IEnumerable<GeometryObject> geomObjects)
        {
            foreach (GeometryObject obj in geomObjects)  // iterate geometry elements
            {
                string geomType = null;
                geomType = obj.GetType().Name;
                // The branch is chosen by type name. For GeometryInstance, "Instance" sits at
                // index 8, so > 0 matches; for Solid, "Solid" is at index 0. Any other object,
                // such as a curve or point, falls through and is dropped.
                if (geomType.IndexOf("Instance") > 0)
                {
                    GeometryInstance inst = (GeometryInstance)obj;
                    GeomObjectFromGeomInstance(obj);
                }
                // for transform to our canonical solid cube iterate Solid and Face object iterator etc...
                else if (geomType.IndexOf("Solid") == 0)
                {
                    Solid solid = null;
                    solid = (Solid)obj;
                    m_allSolids.Add(solid);

                }
            }
        }
        private void GeomObjectFromGeomInstance(GeometryObject geomObject)
        {
            // access symbol geometry, from observation: there is only one symdol geometry solid for our elements
            GeometryElement geomElement = null;
            geomElement = null;
            GeometryInstance geomInstance = null;
            geomInstance = (GeometryInstance)geomObject;
            // SymbolGeometry is read instead of the transformed instance geometry, so no placement
            // transform is applied. Feeding it back to PrimitivesFromGeomObject lets nested
            // instances recurse the same way.
            geomElement = geomInstance.SymbolGeometry;
            PrimitivesFromGeomObject(geomElement);
        }
        private void FacesFromSolid(Solid solid)
        {
            for (int i = 0; i < solid.Faces.Size; ++i)
            {
                Face face = null;
                face = solid.Faces[i];
                // A face goes to the curved list when it is periodic in either surface parameter,
                // as a cylinder is around its axis. A face that is curved but not periodic in
                // either direction lands in the planar list and is not refined.
                if (face.get_IsCyclic(0) || face.get_IsCyclic(1))
                    m_curvedFaces.Add(face);
                else
                    m_planarFaces.Add(face);
            }
        }

        // Devide one traingle in four new ones 
        private List<MrvMeshTriangle> TriangleOneToFour(MrvMeshTriangle mrvMeshTriangle)
        {

            // Produces three corner triangles and one middle triangle, each a quarter of the
            // original area, all wound in the input's corner order. Example: corners
            // (0,0,0),(2,0,0),(0,2,0) give midpoints point12 (1,0,0), point23 (1,1,0) and point31
            // (0,1,0).
            MrvMeshTriangle mrvNewMeshTriangle = null;
            List<MrvMeshTriangle> triangles = null;
            XYZ point1 = null;
           XYZ point2 = null;
           XYZ point3 = null;
           XYZ point12 = null;
           XYZ point23 = null;
           XYZ point31 = null;

            triangles = new List<MrvMeshTriangle>();
            // Get points of the mesh triangle
            point1 = new XYZ();
            point1 =  mrvMeshTriangle.GetVertex(0);

            point2 = new XYZ();
            point2 = mrvMeshTriangle.GetVertex(1);

            point3 = new XYZ();
            point3 = mrvMeshTriangle.GetVertex(2);

            // Find middle points
            point12 = new XYZ();
            point12 = MidPoint(point1, point2);

            point23 = new XYZ();
            // point23 is the midpoint of vertices 2 and 3, and point31 is that of 3 and 1; the four
            // triangles below depend on that use.
            point23 = MidPoint(point2, point3);

            point31 = new XYZ();
            point31 = MidPoint(point3, point1);
            // Set triangle 1
            mrvNewMeshTriangle = new MrvMeshTriangle();
            mrvNewMeshTriangle.SetVertex(0, point1);
            mrvNewMeshTriangle.SetVertex(1, point12);
            mrvNewMeshTriangle.SetVertex(2, point31);

            triangles.Add(mrvNewMeshTriangle);

            // Set triangle 2
            mrvNewMeshTriangle = new MrvMeshTriangle();
            mrvNewMeshTriangle.SetVertex(0, point12);
            mrvNewMeshTriangle.SetVertex(1, point2);
            mrvNewMeshTriangle.SetVertex(2, point23);
            triangles.Add(mrvNewMeshTriangle);

            // Set triangle 3
            mrvNewMeshTriangle = new MrvMeshTriangle();
            mrvNewMeshTriangle.SetVertex(0, point31);
            mrvNewMeshTriangle.SetVertex(1, point23);
            mrvNewMeshTriangle.SetVertex(2, point3);
            triangles.Add(mrvNewMeshTriangle);

            // Set triangle 4
            mrvNewMeshTriangle = new MrvMeshTriangle();
            mrvNewMeshTriangle.SetVertex(0, point12);
            mrvNewMeshTriangle.SetVertex(1, point23);
            mrvNewMeshTriangle.SetVertex(2, point31);
            triangles.Add(mrvNewMeshTriangle);
            return triangles;
        }   // end TriangleOneToFour

        // Find mid point between to points
        private XYZ MidPoint(XYZ pt0, XYZ pt1)
        {
            XYZ dif = null;
            XYZ midPt = null;
            dif = new XYZ();
            dif = pt1.Subtract(pt0);
            dif = dif.Divide(2.0);
            midPt = new XYZ();
            // Computes pt0 + (pt1 − pt0)/2; for (0,0,0) and (2,4,0) the result is (1,2,0).
            midPt = pt0.Add(dif);
            return midPt;
        }   // End midpoint

        // Project point to face if the distance is closer than the accepted distance
        private XYZ ProjectToFace(Face face, XYZ pt)
        {
            IntersectionResult intersectRes;
            XYZ ptin = null;
            intersectRes = null;
            // Every fallback path returns this copy, so the caller always gets a non-null point.
            ptin = new XYZ(pt.X, pt.Y, pt.Z);
            try
            {
                // project center
                intersectRes = new IntersectionResult();
                intersectRes = face.Project(pt);
                if (intersectRes != null && intersectRes.XYZPoint != null)
                {
                    // The distance is in Revit's feet, about 12.2 mm at 304.8 mm per foot; a point
                    // farther than that from the face keeps its position.
                    const double acceptedDistance = 0.04;
                    if (intersectRes.Distance < acceptedDistance)
                    {
                        XYZ projectedPoint = intersectRes.XYZPoint;
                        return projectedPoint;
                    }
                    else
                    {
                        XYZ originalPoint = ptin;
                        return originalPoint;
                    }
                }
                else
                {
                    XYZ originalPoint = ptin;
                    return originalPoint;
                }
            }
            catch (System.Exception e)
            {
                // An exception from Face.Project is written to the journal and the point is
                // returned unprojected, so one failing face does not stop the mesh being built.
                m_application.WriteJournalComment("CElementToGmModel::ProjectToFace exception:\n" + e.ToString(), false);
                XYZ originalPoint = ptin;
                return originalPoint;
            }

        }	// end ProjectToFace

    }   //  EOF ~CElementToGmModel
}   //  EOF namespace CommonUtils
