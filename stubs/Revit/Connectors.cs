// Stand-in for the Revit API: connector elements of a family document (category OST_ConnectorElem). A connector
// is made on a planar reference: here the plane of a sketch plane, the connector sitting at its origin and facing
// its normal, or the face of a connector holder. It gets the built-in parameters of its domain; the first of a
// domain is the primary one.
// A connector holder is an instance of a family with the length concLocR and the angles concLocTheta, concLocPhi,
// concDirTheta and concDirPhi (XYZconnectorHolder). Its face is the holder family's geometry, which this stand-in
// can't build from constraints, so it applies the rule instead: the face sits at concLocR feet from the family's
// origin, in the direction whose angle from the Z axis is concLocTheta and whose projection on the XY plane makes
// concLocPhi with the X axis, towards Y (radians); it faces the direction concDirTheta, concDirPhi given the same
// way, its X and Y the directions in which those two angles grow. A connector on it keeps that place as the
// holder's parameters change: in the family document for its current type, in a project for the type of the
// placed instance (the values of the family parameters the holder's parameters are associated with).
using System;
using System.Linq;
using System.Xml;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB
{
    public partial class ConnectorElement : Element
    {
        internal Domain m_domain;
        internal Transform m_coordinateSystem = Transform.Identity;
        internal bool m_isPrimary;
        internal ElementId m_linkedId = ElementId.InvalidElementId;

        // On a connector holder, m_coordinateSystem is relative to the holder's face
        internal ElementId m_holderId = ElementId.InvalidElementId;

        internal ConnectorElement() { }

        public Domain Domain { get { return m_domain; } }
        public XYZ Origin { get { return coordinateSystem(m_document.FamilyManager.CurrentType).Origin; } }
        public XYZ Direction { get { return coordinateSystem(m_document.FamilyManager.CurrentType).BasisZ; } }
        public Transform CoordinateSystem { get { return coordinateSystem(m_document.FamilyManager.CurrentType); } }
        public bool IsPrimary { get { return m_isPrimary; } }

        // The connector's place for a type of its family
        internal Transform coordinateSystem(FamilyType type)
        {
            Transform face = holderFace(type);
            return face == null ? new Transform(m_coordinateSystem) : face.Multiply(m_coordinateSystem);
        }

        // The face of the connector's holder (see the top of this file); null when it has none
        private Transform holderFace(FamilyType type)
        {
            FamilyInstance holder = m_document.GetElement(m_holderId) as FamilyInstance;
            if (holder == null)
                return null;
            Func<string, double> value = name =>
            {
                Parameter p = holder.get_Parameter(name);
                FamilyParameter fp = m_document.FamilyManager.GetAssociatedFamilyParameter(p);
                return type != null && fp != null && type.HasValue(fp) ? (double)type.m_values[fp] : p.AsDouble();
            };
            double r = value("concLocR"), locTheta = value("concLocTheta"), locPhi = value("concLocPhi");
            double theta = value("concDirTheta"), phi = value("concDirPhi");
            Transform face = Transform.Identity;
            face.Origin = new XYZ(Math.Sin(locTheta) * Math.Cos(locPhi), Math.Sin(locTheta) * Math.Sin(locPhi), Math.Cos(locTheta)).Multiply(r);
            face.BasisZ = new XYZ(Math.Sin(theta) * Math.Cos(phi), Math.Sin(theta) * Math.Sin(phi), Math.Cos(theta));
            face.BasisX = new XYZ(Math.Cos(theta) * Math.Cos(phi), Math.Cos(theta) * Math.Sin(phi), -Math.Sin(theta));
            face.BasisY = new XYZ(-Math.Sin(phi), Math.Cos(phi), 0);
            return face;
        }

        // Links the two connectors of an accessory, each to the other
        public void SetLinkedConnectorElement(ConnectorElement otherConnector)
        {
            if (otherConnector == null || otherConnector == this || otherConnector.m_document != m_document || otherConnector.m_domain != m_domain)
                throw new Exceptions.ArgumentException("The connectors can't be linked.");
            ElementId old = m_linkedId, otherOld = otherConnector.m_linkedId;
            m_linkedId = otherConnector.Id;
            otherConnector.m_linkedId = Id;
            changed(() => { m_linkedId = old; otherConnector.m_linkedId = otherOld; });
        }

        public static ConnectorElement CreateDuctConnector(Document document, DuctSystemType ductSystemType, ConnectorProfileType profileShape, Reference planarFace)
        {
            ConnectorElement c = create(document, Domain.DomainHvac, planarFace);
            c.addBuiltIn(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM, StorageType.Integer, (int)ductSystemType);
            c.addBuiltIn(BuiltInParameter.CONNECTOR_PROFILE_TYPE, StorageType.Integer, (int)profileShape);
            c.addBuiltIn(BuiltInParameter.CONNECTOR_RADIUS, StorageType.Double, null);
            c.addBuiltIn(BuiltInParameter.CONNECTOR_WIDTH, StorageType.Double, null);
            c.addBuiltIn(BuiltInParameter.CONNECTOR_HEIGHT, StorageType.Double, null);
            c.addBuiltIn(BuiltInParameter.RBS_DUCT_FLOW_PARAM, StorageType.Double, null);
            c.addBuiltIn(BuiltInParameter.RBS_DUCT_FLOW_DIRECTION_PARAM, StorageType.Integer, null);
            c.addBuiltIn(BuiltInParameter.RBS_DUCT_FLOW_CONFIGURATION_PARAM, StorageType.Integer, null);
            return c;
        }

        public static ConnectorElement CreatePipeConnector(Document document, PipeSystemType pipeSystemType, Reference planarFace)
        {
            ConnectorElement c = create(document, Domain.DomainPiping, planarFace);
            c.addBuiltIn(BuiltInParameter.RBS_PIPE_CONNECTOR_SYSTEM_CLASSIFICATION_PARAM, StorageType.Integer, (int)pipeSystemType);
            c.addBuiltIn(BuiltInParameter.CONNECTOR_RADIUS, StorageType.Double, null);
            c.addBuiltIn(BuiltInParameter.RBS_PIPE_FLOW_PARAM, StorageType.Double, null);
            c.addBuiltIn(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, StorageType.Integer, null);
            c.addBuiltIn(BuiltInParameter.RBS_PIPE_FLOW_CONFIGURATION_PARAM, StorageType.Integer, null);
            return c;
        }

        public static ConnectorElement CreateElectricalConnector(Document document, ElectricalSystemType electricalSystemType, Reference planarFace)
        {
            ConnectorElement c = create(document, Domain.DomainElectrical, planarFace);
            c.addBuiltIn(BuiltInParameter.RBS_ELEC_CIRCUIT_TYPE, StorageType.Integer, (int)electricalSystemType);
            c.addBuiltIn(BuiltInParameter.RBS_ELEC_APPARENT_LOAD, StorageType.Double, null);
            c.addBuiltIn(BuiltInParameter.RBS_ELEC_NUMBER_OF_POLES, StorageType.Integer, null);
            c.addBuiltIn(BuiltInParameter.RBS_ELEC_POWER_FACTOR, StorageType.Double, null);
            c.addBuiltIn(BuiltInParameter.RBS_ELEC_VOLTAGE, StorageType.Double, null);
            c.addBuiltIn(BuiltInParameter.RBS_ELEC_LOAD_CLASSIFICATION, StorageType.String, null);
            return c;
        }

        private static ConnectorElement create(Document document, Domain domain, Reference planarFace)
        {
            if (!document.IsFamilyDocument)
                throw new Exceptions.InvalidOperationException("Connector elements are made in family documents.");
            Element face = document.GetElement(planarFace);
            ConnectorElement c = new ConnectorElement();
            c.m_category = BuiltInCategory.OST_ConnectorElem;
            c.m_domain = domain;
            c.m_coordinateSystem = Transform.Identity;
            if (face is FamilyInstance && face.get_Parameter("concLocR") != null)
            {
                c.m_holderId = face.Id;
            }
            else
            {
                SketchPlane sketchPlane = face as SketchPlane;
                if (sketchPlane == null)
                    throw new Exceptions.ArgumentException("The reference is not a planar face.");
                Plane plane = sketchPlane.Plane;
                c.m_coordinateSystem.Origin = plane.Origin;
                c.m_coordinateSystem.BasisX = plane.XVec;
                c.m_coordinateSystem.BasisY = plane.YVec;
                c.m_coordinateSystem.BasisZ = plane.Normal;
            }
            c.m_isPrimary = !document.elements.OfType<ConnectorElement>().Any(e => e.m_domain == domain);
            document.addElement(c);
            c.addBuiltIn(BuiltInParameter.RBS_CONNECTOR_DESCRIPTION, StorageType.String, null);
            return c;
        }

        internal override void transform(Transform transform)
        {
            Transform old = m_coordinateSystem;
            Transform face = holderFace(m_document.FamilyManager.CurrentType);
            m_coordinateSystem = face == null ? transform.Multiply(m_coordinateSystem) : face.Inverse.Multiply(transform).Multiply(face).Multiply(m_coordinateSystem);
            changed(() => m_coordinateSystem = old);
        }

        internal override void writeAttributes(XmlWriter w)
        {
            w.WriteAttributeString("domain", m_domain.ToString());
            w.WriteAttributeString("origin", FamilyFile.pointText(m_coordinateSystem.Origin));
            w.WriteAttributeString("basisX", FamilyFile.pointText(m_coordinateSystem.BasisX));
            w.WriteAttributeString("basisY", FamilyFile.pointText(m_coordinateSystem.BasisY));
            w.WriteAttributeString("basisZ", FamilyFile.pointText(m_coordinateSystem.BasisZ));
            w.WriteAttributeString("primary", m_isPrimary ? "1" : "0");
            w.WriteAttributeString("linked", m_linkedId.ToString());
            w.WriteAttributeString("holder", m_holderId.ToString());
        }

        internal override void readData(XmlElement x)
        {
            m_domain = (Domain)System.Enum.Parse(typeof(Domain), x.GetAttribute("domain"));
            m_coordinateSystem = Transform.Identity;
            if (x.HasAttribute("origin")) m_coordinateSystem.Origin = FamilyFile.point(x.GetAttribute("origin"));
            if (x.HasAttribute("basisX")) m_coordinateSystem.BasisX = FamilyFile.point(x.GetAttribute("basisX"));
            if (x.HasAttribute("basisY")) m_coordinateSystem.BasisY = FamilyFile.point(x.GetAttribute("basisY"));
            if (x.HasAttribute("basisZ")) m_coordinateSystem.BasisZ = FamilyFile.point(x.GetAttribute("basisZ"));
            m_isPrimary = x.GetAttribute("primary") == "1";
            if (x.HasAttribute("linked")) m_linkedId = new ElementId(int.Parse(x.GetAttribute("linked")));
            if (x.HasAttribute("holder")) m_holderId = new ElementId(int.Parse(x.GetAttribute("holder")));
        }
    }
}
