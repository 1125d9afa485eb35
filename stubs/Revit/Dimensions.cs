// Stand-in for the Revit API: dimension types (they come with a family document, from its file).
using System;
using System.Xml;

namespace Autodesk.Revit.DB
{
    public partial class DimensionType : ElementType
    {
        internal DimensionStyleType m_styleType;

        public DimensionStyleType StyleType { get { return m_styleType; } }

        internal override void writeAttributes(XmlWriter w) { w.WriteAttributeString("styleType", m_styleType.ToString()); }

        internal override void readData(XmlElement x)
        {
            if (x.HasAttribute("styleType"))
                m_styleType = (DimensionStyleType)Enum.Parse(typeof(DimensionStyleType), x.GetAttribute("styleType"));
        }
    }
}
