// Stand-in for the Revit API: sketch planes, model and detail curves, extrusions, and moving or
// turning elements. Curves are kept with their element and written to the family file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Autodesk.Revit.DB
{
    public partial class SketchPlane : Element
    {
        internal Plane m_plane;

        public Plane Plane { get { return m_plane; } }

        public static SketchPlane Create(Document document, Plane plane)
        {
            return document.addElement(new SketchPlane { m_plane = plane });
        }

        // Whether the curve lies in the plane (checked at its ends and three points between)
        internal bool holds(Curve curve)
        {
            if (!curve.IsBound)
                return false;
            for (int i = 0; i <= 4; i++)
            {
                if (Math.Abs(curve.Evaluate(i / 4.0, true).Subtract(m_plane.Origin).DotProduct(m_plane.Normal)) > 1e-9)
                    return false;
            }
            return true;
        }

        internal override void writeAttributes(XmlWriter w)
        {
            w.WriteAttributeString("normal", FamilyFile.pointText(m_plane.Normal));
            w.WriteAttributeString("origin", FamilyFile.pointText(m_plane.Origin));
        }

        internal override void readData(XmlElement x)
        {
            m_plane = new Plane(FamilyFile.point(x.GetAttribute("normal")), FamilyFile.point(x.GetAttribute("origin")));
        }
    }

    public partial class CurveElement : Element
    {
        internal Curve m_curve;

        public Curve GeometryCurve { get { m_curve.Reference = new Reference(this); return m_curve; } }

        internal override void transform(Transform transform)
        {
            Curve old = m_curve;
            m_curve = m_curve.CreateTransformed(transform);
            changed(() => m_curve = old);
        }

        internal override void writeData(XmlWriter w) { Sketches.writeCurve(w, m_curve); }
        internal override void readData(XmlElement x) { m_curve = Sketches.readCurve((XmlElement)x.SelectSingleNode("Line|Arc|Ellipse")); }
    }

    public partial class ModelCurve : CurveElement
    {
    }

    public partial class DetailCurve : CurveElement
    {
    }

    public partial class DetailLine : DetailCurve
    {
    }

    public class ModelCurveArray : IEnumerable
    {
        /// <summary>
        /// Only Size, Append and enumeration exist in this stub. Revit's ModelCurveArray also
        /// offers indexed access, Insert, Clear and IsEmpty.
        /// </summary>
        private readonly List<ModelCurve> m_items = new List<ModelCurve>();

        public int Size { get { return m_items.Count; } }
        public void Append(ModelCurve item) { m_items.Add(item); }
        public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
    }

    public class DetailCurveArray : IEnumerable
    {
        /// <summary>
        /// As with ModelCurveArray, this stub lacks the indexed access, Insert, Clear and IsEmpty
        /// of Revit's DetailCurveArray.
        /// </summary>
        private readonly List<DetailCurve> m_items = new List<DetailCurve>();

        public int Size { get { return m_items.Count; } }
        public void Append(DetailCurve item) { m_items.Add(item); }
        public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
    }

    // A solid (or void) made by pushing closed profile loops out of their sketch plane from StartOffset to EndOffset
    public partial class Extrusion : Element
    {
        internal readonly List<List<Curve>> m_profile = new List<List<Curve>>();
        internal bool m_isSolid;
        internal string m_subcategory;


        public double EndOffset
        {
            get { return get_Parameter(BuiltInParameter.EXTRUSION_END_PARAM).AsDouble(); }
            set { get_Parameter(BuiltInParameter.EXTRUSION_END_PARAM).Set(value); }
        }

        public Category Subcategory
        {
            get { return m_subcategory == null ? null : m_document.OwnerFamily.FamilyCategory.SubCategories[m_subcategory]; }
            set
            {
                if (value != null && value.Parent != m_document.OwnerFamily.FamilyCategory)
                    throw new Exceptions.ArgumentException("The subcategory is not one of the family's category.");
                string old = m_subcategory;
                m_subcategory = value == null ? null : value.Name;
                changed(() => m_subcategory = old);
            }
        }

        internal override void writeAttributes(XmlWriter w)
        {
            w.WriteAttributeString("solid", m_isSolid ? "1" : "0");
            if (m_subcategory != null)
                w.WriteAttributeString("subcategory", m_subcategory);
        }

        internal override void writeData(XmlWriter w) { Sketches.writeLoops(w, m_profile); }

        internal override void readData(XmlElement x)
        {
            m_isSolid = x.GetAttribute("solid") == "1";
            m_subcategory = x.HasAttribute("subcategory") ? x.GetAttribute("subcategory") : null;
            m_profile.AddRange(Sketches.readLoops(x));
        }
    }

    public static class ElementTransformUtils
    {
        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
        {
            element(document, elementId).transform(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
        }

        public static void MoveElement(Document document, ElementId elementId, XYZ translation)
        {
            element(document, elementId).transform(Transform.CreateTranslation(translation));
        }

        private static Element element(Document document, ElementId elementId)
        {
            Element e = document.GetElement(elementId);
            if (e == null)
                throw new Exceptions.ArgumentException("The element does not exist in the document.");
            return e;
        }
    }

    public partial class Element
    {
        // Moves the element's geometry (ElementTransformUtils)
        internal virtual void transform(Transform transform)
        {
            // In this stub, any element class that does not override this method throws when it is
            // moved or rotated. Revit moves and rotates most kinds of element.
            throw new Exceptions.InvalidOperationException("The element cannot be moved.");
        }
    }

    public partial class FamilyInstance
    {
        internal override void transform(Transform transform)
        {
            Transform old = m_transform;
            m_transform = transform.Multiply(m_transform);
            changed(() => m_transform = old);
        }
    }

    // Curve loops: the checks Revit makes on sketches, and their family-file records
    internal static class Sketches
    {
        // Each curve starts where the one before ends, and the last ends where the first starts
        internal static bool isClosed(IEnumerable<Curve> loop)
        {
            List<Curve> curves = loop.ToList();
            if (curves.Count == 0 || curves.Any(c => !c.IsBound))
                return false;
            for (int i = 0; i < curves.Count; i++)
            {
                if (!curves[i].GetEndPoint(1).IsAlmostEqualTo(curves[(i + 1) % curves.Count].GetEndPoint(0)))
                    return false;
            }
            return true;
        }

        internal static void writeCurve(XmlWriter w, Curve curve)
        {
            Line line = curve as Line;
            if (line != null)
            {
                w.WriteStartElement("Line");
                w.WriteAttributeString("start", FamilyFile.pointText(line.GetEndPoint(0)));
                w.WriteAttributeString("end", FamilyFile.pointText(line.GetEndPoint(1)));
                w.WriteEndElement();
                return;
            }
            Arc arc = curve as Arc;
            Ellipse ellipse = curve as Ellipse;
            w.WriteStartElement(arc != null ? "Arc" : "Ellipse");
            w.WriteAttributeString("center", FamilyFile.pointText(arc != null ? arc.Center : ellipse.Center));
            w.WriteAttributeString("x", FamilyFile.pointText(arc != null ? arc.XDirection : ellipse.XDirection));
            w.WriteAttributeString("y", FamilyFile.pointText(arc != null ? arc.YDirection : ellipse.YDirection));
            w.WriteAttributeString("rx", FamilyFile.valueText(arc != null ? arc.Radius : ellipse.RadiusX));
            w.WriteAttributeString("ry", FamilyFile.valueText(arc != null ? arc.Radius : ellipse.RadiusY));
            w.WriteAttributeString("start", FamilyFile.valueText(curve.StartParameter));
            w.WriteAttributeString("end", FamilyFile.valueText(curve.EndParameter));
            w.WriteEndElement();
        }

        internal static Curve readCurve(XmlElement x)
        {
            if (x.Name == "Line")
                return Line.CreateBound(FamilyFile.point(x.GetAttribute("start")), FamilyFile.point(x.GetAttribute("end")));
            XYZ center = FamilyFile.point(x.GetAttribute("center")), xAxis = FamilyFile.point(x.GetAttribute("x")), yAxis = FamilyFile.point(x.GetAttribute("y"));
            double rx = FamilyFile.number(x, "rx"), ry = FamilyFile.number(x, "ry"), start = FamilyFile.number(x, "start"), end = FamilyFile.number(x, "end");
            if (x.Name == "Arc")
                return Arc.Create(center, rx, start, end, xAxis, yAxis);
            return Ellipse.Create(center, rx, ry, xAxis, yAxis, start, end);
        }

        internal static void writeLoops(XmlWriter w, List<List<Curve>> loops)
        {
            foreach (List<Curve> loop in loops)
            {
                w.WriteStartElement("Loop");
                foreach (Curve c in loop)
                    writeCurve(w, c);
                w.WriteEndElement();
            }
        }

        internal static IEnumerable<List<Curve>> readLoops(XmlElement x)
        {
            return x.SelectNodes("Loop").Cast<XmlElement>().Select(l => l.ChildNodes.OfType<XmlElement>().Select(readCurve).ToList()).ToList();
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class FamilyItemFactory
    {
        public ModelCurveArray NewModelCurveArray(CurveArray geometryCurveArray, SketchPlane sketchPlane)
        {
            ModelCurveArray result = new ModelCurveArray();
            foreach (Curve c in geometryCurveArray)
            {
                if (!sketchPlane.holds(c))
                    throw new Exceptions.ArgumentException("The curve does not lie in the sketch plane.");
                result.Append(m_document.addElement(new ModelCurve { m_curve = c, m_category = BuiltInCategory.OST_Lines }));
            }
            return result;
        }

        // The profile's loops must be closed and lie in the sketch plane; the extrusion runs from 0 to end
        public Extrusion NewExtrusion(bool isSolid, CurveArrArray profile, SketchPlane sketchPlane, double end)
        {
            List<List<Curve>> loops = profile.Cast<CurveArray>().Select(a => a.Cast<Curve>().ToList()).ToList();
            if (loops.Count == 0 || loops.Any(l => !Sketches.isClosed(l) || l.Any(c => !sketchPlane.holds(c))))
                throw new Exceptions.ArgumentException("The profile is not made of closed loops in the sketch plane.");
            Extrusion extrusion = new Extrusion { m_isSolid = isSolid, m_category = m_document.OwnerFamily.m_familyCategory };
            extrusion.m_profile.AddRange(loops);
            m_document.addElement(extrusion);
            extrusion.addBuiltIn(BuiltInParameter.EXTRUSION_START_PARAM, StorageType.Double, 0.0);
            extrusion.addBuiltIn(BuiltInParameter.EXTRUSION_END_PARAM, StorageType.Double, end);
            return extrusion;
        }

        public DetailCurveArray NewDetailCurveArray(View view, CurveArray geometryCurveArray)
        {
            DetailCurveArray result = new DetailCurveArray();
            foreach (Curve c in geometryCurveArray)
                result.Append(NewDetailCurve(view, c));
            return result;
        }

        // A line gives a DetailLine; every detail curve can be marked as a boundary
        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            if (view == null)
                throw new Exceptions.ArgumentException("The view is null.");
            if (!geometryCurve.IsBound)
                throw new Exceptions.ArgumentException("The curve is unbound.");
            DetailCurve curve = geometryCurve is Line ? new DetailLine() : new DetailCurve();
            curve.m_curve = geometryCurve;
            curve.m_category = BuiltInCategory.OST_Lines;
            m_document.addElement(curve);
            curve.addBuiltIn(BuiltInParameter.CURVE_IS_BOUNDARY, StorageType.Integer, 0);
            return curve;
        }
    }
}
