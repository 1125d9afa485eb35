/*
 * Describes a radiator product family with a pipe size, length, height, product code and host
 * type, and picks a level-based or face-based family template from the host type. setRfaParams
 * replaces the parameter string with two connector radius entries derived from the pipe size. It
 * then passes that string to the base helper with W2 as an extra name. skipConnector keeps only
 * connector type IDs 301–379. Connectors get position parameters but are not added on demand.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Plumbing;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
namespace Welvidor.RevitCommonUtils
{
    public class CRadiatorFamily : CProductFamily
    {
        protected double m_pipeSize;
        protected Int16 m_length;
        protected Int16 m_height;
        protected string m_productCode;

        /// <summary>
        /// Unlike CPipeDeviceFamily, this constructor forwards the host type to the base;
        /// familyTemplate later reads it through m_hostType.
        /// </summary>
        public unsafe CRadiatorFamily(Int32 partClassId, Int32 rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* m_mcs2Dsymbol, Double pipeSize, Int16 length_mm, Int16 height_mm, List<CRevFamilyConnector> rfaConnectors, Int16 hostType, string productCode) : base(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, m_mcs2Dsymbol, hostType)
        {
            // If any assignment throws, the finally block disposes the base before the exception
            // escapes.
            bool constructed = false;
            try
            {
                this.m_pipeSize = pipeSize;
                this.m_length = length_mm;
                this.m_height = height_mm;
                this.m_rfaConnectors = rfaConnectors;
                this.m_productCode = productCode;
                options.connectorsHasPositionParams = true;
                options.connectorsOnDemandAdd = false;
                options.connectorsRotationCheck = false;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }
        private void releaseManaged()
        {
        }
        public double pipeSize
        {
            get
            {
                double result = this.m_pipeSize;
                return result;
            }
        }
        public Int16 length
        {
            get
            {
                Int16 result = this.m_length;
                return result;
            }
        }
        public Int16 height
        {
            get
            {
                Int16 result = this.m_height;
                return result;
            }
        }
        public override string familyTemplate
        {
            get
            {
                string result;
                // Face-based hosts get the _FB template; level-based and any other host type get
                // the plain radiator template.
                if (this.m_hostType == (int)HostType.LevelBased)
                {
                    result = "\\Mechanical_Equipment_Heating_Radiator.rfa";
                }
                else if (this.m_hostType == (int)HostType.FaceBased)
                {
                    result = "\\Mechanical_Equipment_Heating_Radiator_FB.rfa";
                }
                else
                {
                    result = "\\Mechanical_Equipment_Heating_Radiator.rfa";
                }
                return result;
            }
        }
        public string productCode
        {
            get
            {
                string result = this.m_productCode;
                return result;
            }
        }
        public override bool hasFaceBasedSupport
        {
            [return : MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result = true;
                return result;
            }
        }
        public override Int32 geometryVisibility
        {
            get
            {
                return (int)CProductFamilyGeometryVisibility.Plan;
            }
        }
        public unsafe override void setRfaParams(CQbase* qb)
        {
            List<string> list = null;
            // Any rfaParams given to the constructor is discarded here. For example, pipeSize 20
            // gives "10" and the string MC_R1=10;MC_R2=10. ToString follows the current culture,
            // so a fractional radius is written with that culture's decimal separator.
            string value = (this.m_pipeSize / 2.0).ToString();
            this.m_rfaParams = "MC_R1=" + value + ";MC_R2=" + value;
            list = new List<string>();
            list.Add("W2");
            this.m_rfaParams = base.addMissingRfaParams(qb, this.m_rfaParams, list);
        }
        [return : MarshalAs(UnmanagedType.U1)]
        public override bool skipConnector(Int32 qmdConnectorTypeId)
        {
            bool result;
            // Keeps IDs 301–379; for example, 375 is kept while 381 and 391 are skipped.
            if (qmdConnectorTypeId < 301 || qmdConnectorTypeId > 379)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // On the disposing path the base disposal runs in finally; releaseManaged is empty.
            if (disposing)
            {
                try
                {
                    this.releaseManaged();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
