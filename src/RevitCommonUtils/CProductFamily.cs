/*
 * Base of the product families: holds one product's identity, family and type names, 2D symbol
 * model, connectors and parameter lists, read through QpdUtils from the product database's XML.
 * createProductFamily picks the subclass by part class id. It then calls init, initQpdData,
 * setRfaParams, setConnectorParams, setBuiltInFamilyParams and addFamilyParams in that order; the
 * virtual hooks do nothing here. Rfa parameters are kept as a "name=value;name=value" string that
 * the addMissingRfaParams overloads and modifyRfaParams extend or rewrite. The native models it
 * owns are freed by Dispose or, failing that, by the finalizer.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Xml;
namespace Welvidor.RevitCommonUtils
{
    public partial class CProductFamily : IDisposable
    {
        /// <summary>
        /// Creation options, one set per product family, created with default values by the
        /// constructor.
        /// </summary>
        public CFamilyCreateOptions options;
        /// <summary>
        /// Set by init to whether the database holds the product.
        /// </summary>
        protected bool m_initOk;
        /// <summary>
        /// Part class id; together with m_productId it locates the product in the database for
        /// every lookup here.
        /// </summary>
        protected int m_partClassId;
        /// <summary>
        /// Numeric category from the database, mapped to a Revit category by builtInCategory.
        /// </summary>
        protected int m_rfaCategory;
        protected string m_productId;
        /// <summary>
        /// Rfa parameters as "name=value;name=value"; starts as "" and is rewritten by
        /// overrideQModelParams.
        /// </summary>
        protected string m_rfaParams;
        protected string m_familyName;
        protected string m_symbolName;
        protected string m_twoDFilename;

        /// <summary>
        /// Owned native 2D symbol model; freed and set to null by freeNativeModels.
        /// </summary>
        protected unsafe CMcSymbolModel* m_mcs2Dsymbol;
        /// <summary>
        /// Owned native geometry model, freed the same way.
        /// </summary>
        protected unsafe CGmModel* m_gmModel;

        //
        protected List<CRevFamilyConnector> m_rfaConnectors;
        protected string m_familyId;
        protected List<CBuiltInParam> m_builtInFamilyParams;
        protected List<CFamilyParameter> m_familyParams;
        /// <summary>
        /// Numbers from the product's sizingMode and geometry attributes, set by
        /// readProductQpdData.
        /// </summary>
        protected short m_sizingMode;
        /// <summary>
        /// Compared against HostType.FaceBased by isFacebased.
        /// </summary>
        protected short m_hostType;
        protected int m_familyGeometryType;
        protected string m_qbVersionId;
        /// <summary>
        /// From the product's device attribute, set by init.
        /// </summary>
        protected string m_deviceType;

        /// <summary>
        /// The product family owns the 2D symbol model it is given.
        /// </summary>
        protected unsafe CProductFamily(int partClassId, int rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* mcs2Dsymbol, short hostType)
            : this()
        {
            // this() has already created the lists and options and set m_rfaParams to ""; the
            // argument then replaces it, so a null rfaParams stays null.
            m_partClassId = partClassId;
            m_rfaCategory = rfaCategory;
            m_productId = productId;
            m_rfaParams = rfaParams;
            m_familyName = familyName;
            m_symbolName = symbolName;
            m_twoDFilename = twoDFilename;
            m_mcs2Dsymbol = mcs2Dsymbol;
            m_hostType = hostType;
        }

        /// <summary>
        /// Same as the full constructor with host type 0.
        /// </summary>
        protected unsafe CProductFamily(int partClassId, int rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* mcs2Dsymbol)
            : this(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, mcs2Dsymbol, 0)
        {
        }

        /// <summary>
        /// Sets only the collections and defaults; ids and names stay null until a derived
        /// constructor assigns them.
        /// </summary>
        protected CProductFamily()
        {
            options = new CFamilyCreateOptions();
            m_rfaParams = "";
            m_rfaConnectors = new List<CRevFamilyConnector>();
            m_builtInFamilyParams = new List<CBuiltInParam>();
            m_familyParams = new List<CFamilyParameter>();
        }

        private void destruct()
        {
            freeNativeModels();
        }

        /// <summary>
        /// Each model is destroyed once and its pointer nulled, so a second call does nothing more.
        /// </summary>
        private unsafe void freeNativeModels()
        {
            if (m_gmModel != null)
            {
                CGmModel* c = m_gmModel;
                if (c != null)
                {
                    Module1.DestroyModel(c, 1u);
                }
                m_gmModel = null;
            }

            if (m_mcs2Dsymbol != null)
            {
                CMcSymbolModel* c = m_mcs2Dsymbol;
                if (c != null)
                {
                    Module1.DestroySymbolModel(c, 1u);
                }
                m_mcs2Dsymbol = null;
            }
        }

        /// <summary>
        /// Frees a native size the product family owns.
        /// </summary>
        protected static unsafe void MiniDelete(void* p)
        {
            Module1.delete(p);
        }

        /// <summary>
        /// True when the product's geometry value, as read by readProductQpdData, equals
        /// CFamilyGeometryType.Static.
        /// </summary>
        public bool isStatic
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool retVal = false;
                if (m_familyGeometryType == (int)CFamilyGeometryType.Static)
                {
                    retVal = true;
                }
                return retVal;
            }
        }

        public bool isParametric
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool retVal = false;
                if (m_familyGeometryType == (int)CFamilyGeometryType.Parametric)
                {
                    retVal = true;
                }
                return retVal;
            }
        }


        public int partClassId
        {
            get
            {
                return m_partClassId;
            }
        }

        public int rfaCategory
        {
            get
            {
                return m_rfaCategory;
            }
        }

        public BuiltInCategory builtInCategory
        {
            get
            {
                // Each call maps the stored category number through QpdUtils; nothing is cached.
                return QpdUtils.getBuiltInCategory(rfaCategory);
            }
        }

        public string productId
        {
            get
            {
                return m_productId;
            }
        }

        public string rfaParams
        {
            get {
                return m_rfaParams;
            }
        }

        /// <summary>
        /// Settable so a caller can rename the family; createProductFamily already prefers rfaName
        /// over the database's name.
        /// </summary>
        public string familyName {
            get
            {
                return m_familyName;
            }
            set {
                m_familyName = value;
            }
        }

        public string familyId
        {
            get
            {
                return m_familyId;
            }
            set
            {
                m_familyId = value;
            }
        }



        public string symbolName
        {
            get
            {
                return m_symbolName;
            }
            set {
                m_symbolName = value;
            }
        }

        public string twoDFilename
        {
            get
            {
                return m_twoDFilename;
            }
        }

        public List<CBuiltInParam> builtInFamilyParams
        {
            get
            {
                return m_builtInFamilyParams;
            }
        }

        public List<CFamilyParameter> familyParams
        {
            get
            {
                return m_familyParams;
            }
        }

        public int sizingMode
        {
            get
            {
                return m_sizingMode;
            }
        }

        public int familyGeometryType
        {
            get
            {
                return m_familyGeometryType;
            }
            set
            {
                m_familyGeometryType = value;
            }
        }
        public string qbVersionId
        {
            get
            {
                return m_qbVersionId;
            }
        }

        /// <summary>
        /// Virtual defaults that a product family class can override.
        /// </summary>
        public virtual string familyTemplate
        {
            get
            {
                return null;
            }
        }

        public virtual bool hexDataForAllSizes
        {
            get
            {
                return true;
            }
        }

        public virtual short oprType
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Null here; addOPRParams reads these arrays without checks, so these null defaults must
        /// not reach placeOprTo3DRFA.
        /// </summary>
        public virtual unsafe CFloatArray* oprRadius_mm
        {
            get
            {
                return null;
            }
        }

        public virtual unsafe CFloatArray* oprAngle_deg
        {
            get
            {
                return null;
            }
        }

        public virtual string deviceType
        {
            get
            {
                return m_deviceType;
            }
        }


        /// <summary>
        /// Symbolic unless a product family class overrides it.
        /// </summary>
        public virtual int geometryVisibility
        {
            get
            {
                return (int)CProductFamilyGeometryVisibility.Symbolic;
            }
        }

        public unsafe CGmModel* gmModel
        {
            get
            {
                return m_gmModel;
            }
        }

        public unsafe CMcSymbolModel* mcs2Dsymbol
        {
            get
            {
                return m_mcs2Dsymbol;
            }
        }

        public short hostType
        {
            get
            {
                return m_hostType;
            }
            set
            {
                m_hostType = value;
            }
        }

        /// <summary>
        /// True only when the host type equals HostType.FaceBased; hostType is settable, so this
        /// can change after creation.
        /// </summary>
        public bool isFacebased
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool retVal = false;
                if (m_hostType == (int)HostType.FaceBased)
                {
                    retVal = true;
                }
                return retVal;
            }
        }

        /// <summary>
        /// False unless a product family class overrides it, whatever isFacebased says.
        /// </summary>
        public virtual bool hasFaceBasedSupport
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool retVal = false;
                return retVal;
            }
        }

        /// <summary>
        /// electrical connectors
        /// </summary>
        public List<CRevFamilyConnector> rfaConnectors
        {
            get
            {
                return m_rfaConnectors;
            }
        }

        /// <summary>
        /// Sorting after every add keeps the list in type id order, whatever order the connectors
        /// arrive in; connectorSuffix numbers connectors by this order.
        /// </summary>
        public void addRfaConnector(CRevFamilyConnector rfaConnector)
        {
            m_rfaConnectors.Add(rfaConnector);
            m_rfaConnectors.Sort(CRevFamilyConnector.sortByTypeId);
        }

        /// <summary>
        /// init dev,grp,prod dependant part
        /// </summary>
        /// <param name="qb"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool initQpdData(CQbase* qb)
        {
            // The attributes are copied first; when that fails, the product data is not read and
            // false is returned. createProductFamily has already copied them once before calling
            // this.
            bool retVal = false;
            if (!QpdUtils.copyFamilyAttributes(qb, m_partClassId, m_productId))
            {                
                return retVal;
            }
            if (!readProductQpdData(qb))
            {                
                return retVal;
            }
            retVal = true;
            return retVal;
        }

        /// <summary>
        /// The product family of the part class for a product of the database, filled from it: its connectors
        /// (those skipConnector keeps, sorted by type id) and its rfa, connector, built-in and family parameters.
        /// The family is named rfaName when one is given, else as the database says; the type as the database
        /// says, else defaultSymbolName. Null when the database has no such part class or product, or no product family
        /// class takes the part class.
        /// </summary>
        public static unsafe CProductFamily createProductFamily(CQbase* qb, int partClassId, string productId, string rfaName, string defaultSymbolName)
        {
            // Checked before any native model is created, so this early null needs nothing freed.
            if (!QpdUtils.copyFamilyAttributes(qb, partClassId, productId))
            {
                return null;
            }
            XmlElement product = QpdUtils.product(qb, partClassId, productId);
            int rfaCategory = (int)QpdUtils.number(product, "category");
            string rfaParams = product.GetAttribute("params");
            // An empty or null rfaName falls back to the database's family attribute.
            string familyName = string.IsNullOrEmpty(rfaName) ? product.GetAttribute("family") : rfaName;
            // GetAttribute gives "" for a missing attribute, so a missing or empty symbol
            // attribute falls back to defaultSymbolName.
            string symbolName = product.GetAttribute("symbol") != "" ? product.GetAttribute("symbol") : defaultSymbolName;
            string twoDFilename = QpdUtils.twoDFilename(qb, product);
            short hostType = (short)QpdUtils.number(product, "host");
            double pipeSize = QpdUtils.number(product, "pipeSize");
            double heatingPipeSize = QpdUtils.number(product, "heatingPipeSize");
            double coolingPipeSize = QpdUtils.number(product, "coolingPipeSize");
            // Size and OperatingRange are child elements; the indexer gives null when one is
            // absent.
            XmlElement size = product["Size"];
            XmlElement range = product["OperatingRange"];
            // The air arrow symbol comes from the part class, not the product, and only air
            // terminals and cooling beams take it.
            XmlElement airArrow = QpdUtils.partClass(qb, partClassId)["AirArrow"];
            // The native symbol model created here passes to the family's constructor, which owns
            // it from then on; only the default branch must free it itself.
            CMcSymbolModel* symbol = QpdUtils.symbolModel(product["Symbol"]);
            CProductFamily family = null;
            switch (partClassId)
            {
                case 201:
                case 202:
                case 207:
                case 208:
                    family = new CAirTerminalFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol, QpdUtils.ductSize(product), QpdUtils.symbolModel(airArrow));
                    break;
                case 203:
                case 204:
                case 205:
                    family = new CDuctComponentFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol, QpdUtils.ductSize(product), QpdUtils.shapeSize(product));
                    break;
                case 206:
                    family = new CFanFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol, QpdUtils.ductSize(product));
                    break;
                case 209:
                    family = new CStdAhuFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol, QpdUtils.ductSize(product));
                    break;
                case 210:
                    family = new CCoolingBeamFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol, heatingPipeSize, coolingPipeSize, new List<CRevFamilyConnector>(), QpdUtils.ductSize(product), QpdUtils.symbolModel(airArrow));
                    break;
                case 211:
                    family = new CFanCoilFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol, heatingPipeSize, coolingPipeSize, new List<CRevFamilyConnector>());
                    break;
                case 301:
                case 302:
                    family = new CRadiatorFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol, pipeSize, (short)QpdUtils.number(size, "length"), (short)QpdUtils.number(size, "height"), new List<CRevFamilyConnector>(), hostType, product.GetAttribute("code"));
                    break;
                case 303:
                    family = new CPipeDeviceFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol, heatingPipeSize, coolingPipeSize, new List<CRevFamilyConnector>());
                    break;
                case 304:
                    family = new CManifoldFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol, pipeSize, QpdUtils.shapeSize(product));
                    break;
                case 305:
                    family = new CSprinklerFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol);
                    break;
                case 306:
                    family = new CSewerPointFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol);
                    break;
                case 307:
                    family = new CPipeComponentFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol, pipeSize, QpdUtils.shapeSize(product));
                    break;
                case 308:
                    family = new CSewerComponentFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol, pipeSize, QpdUtils.shapeSize(product));
                    break;
                case 309:
                    family = new CWaterPointFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol);
                    break;
                case 310:
                    family = new CGasComponentFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol, pipeSize, QpdUtils.shapeSize(product));
                    break;
                case 311:
                    family = new CGasDeviceFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol, hostType);
                    break;
                case 501:
                case 502:
                case 503:
                case 504:
                case 601:
                    // Without an operating range, both the radius and the angle arrays are null.
                    family = new CElectricalFamily(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, symbol, hostType, QpdUtils.shapeSize(product),
                        (short)QpdUtils.number(range, "type"), range == null ? null : QpdUtils.floatArray(qb, range.GetAttribute("radius")), range == null ? null : QpdUtils.floatArray(qb, range.GetAttribute("angle")));
                    break;
                default:
                    // An unknown part class has no family to own the symbol, so it is destroyed
                    // here before returning null.
                    if (symbol != null)
                    {
                        Module1.DestroySymbolModel(symbol, 1u);
                    }
                    return null;
            }
            // Short-circuit: initQpdData runs only if init found the product. A failed family is
            // disposed, which frees its native models.
            if (!family.init(qb) || !family.initQpdData(qb))
            {
                family.Dispose();
                return null;
            }
            // The setup hooks run in this order after a successful init, each a no-op unless the
            // product family class overrides it.
            family.setRfaParams(qb);
            family.setConnectorParams();
            family.setBuiltInFamilyParams();
            family.addFamilyParams(qb);
            return family;
        }

        /// <summary>
        /// Reads the product's device type and the version of its database; false when the database holds no
        /// such product.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool init(CQbase* qb)
        {
            XmlElement product = QpdUtils.product(qb, m_partClassId, m_productId);
            // Device type and database version are set only when the product exists; otherwise
            // they keep their earlier values and false is returned.
            m_initOk = product != null;
            if (m_initOk)
            {
                m_deviceType = product.GetAttribute("device");
                m_qbVersionId = QpdUtils.versionId(qb);
            }
            return m_initOk;
        }

        /// <summary>
        /// Reads the product's geometry type, sizing mode and the connectors skipConnector keeps. Product
        /// families with data of their own read it after this.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected virtual unsafe bool readProductQpdData(CQbase* qb)
        {
            XmlElement product = QpdUtils.product(qb, m_partClassId, m_productId);
            if (product == null)
            {
                return false;
            }
            // Numbers from the product's geometry and sizingMode attributes.
            m_familyGeometryType = (int)QpdUtils.number(product, "geometry");
            m_sizingMode = (short)QpdUtils.number(product, "sizingMode");
            // Each Connector child becomes a connector unless skipConnector rejects its type id;
            // connectors are added to those already held.
            foreach (XmlElement c in product.SelectNodes("Connector"))
            {
                CRevFamilyConnector connector = QpdUtils.newConnector(c);
                if (!skipConnector(connector.qmdTypeID))
                {
                    addRfaConnector(connector);
                }
            }
            return true;
        }

        /// <summary>
        /// A value the database gives the product, "" when it gives none.
        /// </summary>
        protected unsafe string qpdValue(CQbase* qb, string name)
        {
            // The product is looked up again on each call; a missing product and a missing
            // attribute both give "".
            XmlElement product = QpdUtils.product(qb, m_partClassId, m_productId);
            return product == null ? "" : product.GetAttribute(name);
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool addSharedParameters(CQbase* qb, Autodesk.Revit.DB.Document doc)
        {
            // By default there is nothing to add, and success is reported.
            bool retVal = true;
            
            return retVal;
        }

        /// <summary>
        /// modify RFA symbol params in .rfa drawing
        /// </summary>
        /// <param name="qb"></param>
        public virtual unsafe void setRfaParams(CQbase *qb){}

        public virtual void setConnectorParams() { }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool skipConnector(int qmdConnectorTypeId) {
            // By default no connector is skipped.
            bool returnVal = false;
            return returnVal;
        }

        public virtual void setBuiltInFamilyParams() { }


        public virtual unsafe void addFamilyParams(CQbase* qb ) {}

        /// <summary>
        /// set RFA symbol parameters in .rfa drawing
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool setSymbolParameters(FamilySymbol symbol) 
        {
            // By default the type is left untouched and success is reported, so createFamily goes
            // on to the common parameters.
            bool retVal = true;
            return retVal;
        }


        /// <summary>
        /// Adds "name=value" only when the name is not present yet; an existing value is left as it
        /// is (modifyRfaParams replaces it). Example: "A=1;B=2" with C=3 gives "A=1;B=2;C=3", and
        /// with B=9 gives "A=1;B=2". The input is trimmed and must not be null.
        /// </summary>
        public string addMissingRfaParams(string rfaParamString, string paramName, string paramValue)
        {
            string retVal = rfaParamString.Trim();
            if (retVal != "" && retVal != null)
            {
                // The leading ';' lets the first entry match ";name=" too, and it makes only whole
                // entry names match, so B= does not match AB=.
                retVal = ";" + retVal;
            }
            int lstIndex = retVal.LastIndexOf(";" + paramName + "=");
            if (lstIndex == -1)
            {
                retVal += ";" + paramName + "=" + paramValue;
                // Substring(1) drops the ';' put in front of the string, or in front of the new
                // entry when the string was empty: "" with C=3 gives "C=3".
                retVal = retVal.Substring(1);
            }
            else
            {
                retVal = retVal.Substring(1);
            }
            return retVal;
        }

        /// <summary>
        /// Adds the duct sizes of the connectors whose type id is in the range: MC_R (radius) for a round one,
        /// MC_B and MC_H (width and height) for a rectangular one, from its size in the database or else the
        /// defaults dim1 (radius), dim2 (width) and dim3 (height). Names get the connector's suffix.
        /// </summary>
        public unsafe string addMissingRfaParams(CQbase* qb, string rfaParams, int firstTypeId, int lastTypeId, double dim1, double dim2, double dim3)
        {
            XmlElement product = QpdUtils.product(qb, m_partClassId, m_productId);
            string retVal = rfaParams;
            for (int i = 0; i < m_rfaConnectors.Count; i++)
            {
                int typeId = m_rfaConnectors[i].qmdTypeID;
                if (typeId < firstTypeId || typeId > lastTypeId)
                {
                    continue;
                }
                // A connector whose database size has a w attribute is rectangular, otherwise
                // round; a missing product also takes the round path.
                XmlElement size = product == null ? null : QpdUtils.connector(product, typeId);
                if (size != null && size.HasAttribute("w"))
                {
                    retVal = addMissingRfaParams(retVal, "MC_B" + connectorSuffix(i), StaticUtils.DoubleToString(sizeOr(QpdUtils.number(size, "w"), dim2)));
                    retVal = addMissingRfaParams(retVal, "MC_H" + connectorSuffix(i), StaticUtils.DoubleToString(sizeOr(QpdUtils.number(size, "h"), dim3)));
                }
                else
                {
                    // Example: d = 250 gives MC_R 125; a non-positive result falls back to dim1.
                    // With two connectors the names become MC_R1 and MC_R2.
                    retVal = addMissingRfaParams(retVal, "MC_R" + connectorSuffix(i), StaticUtils.DoubleToString(sizeOr(QpdUtils.number(size, "d") / 2.0, dim1)));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Adds MC_R (the radius) of the connectors whose type id is in the range.
        /// </summary>
        public unsafe string addMissingRfaParams(CQbase* qb, string rfaParams, int firstTypeId, int lastTypeId, double radius)
        {
            string retVal = rfaParams;
            for (int i = 0; i < m_rfaConnectors.Count; i++)
            {
                if (m_rfaConnectors[i].qmdTypeID >= firstTypeId && m_rfaConnectors[i].qmdTypeID <= lastTypeId)
                {
                    // Every connector in the range gets the same radius; entries already present
                    // are kept.
                    retVal = addMissingRfaParams(retVal, "MC_R" + connectorSuffix(i), StaticUtils.DoubleToString(radius));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Adds the sizes of a device with a duct and pipes: the duct connectors (201-259) get the duct size as
        /// MC_R, or MC_B and MC_H; the pipe connectors (301-619) get MC_R, half the cooling pipe size on the
        /// cooling connectors (341-349, 371-379, 391-399) and half the heating pipe size on the others.
        /// </summary>
        public unsafe string addMissingRfaParams(CQbase* qb, string rfaParams, CQpdDuctSize* ductSize, double heatingPipeSize, double coolingPipeSize)
        {
            string retVal = rfaParams;
            for (int i = 0; i < m_rfaConnectors.Count; i++)
            {
                int typeId = m_rfaConnectors[i].qmdTypeID;
                // Duct connectors are skipped when no duct size is given; a positive diameter
                // means round, otherwise width and height are used.
                if (typeId >= 201 && typeId <= 259 && ductSize != null)
                {
                    if (ductSize->diameter > 0)
                    {
                        retVal = addMissingRfaParams(retVal, "MC_R" + connectorSuffix(i), StaticUtils.DoubleToString(ductSize->diameter / 2.0));
                    }
                    else
                    {
                        retVal = addMissingRfaParams(retVal, "MC_B" + connectorSuffix(i), StaticUtils.DoubleToString(ductSize->width));
                        retVal = addMissingRfaParams(retVal, "MC_H" + connectorSuffix(i), StaticUtils.DoubleToString(ductSize->height));
                    }
                }
                else if (typeId >= 301 && typeId <= 619)
                {
                    // Example: a connector of type 342 is a cooling one, so with a cooling pipe
                    // size of 22 it gets a radius of 11.
                    bool cooling = (typeId >= 341 && typeId <= 349) || (typeId >= 371 && typeId <= 379) || (typeId >= 391 && typeId <= 399);
                    retVal = addMissingRfaParams(retVal, "MC_R" + connectorSuffix(i), StaticUtils.DoubleToString((cooling ? coolingPipeSize : heatingPipeSize) / 2.0));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Adds the named parameters that are missing, with the values the database gives the product; a name
        /// it gives no value is left out.
        /// </summary>
        public unsafe string addMissingRfaParams(CQbase* qb, string rfaParams, List<string> paramNames)
        {
            XmlElement product = QpdUtils.product(qb, m_partClassId, m_productId);
            // The ';' in front lets the first entry match too; a missing product leaves only ";",
            // so no name is found.
            string qpdParams = product == null ? ";" : ";" + product.GetAttribute("params");
            string retVal = rfaParams;
            foreach (string name in paramNames)
            {
                int lstIndex = qpdParams.LastIndexOf(";" + name + "=");
                if (lstIndex >= 0)
                {
                    // Skips the ';', the name and the '=' to reach the value, up to the next ';'.
                    // Example: ";A=5;B=7" with name B gives index 4, start 7, value "7".
                    string value = qpdParams.Substring(lstIndex + name.Length + 2).Split(';')[0];
                    retVal = addMissingRfaParams(retVal, name, value);
                }
            }
            return retVal;
        }

        // The suffix of the connector's parameter names: none for a lone connector, else its place from 1
        private string connectorSuffix(int index)
        {
            return m_rfaConnectors.Count > 1 ? Convert.ToString(index + 1) : "";
        }

        /// <summary>
        /// Non-positive sizes count as missing.
        /// </summary>
        private static double sizeOr(double size, double defaultSize)
        {
            return size > 0 ? size : defaultSize;
        }

        /// <summary>
        /// Replaces the value of the last entry with this name, or appends the entry when the name
        /// is absent. Example: "A=1;B=2;C=3" with B=9: the prefixed string has ";B=" at 4 and the
        /// next ';' at 8, so the result is "A=1;" + "B=9" + ";C=3".
        /// </summary>
        public string modifyRfaParams(string rfaParamString, string paramName, string paramValue)
        {
            StringBuilder rfaStrBld = null; 
            string retStr = rfaParamString.Trim();
            if (retStr != "" && retStr != null)
            {
                retStr = ";" + retStr;
            }
            int lstIndex = retStr.LastIndexOf(";" + paramName + "=");
            int forwIndex = -1;
            if (lstIndex == -1)
            {
                retStr += ";" + paramName + "=" + paramValue;
                return retStr.Substring(1);
            }
            else
            {
                forwIndex = retStr.IndexOf(";", lstIndex + 1);
                // Substring(1, lstIndex) keeps everything before the matched entry, including its
                // trailing ';', minus the added prefix; for a first entry it is empty.
                rfaStrBld = new StringBuilder(retStr.Substring(1, lstIndex));
                rfaStrBld.Append(paramName);
                rfaStrBld.Append("=");
                rfaStrBld.Append(paramValue);
                if (forwIndex >= 0)
                {
                    // Entries after the replaced one are kept from their ';' on; without a
                    // following ';', the replaced entry ends the string.
                    rfaStrBld.Append(retStr.Substring(forwIndex));
                }
                return rfaStrBld.ToString();
            }
        }

        /// <summary>
        /// Gives the product the values of the "name=value;..." string, in its parameters in the database and
        /// in its rfa parameters; false at an entry without a name or value.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool overrideQModelParams(CQbase* qb, string qModelParams)
        {
            XmlElement product = QpdUtils.product(qb, m_partClassId, m_productId);
            if (product == null)
            {
                return false;
            }
            // Empty entries are skipped. An entry without exactly one '=' or with a blank side
            // stops the loop with false, but entries before it stay applied.
            foreach (string entry in qModelParams.Split(';'))
            {
                if (entry.Trim() == "")
                {
                    continue;
                }
                string[] nameValue = entry.Split('=');
                if (nameValue.Length != 2 || nameValue[0].Trim() == "" || nameValue[1].Trim() == "")
                {
                    return false;
                }
                // The change goes into the product's params attribute in the database document as
                // well as into this family's string, so later database reads see it.
                product.SetAttribute("params", modifyRfaParams(product.GetAttribute("params"), nameValue[0].Trim(), nameValue[1].Trim()));
                m_rfaParams = modifyRfaParams(m_rfaParams, nameValue[0].Trim(), nameValue[1].Trim());
            }
            return true;
        }

        public double valueFromRfaParamString(string paramName)
        {
            string str = null;
            double retVal = 0;
            // The match is found in the string with ';' in front, and the same index in the bare
            // string points at the name itself. Example: "A=1;B=2.5" with B gives index 4, then
            // "B=2.5", then 2.5. A missing name gives 0.
            int lstIndex = (";" + m_rfaParams).LastIndexOf(";" + paramName + "=");
            if (lstIndex >= 0)
            {
                str = m_rfaParams.Substring(lstIndex);

                if (str != null)
                {
                    // Removing name= and cutting at the first ';' leaves only the value text.
                    str = str.Replace(paramName + "=", "");
                    string[] values = str.Split(';');
                    retVal = StaticUtils.StringToDouble(values[0]);
                }
            }
            return retVal;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="disposing"></param>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both paths free the native models: directly on the finalizer path, and through
            // destruct from Dispose. The finalizer path touches no managed objects.
            if (disposing)
            {
                destruct();
            }
            else
            {
                freeNativeModels();
            }
        }

        /// <summary>
        /// Runs only when Dispose was not called, so the native models are still freed.
        /// </summary>
        ~CProductFamily()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);

            //tell the GC that the Finalize process no longer needs to be run for this object.
            GC.SuppressFinalize(this);
        }
    }
}
