/*
 * Builds Revit family data for fan coils and for pipe, sewer and gas components from a product's
 * pipe size and an unmanaged shape record. setRfaParams writes entries such as MC_R, L2D and W2D
 * into the m_rfaParams string. skipConnector picks which connectors take part by type id.
 * setConnectorParams walks m_rfaConnectors and gives each connector a discipline, a system type
 * and parameter names with a per-connector suffix. CPipeComponentFamily owns the shape record: it
 * reads the record's first three floats for L2D, W2D and the symbol dimensions, and deletes it on
 * disposal. Constructors with setup code dispose the partly built object if that code throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Welvidor.RevitCommonUtils
{
	// Fan coils need unique connector parameters.
	// Autodesk change the name of a connector
	// given as a parameter.
	// This is not acceptable. 
	public class CFanCoilFamily : CPipeDeviceFamily
	{
      /// <summary>
      /// Turns on the connector rotation check and otherwise relies on the base constructor.
      /// createOk stays false if setting the option throws, so the finally block disposes what the
      /// base constructor set up before the exception leaves. On success nothing is released here.
      /// </summary>
      public unsafe CFanCoilFamily(int partClassId, int rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* m_mcs2Dsymbol, double heatingPipeSize, double coolingPipeSize, List<CRevFamilyConnector> rfaConnectors) : base(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, m_mcs2Dsymbol, heatingPipeSize, coolingPipeSize, rfaConnectors)
      {
          bool createOk = false;
          try
          {
              options.connectorsRotationCheck = true;  // for fan coil boxes with two connectors.
              createOk = true;
          }
          finally
          {
              if (!createOk)
              {
                  base.Dispose(true);
              }
          }
      }

		/// <summary>
		/// Configures each connector in list order by its qmdTypeID. Ids 221 to 249 become duct
		/// connectors and ids 301 to 379 become pipe connectors. Every connector, matched or not,
		/// gets the position-and-direction creation method and the XYZconnectorHolder holder.
		/// Parameter names carry a suffix from the connector's position so that several connectors
		/// on one family do not share a parameter.
		/// </summary>
		public override void setConnectorParams()
		{
            CRevFamilyConnector conn = null;
            string iStr = null;

            // If more than one connector, create specific parameter for each connector.
            int index = (m_rfaConnectors.Count > 1) ? 1 : 0;
            
            // With a single connector the index starts at 0 and names get no suffix (MC_R,
            // concLocR). With three connectors the suffixes are 1, 2 and 3 (MC_R1 up to
            // concDirPhi3). The index grows for every connector, including ones no branch matches,
            // so a suffix always reflects the list position.
            foreach (CRevFamilyConnector rfaconn in m_rfaConnectors)
            {
                conn = rfaconn;

                // Zero occurs only when the list holds exactly one connector, since a list of
                // several starts counting at 1.
                if (index == 0)
                {
                    iStr = "";
                }
                else
                {
                    iStr = System.Convert.ToString(index);
                }

                // Ids 230 and 240 lie in the duct range but in none of the sub-ranges below. They
                // still get the Duct discipline and the shape and holder parameters, but this
                // method sets no duct system type for them.
                if (conn.qmdTypeID >= 221 && conn.qmdTypeID <= 249) // ducting connectors
                {
                    conn.mepDiscipline = CMepDiscipline.Duct;

                    // The sub-range picks the duct system type and the fixed values written to the
                    // connector's built-in parameters. Outdoor air also binds a further parameter
                    // to magi_ducting_qv.
                    if (conn.qmdTypeID >= 221 && conn.qmdTypeID <= 229) // supply air
                    {
                        conn.dSystemType = Autodesk.Revit.DB.Mechanical.DuctSystemType.SupplyAir;
                        conn.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue((int)2));
                    }

                    else if (conn.qmdTypeID >= 231 && conn.qmdTypeID <= 239) // outdoor air
                    {
                        conn.dSystemType = Autodesk.Revit.DB.Mechanical.DuctSystemType.SupplyAir;
                        conn.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue((int)1));
                        conn.connectorParamsAdd((BuiltInParameter)(-1140221), new CRevParamValue((int)1));
                        conn.connectorParamsAdd((BuiltInParameter)(-1013405), "magi_ducting_qv");
                    }
                    else if (conn.qmdTypeID >= 241 && conn.qmdTypeID <= 249) // extract air
                    {
                        conn.dSystemType = Autodesk.Revit.DB.Mechanical.DuctSystemType.ReturnAir;
                        conn.connectorParamsAdd((BuiltInParameter)(-1140219), new CRevParamValue((int)1));
                    }

                    // The round and rectangular checks are independent. If the parameter string
                    // holds both "MC_R" and "MC_B" for this suffix, the shape parameter is added
                    // twice and the rectangular value is the later one.
                    if (m_rfaParams.Contains("MC_R" + iStr + "="))
                    {
                        // The shape depends on the keys in m_rfaParams for this connector's
                        // suffix. For example, connector 2 counts as round only when the string
                        // holds "MC_R2=".
                        conn.connectorParamsAdd((BuiltInParameter)(-1133400), new CRevParamValue((int)CConnectorDimension.Round));                        
                        if (!isParametric)  // else included in family.rfa parameter MC_R.
                        {
                           conn.connectorParamsAdd((BuiltInParameter)(-1133401), "MC_R" + iStr, ParameterType.HVACDuctSize, BuiltInParameterGroup.PG_MECHANICAL, false);
                        }
                    }

                    if (m_rfaParams.Contains("MC_B" + iStr + "="))
                    {
                        conn.connectorParamsAdd((BuiltInParameter)(-1133400), new CRevParamValue((int)CConnectorDimension.Rectangular)); 
                        if (!isParametric)  // else included in family.rfa parameter MC_B.
                        {
                          // Rectangular ducts get two size parameters, MC_B and MC_H with the same
                          // suffix, both typed as HVAC duct sizes.
                          conn.connectorParamsAdd((BuiltInParameter)(-1133403), "MC_B"+iStr, ParameterType.HVACDuctSize, BuiltInParameterGroup.PG_MECHANICAL, false);
                          conn.connectorParamsAdd((BuiltInParameter)(-1133404), "MC_H"+iStr, ParameterType.HVACDuctSize, BuiltInParameterGroup.PG_MECHANICAL, false);
                        }
                    }
                      
                    // Five holder parameters, one length and four angles, drive where the
                    // connector sits and which way it points. Each name carries the suffix, so
                    // every connector's holder has its own set.
                    conn.holderParamsAdd("concLocR", "concLocR" + iStr, ParameterType.Length, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concLocTheta", "concLocTheta" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concLocPhi", "concLocPhi" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concDirTheta", "concDirTheta" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concDirPhi", "concDirPhi" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                }
                      
                if (conn.qmdTypeID >= 301 && conn.qmdTypeID <= 379) // plumbing  
                {
                    conn.mepDiscipline = CMepDiscipline.Pipe;
                    // Plumbing connectors also record their own type id as text, so a connector
                    // with id 345 stores "345".
                    conn.connectorParamsAdd((BuiltInParameter)(-1140000), new CRevParamValue(System.Convert.ToString(conn.qmdTypeID))); // for filtering

                    // Each sub-range sets the pipe system type and binds one parameter to a magi
                    // flow name: magi_cooling_qv for 341 to 349 and 371 to 379, magi_piping_qv
                    // otherwise. It also writes a second parameter: 1 for ids 301 to 349 and 2 for
                    // ids 351 to 379.
                    if (conn.qmdTypeID >= 301 && conn.qmdTypeID <= 319) // domestic hot and cold water
                    {
                        conn.pSystemType = Autodesk.Revit.DB.Plumbing.PipeSystemType.Global;
                        conn.connectorParamsAdd((BuiltInParameter)(-1140213), "magi_piping_qv");
                        conn.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue((int)1));
                    }

                    else if (conn.qmdTypeID >= 321 && conn.qmdTypeID <= 329) // heating water supply
                    {
                        conn.pSystemType = Autodesk.Revit.DB.Plumbing.PipeSystemType.SupplyHydronic;
                        conn.connectorParamsAdd((BuiltInParameter)(-1140213), "magi_piping_qv");
                        conn.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue((int)1));
                    }
                    else if (conn.qmdTypeID >= 331 && conn.qmdTypeID <= 339) // heating water return
                    {
                        conn.pSystemType = Autodesk.Revit.DB.Plumbing.PipeSystemType.SupplyHydronic;
                        conn.connectorParamsAdd((BuiltInParameter)(-1140213), "magi_piping_qv");
                        conn.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue((int)1));
                    }
                    else if (conn.qmdTypeID >= 341 && conn.qmdTypeID <= 349) // cooling water supply
                    {
                        conn.pSystemType = Autodesk.Revit.DB.Plumbing.PipeSystemType.SupplyHydronic;
                        conn.connectorParamsAdd((BuiltInParameter)(-1140213), "magi_cooling_qv");
                        conn.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue((int)1));
                    }

                    else if (conn.qmdTypeID >= 351 && conn.qmdTypeID <= 359) // HVAC duct drain
                    {
                        conn.pSystemType = Autodesk.Revit.DB.Plumbing.PipeSystemType.ReturnHydronic;
                        conn.connectorParamsAdd((BuiltInParameter)(-1140213), "magi_piping_qv");
                        conn.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue((int)2));
                    }
                    else if (conn.qmdTypeID >= 361 && conn.qmdTypeID <= 369) // HVAC duct humidification
                    {
                        conn.pSystemType = Autodesk.Revit.DB.Plumbing.PipeSystemType.ReturnHydronic;
                        conn.connectorParamsAdd((BuiltInParameter)(-1140213), "magi_piping_qv");
                        conn.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue((int)2));
                    }
                    else if (conn.qmdTypeID >= 371 && conn.qmdTypeID <= 379) // HVAC duct humidification other
                    {
                        conn.pSystemType = Autodesk.Revit.DB.Plumbing.PipeSystemType.ReturnHydronic;
                        conn.connectorParamsAdd((BuiltInParameter)(-1140213), "magi_cooling_qv");
                        conn.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue((int)2));
                    }
                    else // if qmd type id is undefined, create dummy type connector
                    {
                        // Gap ids such as 320 or 350 land here and get the same settings as
                        // domestic water.
                        conn.pSystemType = Autodesk.Revit.DB.Plumbing.PipeSystemType.Global;
                        conn.connectorParamsAdd((BuiltInParameter)(-1140213), "magi_piping_qv");
                        conn.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue((int)1));
                    }

                    // Written for every plumbing connector after the sub-range choice, always with
                    // the value 1.
                    conn.connectorParamsAdd((BuiltInParameter)(-1140249), new CRevParamValue((int)1));

                    if (!isParametric)  // else included in family.rfa parameter MC_R.
                    {
                        conn.connectorParamsAdd((BuiltInParameter)(-1133401), "MC_R" + iStr, ParameterType.PipeSize, BuiltInParameterGroup.PG_MECHANICAL, true);
                    }
                    conn.holderParamsAdd("concLocR", "concLocR" + iStr, ParameterType.Length, BuiltInParameterGroup.PG_GEOMETRY, true);
                    conn.holderParamsAdd("concLocTheta", "concLocTheta" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, true);
                    conn.holderParamsAdd("concLocPhi", "concLocPhi" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, true);
                    conn.holderParamsAdd("concDirTheta", "concDirTheta" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, true);
                    conn.holderParamsAdd("concDirPhi", "concDirPhi" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, true);
                }

                // Reached for every connector, including ids outside both ranges that
                // skipConnector still keeps, such as 201 to 220 or 380 to 399. Those connectors
                // get only this creation method and the holder family and symbol names.
                conn.creationMethod = CConnectorCreationMethod.PositionDirectionParameterized;
                conn.holderFamilyName = "XYZconnectorHolder";
                conn.holderSymbolName = "XYZconnectorHolder";
                index = index + 1;
            }
		}

        /// <summary>
        /// Keeps connectors with type ids 201 to 399 inclusive and skips all others, so 200 and 400
        /// are both skipped. true means skip, and the result is marshalled as a one-byte boolean.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
		public override bool skipConnector(int qmdConnectorTypeId)
		{
			bool skip;
            if (qmdConnectorTypeId >= 201 && qmdConnectorTypeId <= 399) // for boxes
			{
                 skip = false;
			}
            else
            {
                 skip = true;               
            }
            return skip;
 		}
    } // CFanCoilFamily 

	///////////////////////////////////////////////////////////////

    public class CPipeComponentFamily : CProductFamily
    {
        // 3D
        protected double m_pipeSize;
        // structure modeling instances
        protected unsafe CQpdSize* m_shapeSize;

        /// <summary>
        /// Pipe size given at construction. setRfaParams halves it for the connector radius and
        /// writes it unchanged as W2D.
        /// </summary>
        public double pipeSize
        {
            get
            {
                return m_pipeSize;
            }
        }

        /// <summary>
        /// Unmanaged shape record owned by this family, or null when the product has none. The code
        /// reads it as at least three consecutive floats for L2D, W2D and the magi_length,
        /// magi_width and magi_height symbol values.
        /// </summary>
        public unsafe CQpdSize* shapeSize
        {
            get
            {
                return m_shapeSize;
            }
        }

        /// <summary>
        /// Returns Symbolic only when there is neither a 2D file name nor a 2D symbol model; either
        /// one gives Plan.
        /// </summary>
        public override unsafe int geometryVisibility
        {
            get
            {
                if (String.IsNullOrEmpty(m_twoDFilename) && m_mcs2Dsymbol == null)
                {
                    return (int)CProductFamilyGeometryVisibility.Symbolic;
                }
                else
                {
                    return (int)CProductFamilyGeometryVisibility.Plan;
                }
            }
        }

 
        /// <summary>
        /// Takes ownership of the shapeSize pointer, which releaseShapeSize later deletes. If the
        /// field assignments throw, the createOk pattern runs this class's Dispose.
        /// </summary>
        public unsafe CPipeComponentFamily(int partClassId, int rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* m_mcs2Dsymbol, double pipeSize, CQpdSize* shapeSize) :
                   base(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, m_mcs2Dsymbol)
        {
            bool createOk = false;
            try
            {
                // Settings
                m_pipeSize = pipeSize;
                m_shapeSize = shapeSize;              
 
                createOk = true;
            }
            finally
            {
                if (!createOk)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>
        /// In this class releaseAll covers only the shape record, so the disposing and finalizing
        /// paths release the same resource.
        /// </summary>
        private void releaseAll()
        {
            releaseShapeSize();
        }

        private unsafe void releaseShapeSize()
        {
            // Clearing the field after the delete lets this run again, from either Dispose path or
            // a failed constructor, without deleting the record twice.
            if (m_shapeSize != null)
        	{
                Module1.delete(m_shapeSize);
                m_shapeSize = null;
        	}
        }

        /// <summary>
        /// Adds the MC_R radius for connector types 301 to 319, then L2D and W2D. Each result
        /// replaces m_rfaParams, so later calls build on the earlier ones. For a pipe size of 50
        /// the radius passed is 25 and W2D becomes "50".
        /// </summary>
        public unsafe override void setRfaParams(CQbase* qb)
        {
            // Add required parameters for revit families
            double value;

            double pipeRadius;   

            // r is part of MC_R param MEP Connector bout missing, it's the radius istead of diamater.
            pipeRadius = this.m_pipeSize / 2.0;
            m_rfaParams = addMissingRfaParams(qb, m_rfaParams, 301, 319, pipeRadius);

            // Reads the first float of the native shape record; a product without one adds no L2D.
            if (this.m_shapeSize != null)
            {
                float dim0 = ((float*)this.m_shapeSize)[0];
                m_rfaParams = addMissingRfaParams(m_rfaParams, "L2D", dim0.ToString());
            }
       
            // W2D comes from the pipe size, not the shape record, so it is written even when
            // m_shapeSize is null.
            value = this.m_pipeSize;
            m_rfaParams = addMissingRfaParams(m_rfaParams, "W2D", value.ToString());       
        }

        /// <summary>
        /// Connectors with type ids 301 to 619 become Global pipe connectors. Each gets the value 0
        /// for two built-in parameters, a suffixed MC_R size for non-parametric families and the
        /// five suffixed holder parameters. Other connectors only advance the suffix index; with
        /// two connectors the names become MC_R1 and MC_R2.
        /// </summary>
        public override void setConnectorParams()
        {

            CRevFamilyConnector conn = null;

            string iStr = null;

            // If more than one connector, create specific parameter for each connector.
            int index = (m_rfaConnectors.Count > 1) ? 1 : 0;

            foreach (CRevFamilyConnector rfaconn in m_rfaConnectors)
            {
                conn = rfaconn;

                if (index == 0)
                {
                    iStr = "";
                }
                else
                {
                    iStr = System.Convert.ToString(index);
                }

                if (conn.qmdTypeID >= 301 && conn.qmdTypeID <= 619) // plumbing  
                {
                    conn.creationMethod = CConnectorCreationMethod.PositionDirectionParameterized;
                    conn.mepDiscipline = CMepDiscipline.Pipe;
                    conn.pSystemType = Autodesk.Revit.DB.Plumbing.PipeSystemType.Global;
                    conn.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue((int)0));
                    conn.connectorParamsAdd((BuiltInParameter)(-1140249), new CRevParamValue((int)0));
                    if (!isParametric)  // else included in family.rfa parameter MC_R.
                    {
                       conn.connectorParamsAdd((BuiltInParameter)(-1133401), "MC_R" + iStr, ParameterType.PipeSize, BuiltInParameterGroup.PG_MECHANICAL, false);
                    }
                    conn.holderParamsAdd("concLocR", "concLocR" + iStr, ParameterType.Length, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concLocTheta", "concLocTheta" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concLocPhi", "concLocPhi" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concDirTheta", "concDirTheta" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concDirPhi", "concDirPhi" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderFamilyName = "XYZconnectorHolder";
                    conn.holderSymbolName = "XYZconnectorHolder";
                }
                index = index + 1;
            }
        }

        /// <summary>
        /// Keeps connector types 301 to 379 inclusive and skips every other id; true means skip.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool skipConnector(int qmdConnectorTypeId)
        {
            if (qmdConnectorTypeId >= 301 && qmdConnectorTypeId <= 379) // just for compoent families
            {
                return false;
            }
            else
            {
                return true;
            } 
        }

        /// <summary>
        /// Adds exactly one IFC export entry per call, whose value depends only on m_partClassId.
        /// </summary>
        public override void setBuiltInFamilyParams()
        {
            CBuiltInParam param = null;
            param = new CBuiltInParam(BuiltInParameter.IFC_EXPORT_ELEMENT_AS); 
            if (this.m_partClassId == 307)
            {
                param.valueInt = 4; // pipe
            }
            else
            {
                 param.valueInt = 20; // fabrication part
            }
            m_builtInFamilyParams.Add(param);
        }
 
        /// <summary>
        /// Declares five family parameters: a 2D angle starting at 0, the W2D, L2D and L2D_Min
        /// lengths starting at 10, and a yes/no Use Minimum Symbol Size flag starting off. W2D and
        /// L2D share their names with the keys setRfaParams writes into m_rfaParams.
        /// </summary>
        public unsafe override void addFamilyParams(CQbase* qb)
        {                                   
            CFamilyParameter param = null;

            param = new CFamilyParameter("ang2D", ParameterType.Angle, false);
            param.group = BuiltInParameterGroup.PG_GEOMETRY;
            param.valueDouble = 0;
            m_familyParams.Add(param);

            param = new CFamilyParameter("W2D", ParameterType.Length, true);
            param.group = BuiltInParameterGroup.PG_GEOMETRY;
            param.valueDouble = 10; 
            m_familyParams.Add(param);

            param = new CFamilyParameter("L2D", ParameterType.Length, true);
            param.group = BuiltInParameterGroup.PG_GEOMETRY;
            param.valueDouble = 10; 
            m_familyParams.Add(param);

            param = new CFamilyParameter("L2D_Min", ParameterType.Length, true);
            param.group = BuiltInParameterGroup.PG_GEOMETRY;
            param.valueDouble = 10; 
            m_familyParams.Add(param);

            param = new CFamilyParameter("Use Minimum Symbol Size", ParameterType.YesNo, false);
            param.group = BuiltInParameterGroup.PG_GRAPHICS;
            param.valueInt = 0; 
            m_familyParams.Add(param);
        }

        [return: MarshalAs(UnmanagedType.U1)]
    	public override unsafe bool setSymbolParameters(FamilySymbol symbol)
		{
            // Writes the record's first three floats, in millimetres, as feet into magi_length,
            // magi_width and magi_height; 3048 mm becomes 10 feet. With no shape record nothing is
            // written. The method returns true in both cases.
            if (this.shapeSize != null) // not null
            { 
                // The unit (see CQpdSize.width) of dimensions is mm, Revit API expects dimensions in feet. 

                StaticUtils.setParameter(symbol, *(float*)this.shapeSize / 304.8, "magi_length");
                StaticUtils.setParameter(symbol, ((float*)this.shapeSize)[1] / 304.8, "magi_width");
                StaticUtils.setParameter(symbol, ((float*)this.shapeSize)[2] / 304.8, "magi_height");
            } // end of not null
            return true;
        }

        #region Execution_Engine_Destructor

        /// <summary>
        /// Disposing goes through releaseAll and the finalizer path goes straight to
        /// releaseShapeSize; here both free the same shape record. The finally blocks make the base
        /// class dispose even if releasing the record throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.releaseAll();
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
                    this.releaseShapeSize();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        #endregion //Execution_Engine_Destructor
    } // CPipeComponentFamily 


    /// <summary>
    /// Sewer variant of the pipe component. It keeps every connector, configures only ids 601 to
    /// 619, and replaces the built-in and family parameter steps with empty methods.
    /// </summary>
    public class CSewerComponentFamily : CPipeComponentFamily
    {
        /// <summary>
        /// Sets three connector options; the base constructor stores the pipe size and shape
        /// record. If an option assignment throws, base.Dispose(true) runs releaseAll and frees the
        /// shape record.
        /// </summary>
        public unsafe CSewerComponentFamily(int partClassId, int rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* m_mcs2Dsymbol, double pipeSize, CQpdSize* shapeSize) :
                   base(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, m_mcs2Dsymbol, pipeSize, shapeSize)
        {
            bool createOk = false;
            try
            {
                options.connectorsHasPositionParams = true;
                options.connectorsOnDemandAdd = true; // calls to update connector params
                options.connectorsRotationCheck = false; // No check for SewerComponents.
                
                // Settings
                // below in base class.
                
                createOk = true;
            }
            finally
            {
                if (!createOk)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Applies the MC_R radius to the wider range 301 to 619. Unlike the base, W2D comes from
        /// the shape record's second float rather than the pipe size, so with no shape record
        /// neither L2D nor W2D is added.
        /// </summary>
        public unsafe override void setRfaParams(CQbase* qb)
        {
            // Add required parameters for revit families
            double pipeRadius;

            // r is part of MC_R param MEP Connector bout missing, it's the radius istead of diamater; constraint.
            pipeRadius = this.m_pipeSize / 2.0;
            m_rfaParams = addMissingRfaParams(qb, m_rfaParams, 301, 619, pipeRadius);

            if (this.m_shapeSize != null)
            {
                float dim0 = ((float*)this.m_shapeSize)[0];
                m_rfaParams = addMissingRfaParams(m_rfaParams, "L2D", dim0.ToString());
      
                float dim1 = ((float*)m_shapeSize)[1];
                m_rfaParams = addMissingRfaParams(m_rfaParams, "W2D", dim1.ToString());
            }
        }


        /// <summary>
        /// Only ids 601 to 619 are configured. They get no fixed built-in values, only the Global
        /// system type, the Pipe discipline, the holder parameters and, for non-parametric
        /// families, MC_R.
        /// </summary>
        public override void setConnectorParams()
        {

            CRevFamilyConnector conn = null;

            string iStr = null;

            // If more than one connector, create specific parameter for each connector.
            int index = (m_rfaConnectors.Count > 1) ? 1 : 0;

            foreach (CRevFamilyConnector rfaconn in m_rfaConnectors)
            {
                conn = rfaconn;

                if (index == 0)
                {
                    iStr = "";
                }
                else
                {
                    iStr = System.Convert.ToString(index);
                }



                if (conn.qmdTypeID >= 601 && conn.qmdTypeID <= 619) // sewer
                {
                    conn.pSystemType = Autodesk.Revit.DB.Plumbing.PipeSystemType.Global;
                    conn.mepDiscipline = CMepDiscipline.Pipe;
                    conn.creationMethod = CConnectorCreationMethod.PositionDirectionParameterized;
                    conn.holderParamsAdd("concLocR", "concLocR" + iStr, ParameterType.Length, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concLocTheta", "concLocTheta" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concLocPhi", "concLocPhi" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concDirTheta", "concDirTheta" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concDirPhi", "concDirPhi" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    if (!isParametric)  // else included in family.rfa parameter MC_R.
                    {
                       conn.connectorParamsAdd((BuiltInParameter)(-1133401), "MC_R" + iStr, ParameterType.PipeSize, BuiltInParameterGroup.PG_MECHANICAL, false);
                    }
                    conn.holderFamilyName = "XYZconnectorHolder";
                    conn.holderSymbolName = "XYZconnectorHolder";
                }

                index = index + 1;
            }
        }

        /// <summary>
        /// Never skips a connector, whatever its type id, so every connector reaches
        /// setConnectorParams.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool skipConnector(int qmdConnectorTypeId)
        {
            bool skip = false;
            return skip;
        }

        public override void setBuiltInFamilyParams()
        {
            // return because base creates all required built in parameter params.
            return;
        }
 
        /// <summary>
        /// The empty override leaves out the five 2D family parameters that CPipeComponentFamily
        /// declares.
        /// </summary>
        public unsafe override void addFamilyParams(CQbase* qb)
        {
            return;
        }                     
    } // CSewerComponentFamily


    /// <summary>
    /// Gas variant that keeps the base connector options and family parameters but works on gas
    /// type ranges and adds no built-in family parameters.
    /// </summary>
    public class CGasComponentFamily : CPipeComponentFamily
    {
        /// <summary>
        /// The base constructor stores the pipe size and takes ownership of the shape record; no
        /// options change here.
        /// </summary>
        public unsafe CGasComponentFamily(int partClassId, int rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* m_mcs2Dsymbol, double pipeSize, CQpdSize* shapeSize) :
           base(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, m_mcs2Dsymbol, pipeSize, shapeSize)
        {
        }

        /// <summary>
        /// Same steps as the sewer version, except the MC_R radius applies to connector types 501
        /// to 599. A pipe size of 32 gives a radius of 16.
        /// </summary>
        public unsafe override void setRfaParams(CQbase* qb)
        {
            // Add required parameters for revit families
            double pipeRadius;

            // r is part of MC_R param MEP Connector but missing, it's the radius istead of diamater.
            pipeRadius = this.m_pipeSize / 2.0;
            m_rfaParams = addMissingRfaParams(qb, m_rfaParams, 501, 599, pipeRadius);

            if (this.m_shapeSize != null)
            {
                float dim0 = ((float*)this.m_shapeSize)[0];
                m_rfaParams = addMissingRfaParams(m_rfaParams, "L2D", dim0.ToString());

                float dim1 = ((float*)m_shapeSize)[1];
                m_rfaParams = addMissingRfaParams(m_rfaParams, "W2D", dim1.ToString());
            }
        }


        /// <summary>
        /// Ids 521 to 599 become OtherPipe connectors with suffixed names. Ids 541 to 550 write 2
        /// to the first fixed parameter and every other gas id writes 0, so 545 gets 2 and 551 gets
        /// 0.
        /// </summary>
        public override void setConnectorParams()
        {

            CRevFamilyConnector conn = null;

            string iStr = null;

            // If more than one connector, create specific parameter for each connector.
            int index = (m_rfaConnectors.Count > 1) ? 1 : 0;

            foreach (CRevFamilyConnector rfaconn in m_rfaConnectors)
            {
                conn = rfaconn;

                if (index == 0)
                {
                    iStr = "";
                }
                else
                {
                    iStr = System.Convert.ToString(index);
                }
                if (conn.qmdTypeID >= 521 && conn.qmdTypeID <= 599) // gas
                {
                    // gas valves require gas as medium
                    if (conn.qmdTypeID >= 541 && conn.qmdTypeID <= 550)
                    {
                        conn.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue((int)2));
                    }
                    else
                    {
                        conn.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue((int)0));
                    }

                    conn.creationMethod = CConnectorCreationMethod.PositionDirectionParameterized;
                    conn.mepDiscipline = CMepDiscipline.Pipe;
                    conn.pSystemType = Autodesk.Revit.DB.Plumbing.PipeSystemType.OtherPipe;
                    conn.connectorParamsAdd((BuiltInParameter)(-1140249), new CRevParamValue((int)0));

                    if (!isParametric)  // else included in family.rfa parameter MC_R.
                    {
                       conn.connectorParamsAdd((BuiltInParameter)(-1133401), "MC_R" + iStr, ParameterType.PipeSize, BuiltInParameterGroup.PG_MECHANICAL, false);
                    }
                    conn.holderParamsAdd("concLocR", "concLocR" + iStr, ParameterType.Length, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concLocTheta", "concLocTheta" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concLocPhi", "concLocPhi" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concDirTheta", "concDirTheta" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderParamsAdd("concDirPhi", "concDirPhi" + iStr, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
                    conn.holderFamilyName = "XYZconnectorHolder";
                    conn.holderSymbolName = "XYZconnectorHolder";
                }
                index = index + 1;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool skipConnector(int qmdConnectorTypeId)
        {
            // Keeps 521 to 599 inclusive and skips all others; true means skip.
            if (qmdConnectorTypeId >= 521 && qmdConnectorTypeId <= 599) // just gas
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// With this empty override, gas families add no IFC export entry. addFamilyParams is
        /// inherited, so the five 2D family parameters are still declared.
        /// </summary>
        public override void setBuiltInFamilyParams()
        {
            return;      
        }
    } // CGasComponentFamily  
}
