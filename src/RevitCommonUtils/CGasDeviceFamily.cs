/*
 * Describes a gas device family whose pipe connectors are built through parameterised connector
 * holders. The constructor turns on connector position parameters and on-demand connectors and
 * turns off the rotation check. readProductQpdData reads the product's pipe size after the base
 * data, and setRfaParams passes half of that size for connector type ids 501–520.
 * setConnectorParams then gives each pipe connector instance parameters for location and
 * direction, plus radius and flow bindings. skipConnector returns false for every connector.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using System;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Welvidor.RevitCommonUtils
{
  public class CGasDeviceFamily : CProductFamily
  {
    protected double m_pipeSize;

    public unsafe CGasDeviceFamily(int partClassId, int rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* m_mcs2Dsymbol, Int16 hostType)
      : base(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, m_mcs2Dsymbol, hostType)
    {
      // If setting the options throws, completionStatus stays false and the finally block disposes
      // the base part before the exception leaves the constructor.
      bool completionStatus = false;
      try
      {
        m_pipeSize = 0.0;

        options.connectorsHasPositionParams = true;
        options.connectorsOnDemandAdd = true;
        options.connectorsRotationCheck = false;
        completionStatus = true;
      }
      finally
      {
        if (completionStatus != true)
        {
          base.Dispose(true);
        }
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    protected override unsafe bool readProductQpdData(CQbase* qb)
    {
      // When the base read fails, pipeSize is not read and keeps the 0.0 set by the constructor.
      if (!base.readProductQpdData(qb))
      {
        return false;
      }
      m_pipeSize = StaticUtils.StringToDouble(qpdValue(qb, "pipeSize"));
      return true;
    }

    //public interface
    #region public interface
    public double pipeSize
    {
      get
      {
        return m_pipeSize;
      }
    }
    #endregion


    //public override
    #region public overrides
    public override unsafe int geometryVisibility
    {
      get
      {
        Int32 returnValue = 0;
        if (string.IsNullOrEmpty(m_twoDFilename) && m_mcs2Dsymbol == null)
        {
          returnValue = (int)CProductFamilyGeometryVisibility.Symbolic;
        }
        else
        {
          returnValue = (int)CProductFamilyGeometryVisibility.Plan;
        }

        return returnValue;
      }
    }
    public override unsafe void setRfaParams(CQbase* qb)
    {
      //PART rfa
      double value = m_pipeSize / 2.0;
      // Half the pipe size goes to type ids 501–520, the same pipe-connector range that
      // setConnectorParams handles; a pipe size of 50 gives 25.
      m_rfaParams = addMissingRfaParams(qb, m_rfaParams, 501, 520, value);
    }
    public override void setConnectorParams()
    {

      CRevFamilyConnector conn = null;
      string instanceParamSuffix = null;
      int i = 1;
      // Suffixes number every connector in list order, non-pipe ones included, starting at "1"
      // when there are several, so three connectors give 1, 2 and 3. A single connector gets
      // parameter names with no suffix.
      if (m_rfaConnectors.Count > 1)
      { instanceParamSuffix = "1"; }
      else
      { instanceParamSuffix = ""; }

      foreach (CRevFamilyConnector iter in m_rfaConnectors)
      {
        conn = iter;
        // Connectors outside 501–520 get no settings here but still advance the suffix counter.
        if (conn.qmdTypeID >= 501 && conn.qmdTypeID <= 520)
        {	//pipe connectors
          conn.pSystemType = PipeSystemType.UndefinedSystemType;

          conn.mepDiscipline = CMepDiscipline.Pipe;
          conn.creationMethod = CConnectorCreationMethod.PositionDirectionParameterized;

          //connector location and direction have to be as instance parameters, because their values might have to be changed later
          //	if parameterized
          conn.holderParamsAdd("concLocR", "concLocR" + instanceParamSuffix, ParameterType.Length, BuiltInParameterGroup.PG_GEOMETRY, false);
          conn.holderParamsAdd("concLocTheta", "concLocTheta" + instanceParamSuffix, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
          conn.holderParamsAdd("concLocPhi", "concLocPhi" + instanceParamSuffix, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
          conn.holderParamsAdd("concDirTheta", "concDirTheta" + instanceParamSuffix, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);
          conn.holderParamsAdd("concDirPhi", "concDirPhi" + instanceParamSuffix, ParameterType.Angle, BuiltInParameterGroup.PG_GEOMETRY, false);


          //	if nominal diameter is missing
          if (isParametric == false)
          { conn.connectorParamsAdd(BuiltInParameter.CONNECTOR_RADIUS, "MC_R" + instanceParamSuffix, ParameterType.PipeSize, BuiltInParameterGroup.PG_GENERAL, false); }

          //	QV-dimensioning
          conn.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_PARAM, "magi_piping_qv");

          // Classification and flow direction are fixed values rather than instance parameters, so
          // they are the same on every pipe connector.
          conn.connectorParamsAdd(BuiltInParameter.RBS_PIPE_CONNECTOR_SYSTEM_CLASSIFICATION_PARAM, new CRevParamValue(1));
          conn.connectorParamsAdd(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, new CRevParamValue(1));

          // Every pipe connector uses the same holder family and symbol name.
          conn.holderFamilyName = "XYZconnectorHolder";
          conn.holderSymbolName = "XYZconnectorHolder";
        }
        i++;
        instanceParamSuffix = System.Convert.ToString(i);
      }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool skipConnector(Int32 qmdConnectorTypeId)
    {
      bool returnValue = false;
      return returnValue;
    }
    #endregion public overrides
  }
}
