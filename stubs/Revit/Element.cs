// Stand-in for the Revit API: elements and their parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        internal Document m_document;
        internal ElementId m_id;
        internal string m_uniqueId;
        internal string m_name = "";
        internal BuiltInCategory m_category = BuiltInCategory.INVALID;
        internal ElementId m_typeId = ElementId.InvalidElementId;
        internal readonly List<Parameter> m_parameters = new List<Parameter>();

        public ElementId Id { get { return m_id; } }
        public string UniqueId { get { return m_uniqueId; } }
        public bool IsValidObject { get { return m_document != null && m_document.GetElement(m_id) == this; } }

        public virtual string Name
        {
            get { return m_name; }
            set
            {
                string old = m_name;
                m_name = value;
                changed(() => m_name = old);
            }
        }

        public virtual Category Category { get { return m_document.Settings.Categories[m_category]; } }

        public ElementId GetTypeId() { return m_typeId; }

        /// <summary>
        /// The new type id is taken without any check and true is returned, whereas Revit checks
        /// that the type fits the element and returns the id of the changed element.
        /// </summary>
        public virtual bool ChangeTypeId(ElementId typeId)
        {
            ElementId old = m_typeId;
            m_typeId = typeId;
            changed(() => m_typeId = old);
            return true;
        }

        public Parameter get_Parameter(string name)
        {
            boundParameters();
            return m_parameters.FirstOrDefault(p => p.Definition.Name == name);
        }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return m_parameters.FirstOrDefault(p => p.Id == parameterId);
        }

        public ParameterSet Parameters
        {
            get
            {
                boundParameters();
                ParameterSet set = new ParameterSet();
                foreach (Parameter p in m_parameters)
                    set.Insert(p);
                return set;
            }
        }

        //==================================================================
        // Stand-in internals
        //==================================================================

        internal void changed(Action undo)
        {
            if (m_document != null)
                m_document.changed(undo);
        }

        // An element removed with the one given (a type with its family, an instance with its type)
        internal virtual bool dependsOn(Element element) { return false; }

        // Parameters that project bindings give elements of this category
        partial void boundParameters();

        internal Parameter addBuiltIn(BuiltInParameter id, StorageType storageType, object value, bool isReadOnly = false)
        {
            return addParameter(new Parameter(this, new InternalDefinition(id.ToString(), ParameterType.Invalid, BuiltInParameterGroup.INVALID, id),
                storageType, false, isReadOnly, value));
        }

        internal Parameter addParameter(Parameter parameter)
        {
            m_parameters.Add(parameter);
            changed(() => m_parameters.Remove(parameter));
            return parameter;
        }
    }

    public partial class ElementType : Element
    {
        public virtual ElementType Duplicate(string name)
        {
            // A name already used by another type is accepted here, whereas Revit rejects a
            // duplicate type name with an exception.
            ElementType copy = (ElementType)Activator.CreateInstance(GetType(), true);
            copy.m_name = name;
            copy.m_category = m_category;
            m_document.addElement(copy);
            foreach (Parameter p in m_parameters)
                copy.addParameter(new Parameter(copy, p.Definition, p.StorageType, p.IsShared, p.IsReadOnly, p.m_value) { m_guid = p.m_guid });
            copyTo(copy);
            return copy;
        }

        // Class data a duplicate takes over
        internal virtual void copyTo(ElementType copy) { }
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }

        public ElementId ElementId { get; private set; }
    }

    public abstract class Definition
    {
        internal Definition(string name, ParameterType type, BuiltInParameterGroup group)
        {
            Name = name;
            ParameterType = type;
            ParameterGroup = group;
        }

        public string Name { get; internal set; }
        public ParameterType ParameterType { get; private set; }
        public BuiltInParameterGroup ParameterGroup { get; internal set; }
    }

    public class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, ParameterType type, BuiltInParameterGroup group, BuiltInParameter id)
            : base(name, type, group)
        {
            BuiltInParameter = id;
        }

        public BuiltInParameter BuiltInParameter { get; private set; }
    }

    public partial class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, ParameterType type, Guid guid) : base(name, type, BuiltInParameterGroup.INVALID)
        {
            GUID = guid;
            Visible = true;
        }

        public Guid GUID { get; private set; }
        public bool Visible { get; internal set; }
    }

    public partial class Parameter
    {
        internal object m_value;
        internal Guid m_guid;

        internal Parameter(Element element, Definition definition, StorageType storageType, bool isShared, bool isReadOnly, object value)
        {
            Element = element;
            Definition = definition;
            StorageType = storageType;
            IsShared = isShared;
            IsReadOnly = isReadOnly;
            m_value = value ?? defaultValue(storageType);
            ExternalDefinition external = definition as ExternalDefinition;
            if (external != null)
                m_guid = external.GUID;
        }

        public Element Element { get; private set; }
        public Definition Definition { get; private set; }
        public StorageType StorageType { get; private set; }
        public bool IsShared { get; private set; }
        public bool IsReadOnly { get; internal set; }
        public Guid GUID { get { return m_guid; } }

        public BuiltInParameter Id
        {
            get
            {
                InternalDefinition d = Definition as InternalDefinition;
                return d == null ? BuiltInParameter.INVALID : d.BuiltInParameter;
            }
        }

        public bool Set(double value) { return setValue(StorageType.Double, value); }
        public bool Set(int value) { return setValue(StorageType.Integer, value); }
        public bool Set(string value) { return setValue(StorageType.String, value); }

        public double AsDouble() { return StorageType == StorageType.Double ? (double)m_value : 0.0; }
        public int AsInteger() { return StorageType == StorageType.Integer ? (int)m_value : 0; }
        public string AsString() { return StorageType == StorageType.String ? (string)m_value : null; }

        public string AsValueString()
        {
            // A double is given as its raw number in invariant culture, so 0.5 becomes "0.5",
            // whereas Revit formats the value with the document's display units.
            if (StorageType == StorageType.Double)
                return ((double)m_value).ToString(CultureInfo.InvariantCulture);
            return m_value == null ? null : m_value.ToString();
        }

        internal bool setValue(StorageType storageType, object value)
        {
            if (IsReadOnly || storageType != StorageType)
                return false;
            object old = m_value;
            m_value = value;
            Element.changed(() => m_value = old);
            return true;
        }

        internal static object defaultValue(StorageType storageType)
        {
            switch (storageType)
            {
                case StorageType.Double: return 0.0;
                case StorageType.Integer: return 0;
                case StorageType.String: return "";
                case StorageType.ElementId: return ElementId.InvalidElementId;
            }
            return null;
        }

        internal static StorageType storageOf(ParameterType type)
        {
            switch (type)
            {
                case ParameterType.Text:
                case ParameterType.URL:
                    return StorageType.String;
                case ParameterType.Integer:
                case ParameterType.YesNo:
                    return StorageType.Integer;
                case ParameterType.Material:
                    return StorageType.ElementId;
                case ParameterType.Invalid:
                    return StorageType.None;
            }
            return StorageType.Double;
        }
    }

    public class ParameterSet : IEnumerable<Parameter>
    {
        private readonly List<Parameter> m_items = new List<Parameter>();

        public bool Insert(Parameter item)
        {
            if (m_items.Contains(item)) return false;
            m_items.Add(item);
            return true;
        }
        public IEnumerator<Parameter> GetEnumerator() { return m_items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
