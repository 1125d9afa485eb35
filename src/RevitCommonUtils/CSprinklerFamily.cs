/*
 * Sets up a sprinkler family on top of the sewer point family. Reading the product data adds a
 * k-factor, a release temperature in degrees Celsius and a response time text to the inherited
 * pipe size. Connectors with type ids 301 to 319 or 481 to 489 become wet fire protection pipe
 * connectors, each with a shared flow parameter and position holder parameters.
 * setSymbolParameters then writes the three sprinkler values onto a family type.
 * readProductQpdData has to run before setRfaParams and setSymbolParameters, since both use the
 * stored values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace Welvidor.RevitCommonUtils
{
  public class CSprinklerFamily : CSewerPointFamily
  {
    /// <summary>
    /// The sprinkler values stay at 0 or the empty string until readProductQpdData runs.
    /// </summary>
    protected double m_kfactor;
    protected double m_releaseTemperature_C;
    protected string m_responseTime;

    public unsafe CSprinklerFamily(
      [In] int partClassId,
      [In] int rfaCategory,
      [In] string productId,
      [In] string rfaParams,
      [In] string familyName,
      [In] string symbolName,
      [In] string twoDFilename,
      [In] CMcSymbolModel* m_mcs2Dsymbol
    )
      : base(partClassId, rfaCategory, productId,
      rfaParams, familyName, symbolName,
      twoDFilename, m_mcs2Dsymbol)
    {
      bool constructed = false;
      try
      {
        base.options.connectorsHasPositionParams = true;
        base.options.connectorsOnDemandAdd = true;
        base.options.connectorsRotationCheck = false;
        this.m_kfactor = 0.0;
        this.m_releaseTemperature_C = 0.0;
        this.m_responseTime = "";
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

    [return: MarshalAs(UnmanagedType.U1)]
    protected override unsafe bool readProductQpdData([In] CQbase* qb)
    {
      // The base call also reads pipeSize, so a failure there returns false before any sprinkler
      // value is read.
      if (!base.readProductQpdData(qb))
      {
        return false;
      }
      this.m_kfactor = StaticUtils.StringToDouble(qpdValue(qb, "kfactor"));
      this.m_releaseTemperature_C = StaticUtils.StringToDouble(qpdValue(qb, "releaseTemperature"));
      // The response time is kept as raw text, without parsing.
      this.m_responseTime = qpdValue(qb, "responseTime");
      return true;
    }

    public override unsafe void setRfaParams(
      [In] CQbase* qb
      )
    {
      double radius = this.m_pipeSize / 2.0;
      // The id range passed here, 0x12d to 0x1e9, is 301 to 489, which is wider than the two
      // ranges setConnectorParams handles.
      this.m_rfaParams = base.addMissingRfaParams(
        qb, base.m_rfaParams, 0x12d, 0x1e9, radius);
    }

    public override void setConnectorParams()
    {
      CRevFamilyConnector current = null;
      int index = this.m_rfaConnectors.Count > 1 ? 1 : 0;
      using (List<CRevFamilyConnector>.Enumerator enumerator =
        this.m_rfaConnectors.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          current = enumerator.Current;
          string suffix = (index != 0) ? Convert.ToString(index) : "";
          // 0x1e1 to 0x1e9 is 481 to 489, and 0x12d to 0x13f is 301 to 319. Ids 320 to 480 are not
          // set up.
          bool isSprinklerConnector = (current.qmdTypeID >= 0x1e1
            && current.qmdTypeID <= 0x1e9)
            || (current.qmdTypeID >= 0x12d && current.qmdTypeID <= 0x13f);
          if (isSprinklerConnector)
          {
            current.pSystemType = PipeSystemType.FireProtectWet;
            current.mepDiscipline = CMepDiscipline.Pipe;
            current.creationMethod =
              CConnectorCreationMethod.PositionDirectionParameterized;
            // Every sprinkler connector takes its flow from the same family parameter,
            // magi_sprinkler_qv.
            current.connectorParamsAdd((BuiltInParameter)(-1140213),
              "magi_sprinkler_qv", (ParameterType)137, (BuiltInParameterGroup)(-5000113), true);
            current.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue(1));
            current.connectorParamsAdd((BuiltInParameter)(-1140249), new CRevParamValue(1));

            current.holderParamsAdd("concLocR",
              "concLocR" + suffix, ParameterType.Length, (BuiltInParameterGroup)(-5000101), false);
            current.holderParamsAdd("concLocTheta",
              "concLocTheta" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
            current.holderParamsAdd("concLocPhi",
              "concLocPhi" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
            current.holderParamsAdd("concDirTheta",
              "concDirTheta" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
            current.holderParamsAdd("concDirPhi",
              "concDirPhi" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);

            if (!this.isParametric)
            {
              current.connectorParamsAdd((BuiltInParameter)(-1133401),
                "MC_R" + suffix, (ParameterType)143, (BuiltInParameterGroup)(-5000113), false);
            }
            current.holderFamilyName = "XYZconnectorHolder";
            current.holderSymbolName = "XYZconnectorHolder";
          }
          index++;
        }
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool setSymbolParameters([In] FamilySymbol symbol)
    {
      StaticUtils.setParameter(
        symbol, this.m_kfactor, (BuiltInParameter)(-1140264));
      // The Celsius value is converted to kelvin by adding 273.15, so 68 °C is written as 341.15.
      StaticUtils.setParameter(symbol,
        this.m_releaseTemperature_C + 273.15, BuiltInParameter.RBS_FP_SPRINKLER_TEMPERATURE_PARAM);
      StaticUtils.setParameter(symbol, this.m_responseTime, "magi_response_time");
      // Returns true whatever the setParameter calls do.
      bool result = true;
      return(result);
    }
  }
}
