// Stand-in for the Revit API: project and family documents held in memory, with their elements,
// categories and transactions. Every change made inside a transaction can be rolled back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        private readonly Application m_app;
        private readonly Dictionary<int, Element> m_elements = new Dictionary<int, Element>();
        private readonly List<Element> m_order = new List<Element>();
        private int m_nextId = 100;
        private bool m_closed;
        internal Transaction m_transaction;

        internal Document(Application app, bool isFamily, string title)
        {
            m_app = app;
            IsFamilyDocument = isFamily;
            Title = title;
            PathName = "";
            Settings = new Settings(this);
            if (isFamily)
            {
                FamilyManager = new FamilyManager(this);
                FamilyCreate = new Creation.FamilyItemFactory(this);
                OwnerFamily = new Family();
                addElement(OwnerFamily);
                OwnerFamily.m_isOwner = true;
                OwnerFamily.addBuiltIn(BuiltInParameter.FAMILY_WORK_PLANE_BASED, StorageType.Integer, 0);
                OwnerFamily.addBuiltIn(BuiltInParameter.FAMILY_ALWAYS_VERTICAL, StorageType.Integer, 1);
                OwnerFamily.addBuiltIn(BuiltInParameter.FAMILY_SHARED, StorageType.Integer, 0);
                OwnerFamily.addBuiltIn(BuiltInParameter.FAMILY_ROOM_BASED, StorageType.Integer, 0);
            }
            else
            {
                Create = new Creation.Document(this);
                ProjectInformation = addElement(new ProjectInfo());
                ProjectInformation.m_category = BuiltInCategory.OST_ProjectInformation;
                ProjectInformation.m_name = "Project Information";
            }
        }

        public Application Application { get { return m_app; } }
        public bool IsFamilyDocument { get; private set; }
        public string Title { get; private set; }
        public string PathName { get; private set; }
        public bool IsValidObject { get { return !m_closed; } }
        public Settings Settings { get; private set; }
        public Family OwnerFamily { get; private set; }
        public FamilyManager FamilyManager { get; private set; }
        public Creation.FamilyItemFactory FamilyCreate { get; private set; }
        public Creation.Document Create { get; private set; }
        public ProjectInfo ProjectInformation { get; private set; }

        public Element GetElement(ElementId id)
        {
            Element e;
            return id != null && m_elements.TryGetValue(id.IntegerValue, out e) ? e : null;
        }

        public Element GetElement(Reference reference) { return reference == null ? null : GetElement(reference.ElementId); }


        public ICollection<ElementId> Delete(ElementId id)
        {
            Element e = GetElement(id);
            if (e == null)
                throw new Exceptions.ArgumentException("The element does not exist in the document.");
            List<ElementId> deleted = new List<ElementId>();
            // elements that depend on it go with it: the types of a family, the instances of a type
            foreach (Element d in m_order.ToList())
            {
                if (d != e && d.dependsOn(e))
                    deleted.AddRange(Delete(d.Id));
            }
            int index = m_order.IndexOf(e);
            m_order.Remove(e);
            m_elements.Remove(id.IntegerValue);
            changed(() => { m_order.Insert(Math.Min(index, m_order.Count), e); m_elements[e.Id.IntegerValue] = e; });
            deleted.Add(id);
            return deleted;
        }

        /// <summary>
        /// The saveModified argument is ignored: closing here only marks the document invalid and
        /// writes nothing, whereas Revit saves a modified document when saveModified is true.
        /// </summary>
        public bool Close(bool saveModified)
        {
            if (m_transaction != null)
                throw new Exceptions.InvalidOperationException("The document has an open transaction.");
            m_closed = true;
            return true;
        }

        public void SaveAs(string filepath) { SaveAs(filepath, new SaveAsOptions()); }

        public void SaveAs(string filepath, SaveAsOptions options)
        {
            if (!IsFamilyDocument)
                throw new Exceptions.InvalidOperationException("Only family documents are saved by this stand-in.");
            if (File.Exists(filepath) && !options.OverwriteExistingFile)
                throw new Exceptions.InvalidOperationException("The file already exists.");
            setTitle(Path.GetFileNameWithoutExtension(filepath), filepath);
            FamilyFile.write(this, filepath);
        }

        // A family of the project opened as a family document of its own
        public Document EditFamily(Family family)
        {
            if (IsFamilyDocument == false && m_transaction != null)
                throw new Exceptions.InvalidOperationException("EditFamily is not allowed while a transaction is open.");
            if (family.m_definition == null)
                throw new Exceptions.ArgumentException("The family is not editable.");
            Document doc = FamilyFile.copy(family.m_definition);
            doc.setTitle(family.Name, null);
            return doc;
        }

        public bool LoadFamily(string filename, out Family family) { return LoadFamily(filename, null, out family); }

        // Loads a family file into this document, or updates the family of the same name (asking the options)
        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family)
        {
            Document definition = FamilyFile.read(m_app, filename);
            family = Family.load(this, definition, Path.GetFileNameWithoutExtension(filename), familyLoadOptions);
            return family != null;
        }

        //==================================================================
        // Stand-in internals
        //==================================================================

        internal IEnumerable<Element> elements { get { return m_order; } }

        internal T addElement<T>(T element) where T : Element
        {
            return addElement(element, m_nextId, null);
        }

        internal T addElement<T>(T element, int id, string uniqueId) where T : Element
        {
            element.m_document = this;
            element.m_id = new ElementId(id);
            element.m_uniqueId = uniqueId ?? Guid.NewGuid().ToString() + "-" + id.ToString("x8");
            m_nextId = Math.Max(m_nextId, id + 1);
            m_elements[id] = element;
            m_order.Add(element);
            changed(() => { m_order.Remove(element); m_elements.Remove(id); });
            Transaction t = m_transaction;
            if (t != null)
                t.m_added.Add(element.Id);
            return element;
        }

        // Records how to undo a change made inside the open transaction
        internal void changed(Action undo)
        {
            // With no open transaction the change still stands and no undo is recorded, whereas
            // Revit throws for any model change made outside a transaction.
            if (m_transaction != null)
                m_transaction.m_undo.Add(undo);
        }

        internal void setTitle(string title, string path)
        {
            Title = title;
            if (path != null)
                PathName = path;
            if (OwnerFamily != null)
                OwnerFamily.m_name = title;
        }
    }

    public class SaveAsOptions
    {
        public bool OverwriteExistingFile { get; set; }
    }

    public enum TransactionStatus { Uninitialized = 0, Started = 1, RolledBack = 2, Committed = 3 }

    public partial class Transaction : IDisposable
    {
        private readonly Document m_document;
        private readonly string m_name;
        private TransactionStatus m_status;
        internal readonly List<Action> m_undo = new List<Action>();
        internal readonly List<ElementId> m_added = new List<ElementId>();

        public Transaction(Document document, string name) { m_document = document; m_name = name; }

        public TransactionStatus GetStatus() { return m_status; }

        public TransactionStatus Start()
        {
            if (m_document.m_transaction != null)
                throw new Exceptions.InvalidOperationException("Another transaction is already open in the document.");
            if (!m_document.IsValidObject)
                throw new Exceptions.InvalidOperationException("The document is closed.");
            m_undo.Clear();
            m_added.Clear();
            m_document.m_transaction = this;
            m_status = TransactionStatus.Started;
            return m_status;
        }

        public TransactionStatus Commit()
        {
            if (m_status != TransactionStatus.Started)
                throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            m_document.m_transaction = null;
            m_status = TransactionStatus.Committed;
            committed(m_document, m_added);
            return m_status;
        }

        public TransactionStatus RollBack()
        {
            if (m_status != TransactionStatus.Started)
                throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            m_document.m_transaction = null;
            for (int i = m_undo.Count - 1; i >= 0; i--)
                m_undo[i]();
            m_undo.Clear();
            m_status = TransactionStatus.RolledBack;
            return m_status;
        }

        public void Dispose()
        {
            if (m_status == TransactionStatus.Started)
                RollBack();
        }

        // What the model does when a transaction ends well (the updaters run here)
        partial void committed(Document document, List<ElementId> added);
    }

    public class Settings
    {
        internal Settings(Document document) { Categories = new Categories(document); }

        public Categories Categories { get; private set; }
    }

    public class Categories
    {
        private readonly Document m_document;
        private readonly Dictionary<BuiltInCategory, Category> m_categories = new Dictionary<BuiltInCategory, Category>();

        internal Categories(Document document) { m_document = document; }

        public Category this[BuiltInCategory category]
        {
            get
            {
                Category c;
                if (category == BuiltInCategory.INVALID)
                    return null;
                if (!m_categories.TryGetValue(category, out c))
                {
                    // The name is the enum name with "OST_" stripped, so OST_GenericModel gives
                    // "GenericModel", unlike Revit, which gives the category's display name.
                    c = new Category(m_document, (int)category, category.ToString().Replace("OST_", ""), null);
                    m_categories.Add(category, c);
                }
                return c;
            }
        }

        // The category if the document has used it, without making it
        internal Category known(BuiltInCategory category)
        {
            Category c;
            return m_categories.TryGetValue(category, out c) ? c : null;
        }

        public Category NewSubcategory(Category parentCategory, string name)
        {
            // Each subcategory gets the id -1 and an existing subcategory of the same name is
            // replaced, unlike Revit, which gives the new subcategory its own element id and
            // rejects a name already in use.
            Category c = new Category(m_document, -1, name, parentCategory);
            parentCategory.SubCategories.m_map[name] = c;
            m_document.changed(() => parentCategory.SubCategories.m_map.Remove(name));
            return c;
        }
    }

    public class Category
    {
        private readonly Document m_document;

        internal Category(Document document, int id, string name, Category parent)
        {
            m_document = document;
            Id = new ElementId(id);
            Name = name;
            Parent = parent;
            SubCategories = new CategoryNameMap();
        }

        public ElementId Id { get; private set; }
        public string Name { get; private set; }
        public Category Parent { get; private set; }
        public CategoryNameMap SubCategories { get; private set; }
    }

    public class CategoryNameMap : IEnumerable<Category>
    {
        internal readonly Dictionary<string, Category> m_map = new Dictionary<string, Category>();

        public Category this[string name]
        {
            get
            {
                Category c;
                if (!m_map.TryGetValue(name, out c))
                    throw new Exceptions.InvalidOperationException("No subcategory named " + name);
                return c;
            }
        }
        public IEnumerator<Category> GetEnumerator() { return m_map.Values.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public partial class ProjectInfo : Element
    {
    }
}
