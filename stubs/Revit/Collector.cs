// Stand-in for the Revit API: element collectors and filters over a document's elements.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document m_document;
        private readonly List<ElementFilter> m_filters = new List<ElementFilter>();

        public FilteredElementCollector(Document document) { m_document = document; }

        public FilteredElementCollector WherePasses(ElementFilter filter) { m_filters.Add(filter); return this; }
        public FilteredElementCollector OfClass(Type type) { return WherePasses(new ElementClassFilter(type)); }
        public FilteredElementCollector OfCategory(BuiltInCategory category) { return WherePasses(new ElementCategoryFilter(category)); }
        public FilteredElementCollector WhereElementIsElementType() { return WherePasses(new ElementIsElementTypeFilter(false)); }

        // A document's own family is not one of its elements here, as in Revit's collectors
        private IEnumerable<Element> passing()
        {
            // With no filter applied this yields every element of the document, while Revit's
            // collectors throw when read or iterated before any filter is applied.
            return m_document.elements.Where(e => e != m_document.OwnerFamily && m_filters.All(f => f.passes(e))).ToList();
        }

        public IList<Element> ToElements() { return passing().ToList(); }
        public FilteredElementIterator GetElementIterator() { return new FilteredElementIterator(passing().ToList()); }
        public IEnumerator<Element> GetEnumerator() { return passing().GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class FilteredElementIterator : IEnumerator<Element>
    {
        private readonly List<Element> m_elements;
        private int m_index = -1;

        internal FilteredElementIterator(List<Element> elements) { m_elements = elements; }

        public bool MoveNext() { return ++m_index < m_elements.Count; }
        public void Reset() { m_index = -1; }
        public Element Current { get { return m_elements[m_index]; } }
        object System.Collections.IEnumerator.Current { get { return Current; } }
        public void Dispose() { }
    }

    public abstract class ElementFilter
    {
        internal abstract bool passes(Element element);
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type m_type;

        /// <summary>
        /// Any type is accepted here and matched with IsInstanceOfType, while Revit's
        /// ElementClassFilter rejects a type that is not an Element subclass, along with some
        /// API-only Element subclasses.
        /// </summary>
        public ElementClassFilter(Type type) { m_type = type; }

        internal override bool passes(Element element) { return m_type.IsInstanceOfType(element); }
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly int m_category;

        public ElementCategoryFilter(BuiltInCategory category) { m_category = (int)category; }

        internal override bool passes(Element element)
        {
            Category c = element.Category;
            return c != null && c.Id.IntegerValue == m_category;
        }
    }

    public class ElementIsElementTypeFilter : ElementFilter
    {
        private readonly bool m_inverted;

        public ElementIsElementTypeFilter(bool inverted) { m_inverted = inverted; }

        internal override bool passes(Element element) { return element is ElementType != m_inverted; }
    }

    public class LogicalAndFilter : ElementFilter
    {
        private readonly ElementFilter m_first, m_second;

        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2) { m_first = filter1; m_second = filter2; }

        internal override bool passes(Element element) { return m_first.passes(element) && m_second.passes(element); }
    }
}
