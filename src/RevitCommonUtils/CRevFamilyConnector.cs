using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// A fixed value of a connector parameter.
    /// </summary>
    public class CRevParamValue
    {
        private StorageType m_storageType;
        private int m_valueInt;
        private double m_valueDouble;
        private string m_valueStr;

        public CRevParamValue(int value)
        {
            m_storageType = StorageType.Integer;
            m_valueInt = value;
        }

        public CRevParamValue(double value)
        {
            m_storageType = StorageType.Double;
            m_valueDouble = value;
        }

        public CRevParamValue(string value)
        {
            m_storageType = StorageType.String;
            m_valueStr = value;
        }

        public StorageType storageType { get { return m_storageType; } }
        public int valueInt { get { return m_valueInt; } }
        public double valueDouble { get { return m_valueDouble; } }
        public string valueStr { get { return m_valueStr; } }
    }

    /// <summary>
    /// A family parameter that a connector or holder parameter is associated with. The family builder adds it
    /// when the family lacks it; an existing one (isExisting) is one the family already has, known by name only.
    /// </summary>
    public class CRevFamilyParam : CFamilyParameter
    {
        private bool m_isExisting;

        public CRevFamilyParam(string name, ParameterType type, BuiltInParameterGroup group, bool isTypeParam, bool isExisting, string formula)
            : base(name, type, isTypeParam)
        {
            this.group = group;
            this.formula = formula;
            m_isExisting = isExisting;
        }

        public bool isExisting { get { return m_isExisting; } }
    }

    /// <summary>
    /// One parameter of a connector (a built-in one) or of its holder instance (by name): it takes a fixed
    /// value, or it is associated with a family parameter or with a built-in parameter of the family.
    /// </summary>
    public class CRevElementParam
    {
        private BuiltInParameter m_builtInParam;
        private string m_name;
        private CRevParamValue m_value;
        private CRevFamilyParam m_associatedFamilyParam;
        private BuiltInParameter m_associatedBuiltInParam = BuiltInParameter.INVALID;

        public CRevElementParam(BuiltInParameter builtInParam, CRevParamValue value)
        {
            m_builtInParam = builtInParam;
            m_value = value;
        }

        public CRevElementParam(BuiltInParameter builtInParam, CRevFamilyParam familyParam)
        {
            m_builtInParam = builtInParam;
            m_associatedFamilyParam = familyParam;
        }

        public CRevElementParam(BuiltInParameter builtInParam, BuiltInParameter familyBuiltInParam)
        {
            m_builtInParam = builtInParam;
            m_associatedBuiltInParam = familyBuiltInParam;
        }

        public CRevElementParam(string name, CRevFamilyParam familyParam)
        {
            m_builtInParam = BuiltInParameter.INVALID;
            m_name = name;
            m_associatedFamilyParam = familyParam;
        }

        public BuiltInParameter builtInParam { get { return m_builtInParam; } }
        public string name { get { return m_name; } }
        public CRevParamValue value { get { return m_value; } }
        public CRevFamilyParam associatedFamilyParam { get { return m_associatedFamilyParam; } }
        public BuiltInParameter associatedBuiltInParam { get { return m_associatedBuiltInParam; } }
    }

    /// <summary>
    /// A connector of a product family: its connection type id, position and direction from the product
    /// database, how the family builder makes it (creation method, discipline, system type, the holder family
    /// that places a parameterized one) and the parameters it and its holder get. Once the builder has made it
    /// in familyDocument, connectorElement is the connector element there.
    /// </summary>
    public class CRevFamilyConnector
    {
        private int m_qmdTypeID;
        private XYZ m_origin;
        private XYZ m_direction;
        private double m_pipeSize;
        private CConnectorCreationMethod m_creationMethod;
        private CMepDiscipline m_mepDiscipline;
        private DuctSystemType m_dSystemType;
        private PipeSystemType m_pSystemType;
        private ElectricalSystemType m_eSystemType;
        private string m_holderFamilyName;
        private string m_holderSymbolName;
        private List<CRevElementParam> m_connectorParams;
        private List<CRevElementParam> m_holderParams;
        private Application m_revApplication;
        private Document m_familyDocument;
        private ConnectorElement m_connectorElement;

        /// <summary>
        /// The origin is in feet, the direction a unit vector, the pipe size a diameter in millimetres.
        /// </summary>
        public CRevFamilyConnector(int qmdTypeID, XYZ origin, XYZ direction, double pipeSize)
        {
            m_qmdTypeID = qmdTypeID;
            m_origin = origin;
            m_direction = direction;
            m_pipeSize = pipeSize;
            m_creationMethod = CConnectorCreationMethod.PositionDirectionFixed;
            m_connectorParams = new List<CRevElementParam>();
            m_holderParams = new List<CRevElementParam>();
        }

        public int qmdTypeID { get { return m_qmdTypeID; } }
        public XYZ origin { get { return m_origin; } }
        public XYZ direction { get { return m_direction; } }
        public double pipeSize { get { return m_pipeSize; } }

        public CConnectorCreationMethod creationMethod
        {
            get { return m_creationMethod; }
            set { m_creationMethod = value; }
        }

        public CMepDiscipline mepDiscipline
        {
            get { return m_mepDiscipline; }
            set { m_mepDiscipline = value; }
        }

        public DuctSystemType dSystemType
        {
            get { return m_dSystemType; }
            set { m_dSystemType = value; }
        }

        public PipeSystemType pSystemType
        {
            get { return m_pSystemType; }
            set { m_pSystemType = value; }
        }

        public ElectricalSystemType eSystemType
        {
            get { return m_eSystemType; }
            set { m_eSystemType = value; }
        }

        public string holderFamilyName
        {
            get { return m_holderFamilyName; }
            set { m_holderFamilyName = value; }
        }

        public string holderSymbolName
        {
            get { return m_holderSymbolName; }
            set { m_holderSymbolName = value; }
        }

        public List<CRevElementParam> connectorParams { get { return m_connectorParams; } }
        public List<CRevElementParam> holderParams { get { return m_holderParams; } }

        public Application revApplication
        {
            get { return m_revApplication; }
            set { m_revApplication = value; }
        }

        public Document familyDocument
        {
            get { return m_familyDocument; }
            set
            {
                m_familyDocument = value;
                m_connectorElement = null;
            }
        }

        /// <summary>
        /// The connector element of familyDocument at this connector's origin and direction, of its discipline.
        /// </summary>
        public ConnectorElement connectorElement
        {
            get
            {
                if (m_connectorElement == null && m_familyDocument != null)
                {
                    get(m_origin, m_direction, m_mepDiscipline);
                }
                return m_connectorElement;
            }
        }

        public void connectorParamsAdd(BuiltInParameter connectorParam, CRevParamValue value)
        {
            m_connectorParams.Add(new CRevElementParam(connectorParam, value));
        }

        /// <summary>
        /// Associates the connector parameter with a family parameter the family already has.
        /// </summary>
        public void connectorParamsAdd(BuiltInParameter connectorParam, string familyParamName)
        {
            m_connectorParams.Add(new CRevElementParam(connectorParam, new CRevFamilyParam(familyParamName, ParameterType.Invalid, BuiltInParameterGroup.INVALID, false, true, null)));
        }

        /// <summary>
        /// Associates the connector parameter with a family parameter, added to the family when missing.
        /// </summary>
        public void connectorParamsAdd(BuiltInParameter connectorParam, string familyParamName, ParameterType type, BuiltInParameterGroup group, bool isTypeParam)
        {
            m_connectorParams.Add(new CRevElementParam(connectorParam, new CRevFamilyParam(familyParamName, type, group, isTypeParam, false, null)));
        }

        public void connectorParamsAdd(BuiltInParameter connectorParam, CRevFamilyParam familyParam)
        {
            m_connectorParams.Add(new CRevElementParam(connectorParam, familyParam));
        }

        /// <summary>
        /// Associates the connector parameter with a built-in parameter of the family.
        /// </summary>
        public void connectorParamsAdd(BuiltInParameter connectorParam, BuiltInParameter familyParam)
        {
            m_connectorParams.Add(new CRevElementParam(connectorParam, familyParam));
        }

        /// <summary>
        /// Associates a parameter of the holder instance with a family parameter, added to the family when
        /// missing.
        /// </summary>
        public void holderParamsAdd(string holderParam, string familyParamName, ParameterType type, BuiltInParameterGroup group, bool isTypeParam)
        {
            m_holderParams.Add(new CRevElementParam(holderParam, new CRevFamilyParam(familyParamName, type, group, isTypeParam, false, null)));
        }

        public static int sortByTypeId(CRevFamilyConnector connector1, CRevFamilyConnector connector2)
        {
            return connector1.qmdTypeID.CompareTo(connector2.qmdTypeID);
        }

        /// <summary>
        /// Finds the connector element of familyDocument at the origin, facing the direction, of the
        /// discipline's domain; it becomes connectorElement. False when there is none.
        /// </summary>
        public bool get(XYZ origin, XYZ direction, CMepDiscipline discipline)
        {
            Domain domain = Domain.DomainUndefined;
            if (discipline == CMepDiscipline.Duct)
            {
                domain = Domain.DomainHvac;
            }
            else if (discipline == CMepDiscipline.Pipe)
            {
                domain = Domain.DomainPiping;
            }
            else if (discipline == CMepDiscipline.Electrical)
            {
                domain = Domain.DomainElectrical;
            }
            m_connectorElement = null;
            FilteredElementCollector collector = new FilteredElementCollector(m_familyDocument);
            foreach (Element e in collector.OfClass(typeof(ConnectorElement)))
            {
                ConnectorElement c = (ConnectorElement)e;
                if (c.Domain == domain && c.Origin.IsAlmostEqualTo(origin) && c.Direction.IsAlmostEqualTo(direction))
                {
                    m_connectorElement = c;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns a rectangular connector about its axis so that its width runs level: across its direction, or
        /// along x when it faces up or down. False when there is no rectangular connector element.
        /// </summary>
        public bool rectConnectorRotation()
        {
            ConnectorElement c = connectorElement;
            if (c == null)
            {
                return false;
            }
            Parameter profile = c.get_Parameter(BuiltInParameter.CONNECTOR_PROFILE_TYPE);
            if (profile == null || profile.AsInteger() != (int)CConnectorDimension.Rectangular)
            {
                return false;
            }
            Transform cs = c.CoordinateSystem;
            XYZ width = XYZ.BasisZ.CrossProduct(cs.BasisZ);
            if (width.GetLength() < 1e-9)
            {
                width = XYZ.BasisX;
            }
            width = width.Normalize();
            if (!cs.BasisX.IsAlmostEqualTo(width))
            {
                double angle = cs.BasisX.AngleOnPlaneTo(width, cs.BasisZ);
                ElementTransformUtils.RotateElement(m_familyDocument, c.Id, Line.CreateUnbound(cs.Origin, cs.BasisZ), angle);
            }
            return true;
        }
    }
}
