/*
 * Describes a product family that has both duct and pipe connectors. It holds a duct size and an
 * air-arrow symbol model as native pointers, on top of the pipe-device data it inherits from
 * CPipeDeviceFamily. setRfaParams rebuilds the parameter string from the duct size and both pipe
 * sizes. setConnectorParams then searches that string for MC_R and MC_B entries, so its output
 * depends on whether setRfaParams has run first. skipConnector and setConnectorParams both branch
 * on CPluginFamilyCreator.currentApplication to change which connector type IDs are handled.
 * Dispose frees both native objects and nulls them, so repeated calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// Adds duct connector handling to the pipe connector mapping of CPipeDeviceFamily, and owns
    /// two native objects whose lifetime ends in Dispose.
    /// </summary>
    public class CCoolingBeamFamily : CPipeDeviceFamily
    {
        /// <summary>
        /// Owned native duct size, freed with Module1.delete in releaseNative and null once
        /// released.
        /// </summary>
        private unsafe CQpdDuctSize* m_ductSize;
        /// <summary>
        /// Owned native air-arrow symbol model, freed through DestroySymbolModel and null once
        /// released.
        /// </summary>
        private unsafe CMcSymbolModel* m_airArrowSymbol;

        /// <summary>
        /// The chilled beam owns its duct size and air arrow symbol.
        /// </summary>
        public unsafe CCoolingBeamFamily(Int32 partClassId, Int32 rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* m_mcs2Dsymbol, Double heatingPipeSize, Double coolingPipeSize, List<CRevFamilyConnector> rfaConnectors, CQpdDuctSize* ductSize, CMcSymbolModel* airArrowSymbol) : base(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, m_mcs2Dsymbol, heatingPipeSize, coolingPipeSize, rfaConnectors)
        {
            // Ownership of both pointers passes to this object here, so callers must not free them
            // themselves; releaseNative does that.
            this.m_ductSize = ductSize;
            this.m_airArrowSymbol = airArrowSymbol;
        }

        /// <summary>
        /// This class has no managed fields of its own to free, so the managed path only runs the
        /// native release.
        /// </summary>
        private void releaseManaged()
        {
            this.releaseNative();
        }
        /// <summary>
        /// Each pointer is freed only when it is non-null and is then set to null, so a second call
        /// through either Dispose path does nothing.
        /// </summary>
        private unsafe void releaseNative()
        {
            if (this.m_ductSize != null)
            {
                Module1.delete(this.m_ductSize);
                this.m_ductSize = null;
            }
            if (this.m_airArrowSymbol != null)
            {
                CMcSymbolModel* airArrowSymbol = this.m_airArrowSymbol;
                if (airArrowSymbol != null)
                {
                    // The symbol is released through DestroySymbolModel with flag 1, not delete, unlike the duct
                    // size.
                    Module1.DestroySymbolModel(airArrowSymbol, 1u);
                }
                this.m_airArrowSymbol = null;
            }
        }
        /// <summary>
        /// Returns the owned pointer without handing over ownership; it is null after disposal, so
        /// callers must not keep it past this object's lifetime.
        /// </summary>
        public unsafe CQpdDuctSize* ductSize
        {
            get
            {
                return this.m_ductSize;
            }
        }
        public unsafe CMcSymbolModel* airArrowSymbol
        {
            get
            {
                return this.m_airArrowSymbol;
            }
        }
        /// <summary>
        /// Passes the current parameter string to the base helper together with the duct size and
        /// both pipe sizes, and stores the helper's result in m_rfaParams. setConnectorParams later
        /// reads the stored string.
        /// </summary>
        public unsafe override void setRfaParams(CQbase* qb)
        {
            this.m_rfaParams = base.addMissingRfaParams(qb, this.m_rfaParams, this.m_ductSize, this.m_heatingPipeSize, this.m_coolingPipeSize);
        }
        /// <summary>
        /// Configures each connector in list order. A connector whose type ID falls in neither
        /// handled range still gets the holder family and creation method set at the end of the
        /// loop.
        /// </summary>
        public override void setConnectorParams()
        {
            CRevFamilyConnector cRevFamilyConnector = null;
            string suffix = null;
            Int32 suffixNumber;
            // With more than one connector, names are numbered from 1 in list order: three
            // connectors give suffixes 1, 2 and 3, so MC_R1, MC_R2 and MC_R3. A single connector
            // gets no suffix and uses plain names such as MC_R.
            if (this.m_rfaConnectors.Count > 1)
            {
                suffixNumber = 1;
            }
            else
            {
                suffixNumber = 0;
            }
            using (List<CRevFamilyConnector>.Enumerator enumerator = this.m_rfaConnectors.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    cRevFamilyConnector = enumerator.Current;
                    if (suffixNumber == 0)
                    {
                        suffix = "";
                    }
                    else
                    {
                        suffix = Convert.ToString(suffixNumber);
                    }
                    // Type IDs 201 to 229 become supply-air duct connectors with flow direction
                    // value 1.
                    if (cRevFamilyConnector.qmdTypeID >= 201 && cRevFamilyConnector.qmdTypeID <= 229)
                    {
                        cRevFamilyConnector.mepDiscipline = CMepDiscipline.Duct;
                        cRevFamilyConnector.dSystemType = DuctSystemType.SupplyAir;
                        cRevFamilyConnector.connectorParamsAdd(Autodesk.Revit.DB.BuiltInParameter.RBS_DUCT_FLOW_DIRECTION_PARAM, new CRevParamValue(1));
                        // If both MC_R and MC_B names are present, both profile types are written
                        // and the rectangular one is written last.
                        if (this.m_rfaParams.Contains("MC_R" + suffix + "="))
                        {
                            cRevFamilyConnector.connectorParamsAdd(Autodesk.Revit.DB.BuiltInParameter.CONNECTOR_PROFILE_TYPE, new CRevParamValue(0));
                            // For a parametric family the radius link is not added, and only the
                            // profile type is written.
                            if (!base.isParametric)
                            {
                                cRevFamilyConnector.connectorParamsAdd(Autodesk.Revit.DB.BuiltInParameter.CONNECTOR_RADIUS, "MC_R" + suffix, ParameterType.HVACDuctSize, BuiltInParameterGroup.PG_MECHANICAL, false);
                            }
                        }
                        // The name is searched together with its trailing '=', so with suffix 1
                        // the search for MC_B1= does not match an entry named MC_B12=.
                        if (this.m_rfaParams.Contains("MC_B" + suffix + "="))
                        {
                            cRevFamilyConnector.connectorParamsAdd(Autodesk.Revit.DB.BuiltInParameter.CONNECTOR_PROFILE_TYPE, new CRevParamValue(1));
                            if (!base.isParametric)
                            {
                                cRevFamilyConnector.connectorParamsAdd(Autodesk.Revit.DB.BuiltInParameter.CONNECTOR_WIDTH, "MC_B" + suffix, ParameterType.HVACDuctSize, BuiltInParameterGroup.PG_MECHANICAL, false);
                                cRevFamilyConnector.connectorParamsAdd(Autodesk.Revit.DB.BuiltInParameter.CONNECTOR_HEIGHT, "MC_H" + suffix, ParameterType.HVACDuctSize, BuiltInParameterGroup.PG_MECHANICAL, false);
                            }
                        }
                        // The flow settings and the five holder parameters below are added to
                        // every duct connector, whether or not a profile name matched.
                        cRevFamilyConnector.connectorParamsAdd(Autodesk.Revit.DB.BuiltInParameter.RBS_DUCT_FLOW_CONFIGURATION_PARAM, new CRevParamValue(1));
                        cRevFamilyConnector.connectorParamsAdd(Autodesk.Revit.DB.BuiltInParameter.RBS_DUCT_FLOW_PARAM, "magi_ducting_qv");
                        // Each holder parameter pairs a fixed holder name with the suffixed family
                        // parameter; for the second connector, concLocR is paired with concLocR2.
                        cRevFamilyConnector.holderParamsAdd("concLocR", "concLocR" + suffix, ParameterType.Length, BuiltInParameterGroup.PG_GENERAL, false);
                        cRevFamilyConnector.holderParamsAdd("concLocTheta", "concLocTheta" + suffix, ParameterType.Angle, BuiltInParameterGroup.PG_GENERAL, false);
                        cRevFamilyConnector.holderParamsAdd("concLocPhi", "concLocPhi" + suffix, ParameterType.Angle, BuiltInParameterGroup.PG_GENERAL, false);
                        cRevFamilyConnector.holderParamsAdd("concDirTheta", "concDirTheta" + suffix, ParameterType.Angle, BuiltInParameterGroup.PG_GENERAL, false);
                        cRevFamilyConnector.holderParamsAdd("concDirPhi", "concDirPhi" + suffix, ParameterType.Angle, BuiltInParameterGroup.PG_GENERAL, false);
                    }
                    // Pipe connectors are configured only when the current application is not the
                    // one named in this literal. Under that application, only the duct branch
                    // above applies.
                    if (!CPluginFamilyCreator.currentApplication.Equals("Exselair"))
                    {
                        // This check accepts IDs up to 619, but skipConnector returns true for
                        // anything above 399 in this mode.
                        if (cRevFamilyConnector.qmdTypeID >= 301 && cRevFamilyConnector.qmdTypeID <= 619)
                        {
                            cRevFamilyConnector.mepDiscipline = CMepDiscipline.Pipe;
                            // The connector description holds the numeric type ID as text, so 345
                            // becomes "345".
                            cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_CONNECTOR_DESCRIPTION, new CRevParamValue(Convert.ToString(cRevFamilyConnector.qmdTypeID)));
                            // The ranges are tested in ascending order and the first match wins.
                            // Supply-side branches use direction value 1 and return-side branches
                            // use 2. The ranges 341–349, 371–379 and 391–399 link flow to
                            // magi_cooling_qv instead of magi_piping_qv.
                            if (cRevFamilyConnector.qmdTypeID >= 301 && cRevFamilyConnector.qmdTypeID <= 319)
                            {
                                cRevFamilyConnector.pSystemType = PipeSystemType.OtherPipe;
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_PARAM, "magi_piping_qv");
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, new CRevParamValue(1));
                            }
                            else if (cRevFamilyConnector.qmdTypeID >= 321 && cRevFamilyConnector.qmdTypeID <= 329)
                            {
                                cRevFamilyConnector.pSystemType = PipeSystemType.SupplyHydronic;
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_PARAM, "magi_piping_qv");
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, new CRevParamValue(1));
                            }
                            else if (cRevFamilyConnector.qmdTypeID >= 331 && cRevFamilyConnector.qmdTypeID <= 339)
                            {
                                cRevFamilyConnector.pSystemType = PipeSystemType.SupplyHydronic;
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_PARAM, "magi_piping_qv");
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, new CRevParamValue(1));
                            }
                            else if (cRevFamilyConnector.qmdTypeID >= 341 && cRevFamilyConnector.qmdTypeID <= 349)
                            {
                                cRevFamilyConnector.pSystemType = PipeSystemType.SupplyHydronic;
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_PARAM, "magi_cooling_qv");
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, new CRevParamValue(1));
                            }
                            else if (cRevFamilyConnector.qmdTypeID >= 351 && cRevFamilyConnector.qmdTypeID <= 359)
                            {
                                cRevFamilyConnector.pSystemType = PipeSystemType.ReturnHydronic;
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_PARAM, "magi_piping_qv");
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, new CRevParamValue(2));
                            }
                            else if (cRevFamilyConnector.qmdTypeID >= 361 && cRevFamilyConnector.qmdTypeID <= 369)
                            {
                                cRevFamilyConnector.pSystemType = PipeSystemType.ReturnHydronic;
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_PARAM, "magi_piping_qv");
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, new CRevParamValue(2));
                            }
                            else if (cRevFamilyConnector.qmdTypeID >= 371 && cRevFamilyConnector.qmdTypeID <= 379)
                            {
                                cRevFamilyConnector.pSystemType = PipeSystemType.ReturnHydronic;
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_PARAM, "magi_cooling_qv");
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, new CRevParamValue(2));
                            }
                            else if (cRevFamilyConnector.qmdTypeID >= 381 && cRevFamilyConnector.qmdTypeID <= 389)
                            {
                                // Within 381–389 only 381 is supply; 382 to 389 are return. The
                                // 391–399 block below splits the same way.
                                if (cRevFamilyConnector.qmdTypeID == 381)
                                {
                                    cRevFamilyConnector.pSystemType = PipeSystemType.SupplyHydronic;
                                    cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, new CRevParamValue(1));
                                }
                                else
                                {
                                    cRevFamilyConnector.pSystemType = PipeSystemType.ReturnHydronic;
                                    cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, new CRevParamValue(2));
                                }
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_PARAM, "magi_piping_qv");
                            }
                            else if (cRevFamilyConnector.qmdTypeID >= 391 && cRevFamilyConnector.qmdTypeID <= 399)
                            {
                                if (cRevFamilyConnector.qmdTypeID == 391)
                                {
                                    cRevFamilyConnector.pSystemType = PipeSystemType.SupplyHydronic;
                                    cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, new CRevParamValue(1));
                                }
                                else
                                {
                                    cRevFamilyConnector.pSystemType = PipeSystemType.ReturnHydronic;
                                    cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, new CRevParamValue(2));
                                }
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_PARAM, "magi_cooling_qv");
                            }
                            else
                            {
                                // Gap IDs between the ranges, such as 320, 340 or 390, and all IDs
                                // from 400 to 619 end up here as OtherPipe with direction 1.
                                cRevFamilyConnector.pSystemType = PipeSystemType.OtherPipe;
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_PARAM, "magi_piping_qv");
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, new CRevParamValue(1));
                            }
                            cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_CONFIGURATION_PARAM, new CRevParamValue(1));
                            // Non-parametric families link the pipe radius to the suffixed MC_R
                            // name; parametric families skip this link.
                            if (!base.isParametric)
                            {
                                cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.CONNECTOR_RADIUS, "MC_R" + suffix, ParameterType.PipeSize, BuiltInParameterGroup.PG_MECHANICAL, true);
                            }
                            cRevFamilyConnector.holderParamsAdd("concLocR", "concLocR" + suffix, ParameterType.Length, BuiltInParameterGroup.PG_GENERAL, true);
                            cRevFamilyConnector.holderParamsAdd("concLocTheta", "concLocTheta" + suffix, ParameterType.Angle, BuiltInParameterGroup.PG_GENERAL, true);
                            cRevFamilyConnector.holderParamsAdd("concLocPhi", "concLocPhi" + suffix, ParameterType.Angle, BuiltInParameterGroup.PG_GENERAL, true);
                            cRevFamilyConnector.holderParamsAdd("concDirTheta", "concDirTheta" + suffix, ParameterType.Angle, BuiltInParameterGroup.PG_GENERAL, true);
                            cRevFamilyConnector.holderParamsAdd("concDirPhi", "concDirPhi" + suffix, ParameterType.Angle, BuiltInParameterGroup.PG_GENERAL, true);
                        }
                    }
                    // These settings apply to every connector, handled or not, so each one is
                    // placed through a position-and-direction parameterized holder.
                    cRevFamilyConnector.creationMethod = CConnectorCreationMethod.PositionDirectionParameterized;
                    cRevFamilyConnector.holderFamilyName = "XYZconnectorHolder";
                    cRevFamilyConnector.holderSymbolName = "XYZconnectorHolder";
                    // The counter is incremented for every connector, matched or not, so the
                    // suffix always follows the connector's position in the list.
                    suffixNumber++;
                }
            }
        }
        [return : MarshalAs(UnmanagedType.U1)]
        public override bool skipConnector(Int32 qmdConnectorTypeId)
        {
            bool result;
            // Outside the named application, IDs 201–399 are kept; under it, only 201–259 are
            // kept. For example, 345 is kept in the first case and skipped in the second.
            if (!CPluginFamilyCreator.currentApplication.Equals("Exselair"))
            {
                if (qmdConnectorTypeId < 201 || qmdConnectorTypeId > 399)
                {
                    result = true;
                    return result;
                }
            }
            else if (qmdConnectorTypeId < 201 || qmdConnectorTypeId > 259)
            {
                result = true;
                return result;
            }
            result = false;
            return result;
        }
        /// <summary>
        /// In both branches the base Dispose runs in finally, so base resources are released even
        /// if the native release throws. The disposing path goes through releaseManaged, which
        /// itself calls releaseNative.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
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
                try
                {
                    // The finalizer path frees only the native objects, because managed objects
                    // may already have been finalized.
                    this.releaseNative();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
