using System;
using System.Text;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
namespace Welvidor.RevitCommonUtils
{
    public partial class CProductFamily : IDisposable
    {
        public CFamilyCreateOptions options;
        /// <summary>
        /// Product family data read from the product database, with the native geometry and 2D
        /// symbol models it owns.
        /// </summary>
        protected bool m_initOk;
        protected int m_partClassId;
        protected int m_rfaCategory;
        protected string m_productId;
        protected string m_rfaParams;
        protected string m_familyName;
        protected string m_symbolName;
        protected string m_twoDFilename;

        protected unsafe CMcSymbolModel* m_mcs2Dsymbol;
        protected unsafe CGmModel* m_gmModel;

        //
        protected List<CRevFamilyConnector> m_rfaConnectors;
        protected string m_familyId;
        protected List<CBuiltInParam> m_builtInFamilyParams;
        protected List<CFamilyParameter> m_familyParams;
        protected short m_sizingMode;
        protected short m_hostType;
        protected int m_familyGeometryType;
        protected string m_qbVersionId;
        protected string m_deviceType;

        private void destruct()
        {
            freeNativeModels();
        }

        /// <summary>
        /// Releases the native geometry and symbol models. This runs from both the disposing and
        /// the finalizer paths of Dispose.
        /// </summary>
        private unsafe void freeNativeModels()
        {
            if (m_gmModel != null)
            {
                CGmModel* c = m_gmModel;
                if (c != null)
                {
                    NativeModule.DestroyModel(c, 1u);
                }
            }

            if (m_mcs2Dsymbol != null)
            {
                CMcSymbolModel* c = m_mcs2Dsymbol;
                if (c != null)
                {
                    NativeModule.DestroySymbolModel(c, 1u);
                }
            }
        }

        public bool isStatic
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool retVal = false;
                // Geometry type 1 means static and 2 means parametric. Any other value makes both
                // properties false.
                if (m_familyGeometryType == 1)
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
                if (m_familyGeometryType == 2)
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


        public virtual int geometryVisibility
        {
            get
            {
                // Visibility flags are passed through as a single bit mask. Subclasses may
                // override it.
                return 57406;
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

        public bool isFacebased
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool retVal = false;
                // 200 is the face-based host type, the same code placeOprTo3DRFA checks.
                if (m_hostType == 200)
                {
                    retVal = true;
                }
                return retVal;
            }
        }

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

        public void addRfaConnector(CRevFamilyConnector rfaConnector)
        {
            // The list is re-sorted after every add, so it always stays ordered by sortByTypeId.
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
            // Family attributes are copied before the product data is read. Either step failing
            // returns false at once, and later steps are skipped.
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


        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool addSharedParameters(CQbase* qb, Autodesk.Revit.DB.Document doc)
        {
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
            bool retVal = true;
            return retVal;
        }


        /// <summary>
        /// Appends "name=value" only if the name is not already in the ";"-separated string. A
        /// leading ";" is added temporarily so a name matches only at an entry start. For example,
        /// "a=1;b=2" with c and 5 gives "a=1;b=2;c=5"; an empty input gives "c=5"; an existing name
        /// leaves the string unchanged.
        /// </summary>
        public string addMissingRfaParams(string rfaParamString, string paramName, string paramValue)
        {
            string retVal = rfaParamString.Trim();
            if (retVal != "" && retVal != null)
            {
                retVal = ";" + retVal;
            }
            int lstIndex = retVal.LastIndexOf(";" + paramName + "=");
            if (lstIndex == -1)
            {
                retVal += ";" + paramName + "=" + paramValue;
                retVal = retVal.Substring(1);
            }
            else
            {
                retVal = retVal.Substring(1);
            }
            return retVal;
        }

        /// <summary>
        /// Sets the value of the last entry with this name, or appends the entry when the name is
        /// absent. For example, "a=1;b=2;c=3" with b and 9: the padded string is ";a=1;b=2;c=3",
        /// lstIndex is 4, so "a=1;" + "b=9" + ";c=3" gives "a=1;b=9;c=3".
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
                rfaStrBld = new StringBuilder(retStr.Substring(1, lstIndex));
                rfaStrBld.Append(paramName);
                rfaStrBld.Append("=");
                rfaStrBld.Append(paramValue);
                if (forwIndex >= 0)
                {
                    rfaStrBld.Append(retStr.Substring(forwIndex));
                }
                return rfaStrBld.ToString();
            }
        }

        /// <summary>
        /// Reads the number after the last "name=" in the stored parameter string, up to the next
        /// ";". It returns 0 when the name is absent. For example, "w=10;h=20" with h gives 20.
        /// </summary>
        public double valueFromRfaParamString(string paramName)
        {
            string str = null;
            double retVal = 0;
            int lstIndex = m_rfaParams.LastIndexOf(paramName + "=");
            if (lstIndex >= 0)
            {
                str = m_rfaParams.Substring(lstIndex);

                if (str != null)
                {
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
            if (disposing)
            {
                destruct();
            }
            else
            {
                freeNativeModels();
            }
        }

        public void Dispose()
        {
            Dispose(true);

            //tell the GC that the Finalize process no longer needs to be run for this object.
            GC.SuppressFinalize(this);
        }
    }
}
