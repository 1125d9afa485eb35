// Stand-in for the Revit API: MEP systems and their types (duct systems of the category OST_DuctSystem).
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.Mechanical;

// The tests make what Revit makes by itself (a default system)
[assembly: InternalsVisibleTo("RevitCommonUtils.Tests")]

namespace Autodesk.Revit.DB
{
    public partial class MEPSystem : Element
    {
    }

    public partial class MEPSystemType : ElementType
    {
        internal MEPSystemClassification m_classification;

        public MEPSystemClassification SystemClassification { get { return m_classification; } }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class MechanicalSystemType : MEPSystemType
    {
        internal MechanicalSystemType() { }

        public static MechanicalSystemType Create(Document document, MEPSystemClassification systemClassification, string name)
        {
            MechanicalSystemType type = new MechanicalSystemType();
            type.m_name = name;
            type.m_category = BuiltInCategory.OST_DuctSystem;
            type.m_classification = systemClassification;
            return document.addElement(type);
        }
    }

    public partial class MechanicalSystem : MEPSystem
    {
        internal bool m_isDefault;

        internal MechanicalSystem() { }

        public static MechanicalSystem Create(Document document, ElementId typeId, string name)
        {
            return create(document, typeId, name, false);
        }

        // Revit keeps a default system per system type for the components that are in no system yet
        internal static MechanicalSystem create(Document document, ElementId typeId, string name, bool isDefault)
        {
            MechanicalSystem system = new MechanicalSystem();
            system.m_name = name;
            system.m_category = BuiltInCategory.OST_DuctSystem;
            system.m_typeId = typeId;
            system.m_isDefault = isDefault;
            return document.addElement(system);
        }

        public bool IsDefaultSystem { get { return m_isDefault; } }

        // The kind of air the system's type carries
        public DuctSystemType SystemType
        {
            get
            {
                MEPSystemType type = m_document.GetElement(m_typeId) as MEPSystemType;
                return type == null ? DuctSystemType.UndefinedSystemType : (DuctSystemType)(int)type.SystemClassification;
            }
        }
    }
}
