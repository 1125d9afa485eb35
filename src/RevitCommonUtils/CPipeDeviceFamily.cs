/*
 * Describes a product family whose connectors are pipe connectors, storing a heating pipe size, a
 * cooling pipe size and the connector list passed in. The constructor sets the base connector
 * options and disposes the base if setup throws. setConnectorParams walks the list and maps each
 * pipe type ID range to a Revit pipe system type, flow parameter and flow direction. It also links
 * size and holder placement parameters named with a per-connector suffix. skipConnector keeps only
 * type IDs 301–399, and CCoolingBeamFamily derives from this class and repeats the same pipe
 * mapping.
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
    public class CPipeDeviceFamily : CProductFamily
    {
        protected double m_heatingPipeSize;
        protected double m_coolingPipeSize;

        /// <summary>
        /// Host type 0 is passed to the base for every pipe device family.
        /// </summary>
        public unsafe CPipeDeviceFamily(Int32 partClassId, Int32 rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* m_mcs2Dsymbol, Double heatingPipeSize, Double coolingPipeSize, List<CRevFamilyConnector> rfaConnectors) : base(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, m_mcs2Dsymbol, 0)
        {
            // constructed stays false if any step throws, so the finally block disposes the base
            // before the exception escapes.
            bool constructed = false;
            try
            {
                this.m_heatingPipeSize = heatingPipeSize;
                this.m_coolingPipeSize = coolingPipeSize;
                this.m_rfaConnectors = rfaConnectors;
                // Connectors get position parameters and are added on demand, with no rotation
                // check. CRadiatorFamily turns on-demand adding off instead.
                options.connectorsHasPositionParams = true;
                options.connectorsOnDemandAdd = true;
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
        /// <summary>
        /// The method is empty, so Dispose(true) in effect only runs the base release.
        /// </summary>
        private void releaseManaged()
        {
        }
        /// <summary>
        /// Both sizes are stored as given; CCoolingBeamFamily passes them to addMissingRfaParams.
        /// </summary>
        public double heatingPipeSize
        {
            get
            {
                return this.m_heatingPipeSize;
            }
        }
        public double coolingPipeSize
        {
            get
            {
                return this.m_coolingPipeSize;
            }
        }
        /// <summary>
        /// Returns false for every pipe device family.
        /// </summary>
        public override bool hexDataForAllSizes
        {
            [return : MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result = false;
                return result;
            }
        }
        /// <summary>
        /// Applies the pipe mapping to each connector in list order. Connectors outside 301–619 get
        /// only the holder and creation settings at the end of the loop.
        /// </summary>
        public override void setConnectorParams()
        {
            CRevFamilyConnector cRevFamilyConnector = null;
            string suffix = null;
            Int32 suffixNumber;
            // Two connectors yield suffixes 1 and 2, giving names such as MC_R1 and concLocR2. A
            // lone connector gets an empty suffix and uses MC_R and concLocR.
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
                    if (cRevFamilyConnector.qmdTypeID >= 301 && cRevFamilyConnector.qmdTypeID <= 619)
                    {
                        cRevFamilyConnector.mepDiscipline = CMepDiscipline.Pipe;
                        // The description holds the type ID as text, so 331 becomes "331".
                        cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_CONNECTOR_DESCRIPTION, new CRevParamValue(Convert.ToString(cRevFamilyConnector.qmdTypeID)));
                        // The first matching range wins. Supply-side branches use direction value
                        // 1 and return-side branches use 2. For example, 345 lands in 341–349 and
                        // becomes SupplyHydronic with its flow linked to magi_cooling_qv.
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
                            // Only 381 is supply here; 382–389 are return. The 391–399 block
                            // follows the same split.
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
                            // IDs in the gaps, such as 320, 340 or 390, and all IDs from 400 to
                            // 619 end up here as OtherPipe with direction 1.
                            cRevFamilyConnector.pSystemType = PipeSystemType.OtherPipe;
                            cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_PARAM, "magi_piping_qv");
                            cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, new CRevParamValue(1));
                        }
                        // Flow configuration value 1 and the holder parameters below are added to
                        // every pipe connector, whatever its range.
                        cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_CONFIGURATION_PARAM, new CRevParamValue(1));
                        // The radius is linked to the suffixed MC_R name only for non-parametric
                        // families.
                        if (!base.isParametric)
                        {
                            cRevFamilyConnector.connectorParamsAdd(BuiltInParameter.CONNECTOR_RADIUS, "MC_R" + suffix, ParameterType.PipeSize, BuiltInParameterGroup.PG_MECHANICAL, true);
                        }
                        // Each holder parameter pairs a fixed holder name with the suffixed family
                        // parameter; for the second connector, concDirPhi is paired with
                        // concDirPhi2.
                        cRevFamilyConnector.holderParamsAdd("concLocR", "concLocR" + suffix, ParameterType.Length, BuiltInParameterGroup.PG_GENERAL, true);
                        cRevFamilyConnector.holderParamsAdd("concLocTheta", "concLocTheta" + suffix, ParameterType.Angle, BuiltInParameterGroup.PG_GENERAL, true);
                        cRevFamilyConnector.holderParamsAdd("concLocPhi", "concLocPhi" + suffix, ParameterType.Angle, BuiltInParameterGroup.PG_GENERAL, true);
                        cRevFamilyConnector.holderParamsAdd("concDirTheta", "concDirTheta" + suffix, ParameterType.Angle, BuiltInParameterGroup.PG_GENERAL, true);
                        cRevFamilyConnector.holderParamsAdd("concDirPhi", "concDirPhi" + suffix, ParameterType.Angle, BuiltInParameterGroup.PG_GENERAL, true);
                    }
                    cRevFamilyConnector.creationMethod = CConnectorCreationMethod.PositionDirectionParameterized;
                    cRevFamilyConnector.holderFamilyName = "XYZconnectorHolder";
                    cRevFamilyConnector.holderSymbolName = "XYZconnectorHolder";
                    // The counter is incremented for every connector, including those outside the
                    // pipe range, so the suffix follows list position.
                    suffixNumber++;
                }
            }
        }
        [return : MarshalAs(UnmanagedType.U1)]
        public override bool skipConnector(Int32 qmdConnectorTypeId)
        {
            bool result;
            // Keeps only IDs 301–399. For example, 350 is kept while 205 and 400 are skipped.
            if (qmdConnectorTypeId < 301 || qmdConnectorTypeId > 399)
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
            // On the disposing path the base disposal runs in finally, even if releaseManaged
            // throws. The finalizer path goes straight to the base.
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
