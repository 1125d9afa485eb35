/*
 * Sets up a water point family on the sewer point base. It picks a family template by device type,
 * always shows plan geometry and adds the MC_R radius entry to the family parameter text. For some
 * device types it also adds two Yes/No family parameters. Its constructor turns off connector
 * position parameters and on-demand adding, and setConnectorParams is empty, so connectors get no
 * parameters from this class.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace Welvidor.RevitCommonUtils
{
  public class CWaterPointFamily : CSewerPointFamily
  {
    public unsafe CWaterPointFamily(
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
        // These run after the base constructor, so they replace the true values it set.
        base.options.connectorsHasPositionParams = false;
        base.options.connectorsOnDemandAdd = false;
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

    public override string familyTemplate
    {
      get
      {
        string result;
        // Device type N2 gets the hot and cold template. Any other value, including null, gets the
        // cold-only template.
        if (m_deviceType == "N2")
        {
          result = @"\Water_Device_Hot_Cold.rfa";
        }
        else
        {
          result = @"\Water_Device_Cold.rfa";
        }
        return(result);
      }
    }

    public override int geometryVisibility
    {
      get
      {
        return (int)CProductFamilyGeometryVisibility.Plan;
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool init([In] CQbase* qb)
    {
      bool result;
      if (!base.init(qb))
      {
        result = false;
      }
      else
      {
        result = true;
      }
      return result;
    }

    public override unsafe void setRfaParams([In] CQbase* qb)
    {
      double radius = this.m_pipeSize / 2.0;
      // The radius is formatted with the current culture, so a pipe size of 15 gives "7.5" where
      // the decimal separator is a period.
      this.m_rfaParams = base
       .addMissingRfaParams(this.m_rfaParams, "MC_R", radius.ToString());
    }

    public override void setConnectorParams()
    {
    }

    public override unsafe void addFamilyParams([In] CQbase* qb)
    {
      CFamilyParameter constantFlowParam;
      CFamilyParameter firehydrantParam = null;
      constantFlowParam = null;
      // Only device types F, CC and CH get the two parameters, both with value 0. Other types add
      // nothing, and the base version is not called.
      if (m_deviceType == "F" || m_deviceType == "CC" || m_deviceType == "CH")
      {
        firehydrantParam = new CFamilyParameter("Firehydrant", ParameterType.YesNo, false);
        firehydrantParam.group = BuiltInParameterGroup.PG_MECHANICAL;
        firehydrantParam.valueInt = 0;
        m_familyParams.Add(firehydrantParam);
        constantFlowParam = new CFamilyParameter("ConstantFlow", ParameterType.YesNo, false);
        constantFlowParam.group = BuiltInParameterGroup.PG_MECHANICAL;
        constantFlowParam.valueInt = 0;
        m_familyParams.Add(constantFlowParam);
      }
    }
  }
}
