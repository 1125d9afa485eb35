// Stand-in for the Revit API: text (labels and text notes) and their types, and filled regions.
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Autodesk.Revit.DB
{
    // A text element (a label in an annotation family, or a text note) placed at Coord along its base and up directions
    public partial class TextElement : Element
    {
        internal string m_text = "";
        internal XYZ m_coord = XYZ.Zero, m_baseDirection = XYZ.BasisX, m_upDirection = XYZ.BasisY;
        internal double m_width;

        public XYZ Coord { get { return m_coord; } }
        public XYZ BaseDirection { get { return m_baseDirection; } }
        public TextElementType Symbol { get { return (TextElementType)m_document.GetElement(m_typeId); } }

        public string Text
        {
            get { return m_text; }
            set
            {
                string old = m_text;
                m_text = value;
                changed(() => m_text = old);
            }
        }

        public double Width
        {
            get { return m_width; }
            // Any width is stored here, while Revit's TextElement.Width setter rejects a width
            // outside the element's allowed minimum and maximum.
            set
            {
                double old = m_width;
                m_width = value;
                changed(() => m_width = old);
            }
        }

        internal override void transform(Transform transform)
        {
            XYZ coord = m_coord, baseDirection = m_baseDirection, upDirection = m_upDirection;
            m_coord = transform.OfPoint(coord);
            m_baseDirection = transform.OfVector(baseDirection);
            m_upDirection = transform.OfVector(upDirection);
            changed(() => { m_coord = coord; m_baseDirection = baseDirection; m_upDirection = upDirection; });
        }

        internal override void writeAttributes(XmlWriter w)
        {
            w.WriteAttributeString("text", m_text);
            w.WriteAttributeString("coord", FamilyFile.pointText(m_coord));
            w.WriteAttributeString("base", FamilyFile.pointText(m_baseDirection));
            w.WriteAttributeString("up", FamilyFile.pointText(m_upDirection));
            w.WriteAttributeString("width", FamilyFile.valueText(m_width));
        }

        internal override void readData(XmlElement x)
        {
            m_text = x.GetAttribute("text");
            if (x.HasAttribute("coord")) m_coord = FamilyFile.point(x.GetAttribute("coord"));
            if (x.HasAttribute("base")) m_baseDirection = FamilyFile.point(x.GetAttribute("base"));
            if (x.HasAttribute("up")) m_upDirection = FamilyFile.point(x.GetAttribute("up"));
            if (x.HasAttribute("width")) m_width = FamilyFile.number(x, "width");
        }
    }

    public partial class TextNote : TextElement
    {
        public TextNoteType TextNoteType
        {
            get { return (TextNoteType)m_document.GetElement(m_typeId); }
            set { ChangeTypeId(value.Id); }
        }
    }

    public partial class TextElementType : ElementType
    {
    }

    public partial class TextNoteType : TextElementType
    {
    }

    public partial class FilledRegionType : ElementType
    {
    }

    // A region of a view filled with its type's pattern, bounded by closed curve loops
    public partial class FilledRegion : Element
    {
        internal readonly List<List<Curve>> m_boundaries = new List<List<Curve>>();
        internal ElementId m_viewId = ElementId.InvalidElementId;

        public ElementId OwnerViewId { get { return m_viewId; } }

        public static FilledRegion Create(Document document, ElementId typeId, ElementId viewId, IList<CurveLoop> boundaries)
        {
            if (!(document.GetElement(typeId) is FilledRegionType))
                throw new Exceptions.ArgumentException("The type is not a filled region type.");
            if (!(document.GetElement(viewId) is View))
                throw new Exceptions.ArgumentException("The view does not exist in the document.");
            if (boundaries.Count == 0 || boundaries.Any(l => !Sketches.isClosed(l)))
                throw new Exceptions.ArgumentException("The boundaries are not closed loops.");
            FilledRegion region = new FilledRegion { m_typeId = typeId, m_viewId = viewId, m_category = BuiltInCategory.OST_FilledRegion };
            region.m_boundaries.AddRange(boundaries.Select(l => l.ToList()));
            return document.addElement(region);
        }

        public IList<CurveLoop> GetBoundaries() { return m_boundaries.Select(CurveLoop.Create).ToList(); }

        internal override void writeAttributes(XmlWriter w) { w.WriteAttributeString("view", m_viewId.ToString()); }
        internal override void writeData(XmlWriter w) { Sketches.writeLoops(w, m_boundaries); }

        internal override void readData(XmlElement x)
        {
            m_viewId = new ElementId(int.Parse(x.GetAttribute("view")));
            m_boundaries.AddRange(Sketches.readLoops(x));
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class FamilyItemFactory
    {
        // A note of the document's first text note type; lineWidth is the width the text wraps at
        public TextNote NewTextNote(View view, XYZ origin, XYZ baseVec, XYZ upVec, double lineWidth, TextAlignFlags textAlign, string text)
        {
            if (view == null)
                throw new Exceptions.ArgumentException("The view is null.");
            TextNoteType type = m_document.elements.OfType<TextNoteType>().FirstOrDefault();
            if (type == null)
                throw new Exceptions.InvalidOperationException("The document has no text note type.");
            TextNote note = new TextNote
            {
                m_text = text, m_coord = origin, m_baseDirection = baseVec.Normalize(), m_upDirection = upVec.Normalize(),
                m_width = lineWidth, m_typeId = type.Id, m_category = BuiltInCategory.OST_TextNotes
            };
            m_document.addElement(note);
            note.addBuiltIn(BuiltInParameter.TEXT_ALIGN_HORZ, StorageType.Integer,
                (int)(textAlign & (TextAlignFlags.TEF_ALIGN_LEFT | TextAlignFlags.TEF_ALIGN_RIGHT | TextAlignFlags.TEF_ALIGN_CENTER)));
            note.addBuiltIn(BuiltInParameter.TEXT_ALIGN_VERT, StorageType.Integer,
                (int)(textAlign & (TextAlignFlags.TEF_ALIGN_TOP | TextAlignFlags.TEF_ALIGN_BOTTOM | TextAlignFlags.TEF_ALIGN_MIDDLE)));
            return note;
        }
    }
}
