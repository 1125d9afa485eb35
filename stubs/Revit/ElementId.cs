// Stand-in for the Revit API: element ids.
using System;

namespace Autodesk.Revit.DB
{
    public class ElementId : IComparable<ElementId>
    {
        private readonly int m_value;

        public ElementId(int id) { m_value = id; }

        public static ElementId InvalidElementId { get { return new ElementId(-1); } }
        public int IntegerValue { get { return m_value; } }

        public int CompareTo(ElementId other) { return m_value.CompareTo(other.m_value); }
        public override bool Equals(object obj) { ElementId o = obj as ElementId; return o != null && o.m_value == m_value; }
        public override int GetHashCode() { return m_value; }
        public override string ToString() { return m_value.ToString(); }

        public static bool operator ==(ElementId a, ElementId b)
        {
            if (ReferenceEquals(a, null)) return ReferenceEquals(b, null);
            return a.Equals(b);
        }
        public static bool operator !=(ElementId a, ElementId b) { return !(a == b); }
    }
}
