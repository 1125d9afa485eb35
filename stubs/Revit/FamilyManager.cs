// Stand-in for the Revit API: the family manager of a family document (family parameters, types,
// their values and formulas, and the element parameters they drive).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class FamilyManager
    {
        private readonly Document m_document;
        internal readonly List<FamilyParameter> m_parameters = new List<FamilyParameter>();
        internal readonly List<FamilyType> m_types = new List<FamilyType>();
        internal FamilyType m_currentType;

        internal FamilyManager(Document document) { m_document = document; }

        public FamilyParameterSet Parameters { get { return new FamilyParameterSet(m_parameters); } }

        public FamilyType CurrentType
        {
            get { return m_currentType; }
            set
            {
                FamilyType old = m_currentType;
                m_currentType = value;
                m_document.changed(() => m_currentType = old);
                foreach (FamilyParameter p in m_parameters)
                    drive(p);
            }
        }

        public FamilyParameter get_Parameter(string name) { return m_parameters.FirstOrDefault(p => p.Definition.Name == name); }

        public FamilyType NewType(string typeName)
        {
            if (m_types.Any(t => t.Name == typeName))
                throw new Exceptions.ArgumentException("A type named " + typeName + " already exists.");
            FamilyType type = new FamilyType(this, typeName);
            if (m_currentType != null)
            {
                foreach (KeyValuePair<FamilyParameter, object> v in m_currentType.m_values)
                    type.m_values[v.Key] = v.Value;
            }
            m_types.Add(type);
            m_document.changed(() => m_types.Remove(type));
            CurrentType = type;
            return type;
        }

        public FamilyParameter AddParameter(string parameterName, BuiltInParameterGroup parameterGroup, ParameterType parameterType, bool isInstance)
        {
            if (get_Parameter(parameterName) != null)
                throw new Exceptions.ArgumentException("A parameter named " + parameterName + " already exists.");
            return add(new FamilyParameter(new InternalDefinition(parameterName, parameterType, parameterGroup, BuiltInParameter.INVALID), isInstance, false, Guid.Empty));
        }

        public void RemoveParameter(FamilyParameter familyParameter)
        {
            int index = m_parameters.IndexOf(familyParameter);
            if (index < 0)
                throw new Exceptions.ArgumentException("The parameter is not in this family.");
            m_parameters.RemoveAt(index);
            m_document.changed(() => m_parameters.Insert(index, familyParameter));
        }

        public void RenameParameter(FamilyParameter familyParameter, string name)
        {
            if (get_Parameter(name) != null)
                throw new Exceptions.ArgumentException("A parameter named " + name + " already exists.");
            string old = familyParameter.Definition.Name;
            familyParameter.Definition.Name = name;
            m_document.changed(() => familyParameter.Definition.Name = old);
        }

        public void Set(FamilyParameter familyParameter, double value) { set(familyParameter, StorageType.Double, value); }
        public void Set(FamilyParameter familyParameter, int value) { set(familyParameter, StorageType.Integer, value); }
        public void Set(FamilyParameter familyParameter, string value) { set(familyParameter, StorageType.String, value); }

        public void SetFormula(FamilyParameter familyParameter, string formula)
        {
            string old = familyParameter.Formula;
            // The formula is stored as given and is neither checked nor evaluated, so the types'
            // values and the element parameters the family parameter drives stay as they were.
            // Revit instead rejects an invalid formula with an ArgumentException and computes the
            // parameter's value from the formula in each type.
            familyParameter.m_formula = string.IsNullOrEmpty(formula) ? null : formula;
            m_document.changed(() => familyParameter.m_formula = old);
        }

        public void AssociateElementParameterToFamilyParameter(Parameter elementParameter, FamilyParameter familyParameter)
        {
            FamilyParameter old = GetAssociatedFamilyParameter(elementParameter);
            if (old != null)
                old.m_associated.Remove(elementParameter);
            if (familyParameter != null)
            {
                if (Parameter.storageOf(familyParameter.Definition.ParameterType) != elementParameter.StorageType)
                    throw new Exceptions.ArgumentException("The parameters are of different types.");
                familyParameter.m_associated.Add(elementParameter);
                drive(familyParameter);
            }
            m_document.changed(() =>
            {
                if (familyParameter != null) familyParameter.m_associated.Remove(elementParameter);
                if (old != null) old.m_associated.Add(elementParameter);
            });
        }

        public FamilyParameter GetAssociatedFamilyParameter(Parameter elementParameter)
        {
            return m_parameters.FirstOrDefault(p => p.m_associated.Contains(elementParameter));
        }

        //==================================================================
        // Stand-in internals
        //==================================================================

        internal FamilyParameter add(FamilyParameter parameter)
        {
            m_parameters.Add(parameter);
            m_document.changed(() => m_parameters.Remove(parameter));
            return parameter;
        }

        private FamilyType currentType()
        {
            if (m_currentType == null)
                throw new Exceptions.InvalidOperationException("The family has no current type.");
            return m_currentType;
        }

        private void set(FamilyParameter parameter, StorageType storageType, object value)
        {
            FamilyType type = currentType();
            if (parameter.StorageType != storageType)
                throw new Exceptions.ArgumentException("The value does not fit the storage type of " + parameter.Definition.Name + ".");
            if (parameter.IsDeterminedByFormula)
                throw new Exceptions.InvalidOperationException("The value of " + parameter.Definition.Name + " comes from a formula.");
            object old;
            bool had = type.m_values.TryGetValue(parameter, out old);
            type.m_values[parameter] = value;
            m_document.changed(() => { if (had) type.m_values[parameter] = old; else type.m_values.Remove(parameter); });
            drive(parameter);
        }

        // Element parameters associated with a family parameter take its value in the current type
        private void drive(FamilyParameter parameter)
        {
            object value;
            if (m_currentType == null || !m_currentType.m_values.TryGetValue(parameter, out value))
                return;
            foreach (Parameter p in parameter.m_associated)
                p.setValue(p.StorageType, value);
        }
    }

    public class FamilyParameter
    {
        internal string m_formula;
        internal readonly List<Parameter> m_associated = new List<Parameter>();

        internal FamilyParameter(InternalDefinition definition, bool isInstance, bool isShared, Guid guid)
        {
            Definition = definition;
            IsInstance = isInstance;
            IsShared = isShared;
            GUID = guid;
        }

        public InternalDefinition Definition { get; private set; }
        public bool IsInstance { get; internal set; }
        public bool IsShared { get; private set; }
        public Guid GUID { get; private set; }
        public bool IsReadOnly { get { return false; } }
        public StorageType StorageType { get { return Parameter.storageOf(Definition.ParameterType); } }
        public string Formula { get { return m_formula; } }
        public bool IsDeterminedByFormula { get { return m_formula != null; } }
        public ParameterSet AssociatedParameters
        {
            get
            {
                ParameterSet set = new ParameterSet();
                foreach (Parameter p in m_associated)
                    set.Insert(p);
                return set;
            }
        }

        // The parameter an element of a loaded family gets for this one, valued from the type
        internal Parameter newParameter(Element element, FamilyType type)
        {
            object value;
            if (type == null || !type.m_values.TryGetValue(this, out value))
                value = null;
            return new Parameter(element, Definition, StorageType, IsShared, IsDeterminedByFormula, value) { m_guid = GUID };
        }
    }

    public class FamilyType
    {
        private readonly FamilyManager m_manager;
        internal readonly Dictionary<FamilyParameter, object> m_values = new Dictionary<FamilyParameter, object>();

        internal FamilyType(FamilyManager manager, string name) { m_manager = manager; Name = name; }

        public string Name { get; internal set; }

        public bool HasValue(FamilyParameter familyParameter) { return m_values.ContainsKey(familyParameter); }

        public double? AsDouble(FamilyParameter familyParameter) { return value<double>(familyParameter, StorageType.Double); }
        public int? AsInteger(FamilyParameter familyParameter) { return value<int>(familyParameter, StorageType.Integer); }

        public string AsString(FamilyParameter familyParameter)
        {
            object v;
            return familyParameter.StorageType == StorageType.String && m_values.TryGetValue(familyParameter, out v) ? (string)v : null;
        }

        private T? value<T>(FamilyParameter familyParameter, StorageType storageType) where T : struct
        {
            object v;
            if (familyParameter.StorageType != storageType)
                return null;
            return m_values.TryGetValue(familyParameter, out v) ? (T)v : default(T);
        }
    }

    public class FamilyParameterSet : IEnumerable<FamilyParameter>
    {
        private readonly List<FamilyParameter> m_items;

        internal FamilyParameterSet(IEnumerable<FamilyParameter> items) { m_items = items.ToList(); }

        public IEnumerator<FamilyParameter> GetEnumerator() { return m_items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
