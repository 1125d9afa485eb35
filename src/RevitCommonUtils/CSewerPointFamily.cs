/*
 * Sets up a sewer point family. It reads a pipe size from the product data and uses half of it as
 * the radius when filling missing family parameters for connector type ids 601 to 619. Each
 * connector in that range becomes a sanitary pipe connector with position holder parameters.
 * readProductQpdData must run before setRfaParams, because the radius comes from m_pipeSize, which
 * is 0 until then. The sprinkler and water point families derive from this class and reuse its
 * pipe size.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace Welvidor.RevitCommonUtils
{
  public class CSewerPointFamily : CProductFamily
  {
    /// <summary>
    /// Pipe size from the product data; it is 0 until readProductQpdData runs. setRfaParams here
    /// and in derived classes halves it to get a radius.
    /// </summary>
    protected double m_pipeSize;

    public unsafe CSewerPointFamily(
      [In] int partClassId,
      [In] int rfaCategory,
      [In] string productId,
      [In] string rfaParams,
      [In] string familyName,
      [In] string symbolName,
      [In] string twoDFilename,
      [In] CMcSymbolModel* m_mcs2Dsymbol
    )
      :base(partClassId, rfaCategory, productId,
      rfaParams, familyName, symbolName,
      twoDFilename, m_mcs2Dsymbol , 0)
    {
      // If the try block throws, the flag stays false and the finally block disposes the base
      // part.
      bool constructed = false;
      try
      {
        this.m_pipeSize = 0.0;
        base.options.connectorsHasPositionParams = true;
        base.options.connectorsOnDemandAdd = true;
        base.options.connectorsRotationCheck = false;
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
      if (!base.readProductQpdData(qb))
      {
        return false;
      }
      this.m_pipeSize = StaticUtils.StringToDouble(qpdValue(qb, "pipeSize"));
      return true;
    }

    public double pipeSize
    {
      get
      {
        return(this.m_pipeSize);
      }
    }

    public override unsafe int geometryVisibility
    {
      get
      {
        int result;
        // Symbolic visibility is chosen only when there is neither a 2D file name nor a 2D symbol.
        // Either one alone gives plan visibility.
        if (string.IsNullOrEmpty(this.m_twoDFilename) && this.m_mcs2Dsymbol == null)
        {
          result = (int)CProductFamilyGeometryVisibility.Symbolic;
        }
        else
        {
          result = (int)CProductFamilyGeometryVisibility.Plan;
        }
        return(result);
      }
    }

    public override unsafe void setRfaParams(
      [In] CQbase* qb
      )
    {
      // For example, a pipe size of 110 gives a radius of 55. The range 0x259 to 0x26b is ids 601
      // to 619, the same range setConnectorParams handles.
      double radius = this.m_pipeSize / 2.0;
      this.m_rfaParams = base.addMissingRfaParams(
        qb, base.m_rfaParams, 0x259, 0x26b, radius);
    }

    public override void setConnectorParams()
    {
      CRevFamilyConnector current = null;
      // Suffixes are empty for a single connector; otherwise they are 1, 2 and so on by list
      // position, counting skipped connectors too.
      int index = this.m_rfaConnectors.Count > 1 ? 1 : 0;
      using (List<CRevFamilyConnector>.Enumerator enumerator =
        this.m_rfaConnectors.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          current = enumerator.Current;
          string suffix = (index != 0) ? Convert.ToString(index) : "";
          if (current.qmdTypeID >= 0x259 && current.qmdTypeID <= 0x26b)
          {
            current.pSystemType = PipeSystemType.Sanitary;
            current.mepDiscipline = CMepDiscipline.Pipe;
            current.creationMethod =
              CConnectorCreationMethod.PositionDirectionParameterized;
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
            // Every sanitary connector gets the value 1 for this parameter.
            current.connectorParamsAdd((BuiltInParameter)(-1140223), new CRevParamValue(1));
            // Connector 601 alone gets the Flow_Sewer family flow parameter and the values 2 and
            // 1. Every other id in the range gets only the value 1.
            if (current.qmdTypeID == 601)
            {
              current.connectorParamsAdd((BuiltInParameter)(-1140213),
                "Flow_Sewer", (ParameterType)137, (BuiltInParameterGroup)(-5000113), true);
              current.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue(2));
              current.connectorParamsAdd((BuiltInParameter)(-1140249), new CRevParamValue(1));
            }
            else
            {
              current.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue(1));
            }
            current.holderFamilyName = "XYZconnectorHolder";
            current.holderSymbolName = "XYZconnectorHolder";
          }
          index++;
        }
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool skipConnector([In] int qmdConnectorTypeId)
    {
      // Returns false for any id, so this class skips no connector. The sprinkler and water point
      // families inherit this unless they override it.
      bool skip = false;
      return(skip);
    }
  }
}
