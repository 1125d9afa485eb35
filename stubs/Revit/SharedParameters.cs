// Stand-in for the Revit API: shared parameters. The application reads Revit's shared-parameter text file; a
// document binds its definitions to categories, and the bound parameters then appear on the elements of those
// categories (instance binding) or on their element types (type binding).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public string SharedParametersFilename { get; set; } = "";

        // Null when the file is missing or not of the shared-parameter format; an empty file has no groups
        public DefinitionFile OpenSharedParameterFile()
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(SharedParametersFilename);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return null;
            }
            return DefinitionFile.read(lines);
        }
    }
}

namespace Autodesk.Revit.DB
{
    public class DefinitionFile
    {
        private DefinitionFile(List<DefinitionGroup> groups) { Groups = new DefinitionGroups(groups); }

        public DefinitionGroups Groups { get; private set; }

        // Tab-separated lines; "#" lines are comments and "*" lines name the columns:
        //   META     version  minversion
        //   GROUP    id  name
        //   PARAM    guid  name  datatype  datacategory  group-id  visible  [description ...]
        internal static DefinitionFile read(string[] lines)
        {
            List<DefinitionGroup> groups = new List<DefinitionGroup>();
            Dictionary<string, DefinitionGroup> byId = new Dictionary<string, DefinitionGroup>();
            foreach (string line in lines)
            {
                if (line.Trim().Length == 0 || line.StartsWith("#") || line.StartsWith("*"))
                    continue;
                string[] f = line.Split('\t');
                if (f[0] == "META")
                    continue;
                if (f[0] == "GROUP" && f.Length >= 3)
                {
                    DefinitionGroup group = new DefinitionGroup(f[2]);
                    byId[f[1]] = group;
                    groups.Add(group);
                    continue;
                }
                Guid guid;
                ParameterType type;
                DefinitionGroup owner;
                if (f[0] != "PARAM" || f.Length < 7 || !Guid.TryParse(f[1], out guid)
                    || !Enum.TryParse(f[3].Replace("_", ""), true, out type) || !byId.TryGetValue(f[5], out owner))
                    return null;
                // Only the name, data type, GUID and visible flag are read here. The data
                // category, the description and any later columns are dropped, whereas Revit's
                // external definitions also carry the description and whether the user may modify
                // the value.
                owner.m_definitions.Add(new ExternalDefinition(f[2], type, guid) { Visible = f[6] != "0" });
            }
            return new DefinitionFile(groups);
        }
    }

    public class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        private readonly List<DefinitionGroup> m_groups;

        internal DefinitionGroups(List<DefinitionGroup> groups) { m_groups = groups; }

        public IEnumerator<DefinitionGroup> GetEnumerator() { return m_groups.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class DefinitionGroup
    {
        internal readonly List<Definition> m_definitions = new List<Definition>();

        internal DefinitionGroup(string name) { Name = name; Definitions = new Definitions(m_definitions); }

        public string Name { get; private set; }
        public Definitions Definitions { get; private set; }
    }

    public class Definitions : IEnumerable<Definition>
    {
        private readonly List<Definition> m_definitions;

        internal Definitions(List<Definition> definitions) { m_definitions = definitions; }

        public IEnumerator<Definition> GetEnumerator() { return m_definitions.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class CategorySet : IEnumerable<Category>
    {
        private readonly List<Category> m_categories = new List<Category>();

        internal CategorySet() { }

        public bool Insert(Category category)
        {
            if (Contains(category))
                return false;
            m_categories.Add(category);
            return true;
        }

        public bool Contains(Category category) { return m_categories.Any(c => c.Id == category.Id); }

        public IEnumerator<Category> GetEnumerator() { return m_categories.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal CategorySet copy()
        {
            CategorySet set = new CategorySet();
            set.m_categories.AddRange(m_categories);
            return set;
        }
    }

    public abstract class Binding
    {
    }

    public abstract class ElementBinding : Binding
    {
        internal ElementBinding(CategorySet categories) { Categories = categories; }

        public CategorySet Categories { get; set; }

        // The map keeps its own copy: a binding taken from it changes the model only through ReInsert
        internal ElementBinding copy()
        {
            ElementBinding binding = (ElementBinding)MemberwiseClone();
            binding.Categories = Categories.copy();
            return binding;
        }
    }

    public class TypeBinding : ElementBinding
    {
        internal TypeBinding(CategorySet categories) : base(categories) { }
    }

    public class InstanceBinding : ElementBinding
    {
        internal InstanceBinding(CategorySet categories) : base(categories) { }
    }

    // The document's bindings: definition, binding, and the group its parameters show in
    public class BindingMap
    {
        internal class Entry
        {
            internal Definition m_key;
            internal ElementBinding m_binding;
            internal InternalDefinition m_definition;
            internal Guid m_guid;
        }

        private readonly Document m_document;
        internal readonly List<Entry> m_entries = new List<Entry>();

        internal BindingMap(Document document) { m_document = document; }

        public int Size { get { return m_entries.Count; } }

        public bool Contains(Definition key) { return index(key) >= 0; }

        public Binding this[Definition key]
        {
            get
            {
                int i = index(key);
                return i < 0 ? null : m_entries[i].m_binding.copy();
            }
        }

        // False when the definition is bound already (ReInsert changes a binding)
        public bool Insert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            if (Contains(key))
                return false;
            Entry added = entry(key, item, parameterGroup);
            m_entries.Add(added);
            m_document.changed(() => m_entries.Remove(added));
            return true;
        }

        public bool ReInsert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            int i = index(key);
            if (i < 0)
                return Insert(key, item, parameterGroup);
            Entry old = m_entries[i];
            Entry now = entry(old.m_key, item, parameterGroup);
            m_entries[i] = now;
            m_document.changed(() => m_entries[m_entries.IndexOf(now)] = old);
            return true;
        }

        public DefinitionBindingMapIterator ForwardIterator() { return new DefinitionBindingMapIterator(m_entries.ToList()); }

        private static Entry entry(Definition key, Binding item, BuiltInParameterGroup group)
        {
            ExternalDefinition external = key as ExternalDefinition;
            return new Entry
            {
                m_key = key,
                m_binding = ((ElementBinding)item).copy(),
                m_definition = new InternalDefinition(key.Name, key.ParameterType, group, BuiltInParameter.INVALID),
                m_guid = external == null ? Guid.Empty : external.GUID
            };
        }

        // A shared definition is the same one when its GUID is, whichever file object holds it
        private int index(Definition key)
        {
            ExternalDefinition external = key as ExternalDefinition;
            return m_entries.FindIndex(e => e.m_key == key || (external != null && e.m_guid == external.GUID));
        }
    }

    public class DefinitionBindingMapIterator
    {
        private readonly List<BindingMap.Entry> m_entries;
        private int m_index = -1;

        internal DefinitionBindingMapIterator(List<BindingMap.Entry> entries) { m_entries = entries; }

        public bool MoveNext() { return ++m_index < m_entries.Count; }
        public void Reset() { m_index = -1; }
        public Definition Key { get { return m_entries[m_index].m_key; } }
        public Binding Current { get { return m_entries[m_index].m_binding.copy(); } }
    }

    public partial class Document
    {
        private BindingMap m_parameterBindings;

        public BindingMap ParameterBindings { get { return m_parameterBindings ?? (m_parameterBindings = new BindingMap(this)); } }
    }

    public partial class Element
    {
        // The parameters of the document's bindings that this element lacks: an instance binding gives them to
        // the elements of its categories, a type binding to their element types. They come first, so a look-up
        // by name finds a bound shared parameter before an element's own parameter of that name.
        partial void boundParameters()
        {
            Category category = m_document == null ? null : Category;
            if (category == null)
                return;
            foreach (BindingMap.Entry entry in m_document.ParameterBindings.m_entries)
            {
                if (entry.m_binding is TypeBinding != this is ElementType || !entry.m_binding.Categories.Contains(category)
                    || m_parameters.Any(p => p.IsShared && p.GUID == entry.m_guid))
                    continue;
                Parameter parameter = new Parameter(this, entry.m_definition, Parameter.storageOf(entry.m_definition.ParameterType), true, false, null);
                parameter.m_guid = entry.m_guid;
                m_parameters.Insert(0, parameter);
                changed(() => m_parameters.Remove(parameter));
            }
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        public CategorySet NewCategorySet() { return new CategorySet(); }
        public TypeBinding NewTypeBinding(CategorySet categorySet) { return new TypeBinding(categorySet); }
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) { return new InstanceBinding(categorySet); }
    }
}
