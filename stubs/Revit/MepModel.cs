// Stand-in for the Revit API: the connectors of placed family instances (made from the connector elements of the
// family definition) and the duct systems they are in. A system's members are the connectors that name it; its
// base equipment connector is one of them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB
{
    public class MEPModel
    {
        internal MEPModel(ConnectorSet connectors) { ConnectorManager = new ConnectorManager(connectors); }

        public ConnectorManager ConnectorManager { get; private set; }
    }

    public class ConnectorManager
    {
        internal ConnectorManager(ConnectorSet connectors) { Connectors = connectors; }

        public ConnectorSet Connectors { get; private set; }
    }

    public class ConnectorSet : IEnumerable
    {
        internal readonly List<Connector> m_items = new List<Connector>();


        public bool Insert(Connector item)
        {
            if (m_items.Contains(item)) return false;
            m_items.Add(item);
            return true;
        }

        public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
    }

    public class Connector
    {
        private readonly FamilyInstance m_owner;
        private readonly Transform m_coordinateSystem;
        internal MEPSystem m_system;

        // coordinate system in family coordinates; the duct system type and flow direction are the family connector's
        internal Connector(FamilyInstance owner, Transform coordinateSystem, Domain domain, DuctSystemType systemType, FlowDirectionType flowDirection)
        {
            m_owner = owner;
            m_coordinateSystem = coordinateSystem;
            Domain = domain;
            DuctSystemType = systemType;
            AssignedFlowDirection = flowDirection;
        }

        public Element Owner { get { return m_owner; } }
        public XYZ Origin { get { return m_owner.m_transform.OfPoint(m_coordinateSystem.Origin); } }
        public Transform CoordinateSystem { get { return m_owner.m_transform.Multiply(m_coordinateSystem); } }
        public Domain Domain { get; private set; }
        public DuctSystemType DuctSystemType { get; private set; }
        public FlowDirectionType AssignedFlowDirection { get; private set; }
        public MEPSystem MEPSystem { get { return m_system != null && m_system.IsValidObject ? m_system : null; } }

        internal void join(MEPSystem system)
        {
            MEPSystem old = m_system;
            m_system = system;
            m_owner.changed(() => m_system = old);
        }
    }

    public partial class FamilyInstance
    {
        internal readonly ConnectorSet m_connectors = new ConnectorSet();

        public MEPModel MEPModel { get { return new MEPModel(m_connectors); } }

        // One connector for each connector element of the family, placed for the instance's type
        partial void placed(Document definition)
        {
            FamilyType type = definition.FamilyManager.m_types.FirstOrDefault(t => t.Name == Symbol.Name);
            foreach (ConnectorElement c in definition.elements.OfType<ConnectorElement>())
            {
                Parameter system = c.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);
                Parameter flow = c.get_Parameter(BuiltInParameter.RBS_DUCT_FLOW_DIRECTION_PARAM);
                m_connectors.Insert(new Connector(this, c.coordinateSystem(type), c.Domain, system == null ? DuctSystemType.UndefinedSystemType : (DuctSystemType)system.AsInteger(),
                    flow == null ? FlowDirectionType.Bidirectional : (FlowDirectionType)flow.AsInteger()));
            }
        }
    }

    public class ElementSet : IEnumerable
    {
        private readonly List<Element> m_items;

        internal ElementSet(IEnumerable<Element> items) { m_items = items.ToList(); }

        public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
    }

    public partial class MEPSystem
    {
        private Connector m_baseConnector;

        // The connector of the equipment the system starts from; setting it joins the connector to the system
        public Connector BaseEquipmentConnector
        {
            get { return m_baseConnector != null && m_baseConnector.m_system == this ? m_baseConnector : null; }
            set
            {
                Connector old = m_baseConnector;
                m_baseConnector = value;
                changed(() => m_baseConnector = old);
                if (value != null)
                    value.join(this);
            }
        }

        // The elements whose connectors are in the system, the base equipment left out
        public ElementSet Elements
        {
            get
            {
                return new ElementSet(m_document.elements.OfType<FamilyInstance>()
                    .Where(i => i.m_connectors.m_items.Any(c => c.m_system == this && c != BaseEquipmentConnector)));
            }
        }

        public void Add(ConnectorSet connectors)
        {
            foreach (Connector c in connectors)
                c.join(this);
        }
    }
}
