/*
 * Builds the connector setup for a pipe manifold family from product data. readProductQpdData
 * first lets the base class read its data, then stores a sub-type code and the supply and return
 * main counts as shorts. setConnectorParams uses those three values to label each connector as a
 * main or a branch and, for sub-type 2, to give each connector numbered flow parameters. It makes
 * two passes over m_rfaConnectors: the first assigns parameters and builds sum formulas, and the
 * second attaches those formulas to the main flow parameters. The product data must therefore be
 * read before setConnectorParams is called.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace Welvidor.RevitCommonUtils
{
  public class CManifoldFamily : CPipeComponentFamily
  {
    /// <summary>
    /// Sub-type code from the product data. setConnectorParams handles 1 and 2; with any other
    /// value, connectors get only the shared position setup.
    /// </summary>
    private short m_subTypeCode;
    /// <summary>
    /// Number of supply main connections. Only the value 2 changes behaviour: the connector with
    /// type id 302 (sub-type 1) or 322 (sub-type 2) then becomes a second supply main instead of a
    /// branch.
    /// </summary>
    private short m_supplyMainConnections;
    /// <summary>
    /// Number of return main connections. Only the value 2 matters: it turns the connector with
    /// type id 352 into a second return main under sub-type 2.
    /// </summary>
    private short m_returnMainConnections;

    /// <summary>
    /// The options set below let connectors carry position parameters and be added on demand,
    /// without a rotation check. The three fields stay at 0 until readProductQpdData fills them.
    /// </summary>
    public unsafe CManifoldFamily(
      [In] int partClassId,
      [In] int rfaCategory,
      [In] string productId,
      [In] string rfaParams,
      [In] string familyName,
      [In] string symbolName,
      [In] string twoDFilename,
      [In] CMcSymbolModel* m_mcs2Dsymbol,
      [In] double pipeSize,
      [In] CQpdSize* shapeSize
    )
      : base(
      partClassId, rfaCategory, productId,
      rfaParams, familyName, symbolName,
      twoDFilename, m_mcs2Dsymbol, pipeSize, shapeSize)
    {
      // The flag stays false if anything in the try block throws, so the finally block disposes
      // the base part before the exception leaves the constructor.
      bool constructed = false;
      try
      {
        base.options.connectorsHasPositionParams = true;
        base.options.connectorsOnDemandAdd = true;
        base.options.connectorsRotationCheck = false;
        this.m_subTypeCode = 0;
        this.m_supplyMainConnections = 0;
        this.m_returnMainConnections = 0;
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
      // Returns false if the base class could not read its product data, and leaves the three
      // fields at their previous values.
      if (!base.readProductQpdData(qb))
      {
        return false;
      }
      // Each value is parsed as a double and cast to short, which drops any fraction toward zero:
      // "2.0" gives 2, and so does "2.9".
      this.m_subTypeCode = (short)StaticUtils.StringToDouble(qpdValue(qb, "subType"));
      this.m_supplyMainConnections = (short)StaticUtils.StringToDouble(qpdValue(qb, "supplyMains"));
      this.m_returnMainConnections = (short)StaticUtils.StringToDouble(qpdValue(qb, "returnMains"));
      return true;
    }

    public override int geometryVisibility
    {
      get
      {
        return(base.geometryVisibility);
      }
    }

    public override void setConnectorParams()
    {
      CRevFamilyConnector current = null;
      CRevFamilyParam flowParam = null;
      string suffix = null;
      // Suffixes are empty for a single connector and start at 1 when there are several. index
      // advances for every connector, including ones outside the handled type range, so suffixes
      // follow list position and can skip numbers, e.g. "1" then "3".
      int index = this.m_rfaConnectors.Count > 1 ? 1 : 0;
      // Branch and flow counters, kept separately for supply and return and advanced in list
      // order, so the order of m_rfaConnectors decides the numbering.
      int supplyBranchNo = 1;
      int returnBranchNo = 1;
      int supplyFlowNo = 1;
      int returnFlowNo = 1;
      // Sum formulas built in the first pass and assigned to the main flow parameters in the
      // second pass. They only grow under sub-type 2.
      string supplyFormula = "";
      string returnFormula = "";
      using (List<CRevFamilyConnector>.Enumerator enumerator = this.m_rfaConnectors.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          current = enumerator.Current;
          suffix = (index != 0) ? Convert.ToString(index) : "";
          // Only connectors with type ids 301 to 379 are set up. Any other connector is left
          // untouched but still advances index.
          if (current.qmdTypeID >= 301 && current.qmdTypeID <= 379)
          {
            // Sub-type 0, a manifold the database gives no sub-type, matches neither branch, so
            // connectors only get the position parameters and holder below.
            if (this.m_subTypeCode == 1)
            {
              // Sub-type 1 puts every connector in the range into one global system. 301 is the
              // first main, and 302 is the second main when there are two supply mains. Every
              // other id, return ids included, becomes a numbered supply branch. Example with one
              // supply main and ids 301, 302, 303: Main_1_1, then Branch_1_1 with Flow 1, then
              // Branch_1_2 with Flow 2.
              current.pSystemType = PipeSystemType.Global;
              if (current.qmdTypeID == 301)
              {
                // The first main gets a name only, with no flow parameter.
                current.connectorParamsAdd((BuiltInParameter)(-1140000), new CRevParamValue("Main_1_1"));
              }
              else if (current.qmdTypeID == 302 && this.m_supplyMainConnections == 2)
              {
                current.connectorParamsAdd((BuiltInParameter)(-1140000), new CRevParamValue("Main_1_2"));
                current.connectorParamsAdd((BuiltInParameter)(-1140213), "Flow " + supplyFlowNo.ToString());
                supplyFlowNo++;
              }
              else
              {
                current.connectorParamsAdd((BuiltInParameter)(-1140000), new CRevParamValue("Branch_1_" + supplyBranchNo.ToString()));
                current.connectorParamsAdd((BuiltInParameter)(-1140213), "Flow " + supplyFlowNo.ToString());
                supplyFlowNo++;
                supplyBranchNo++;
              }
            }
            else if (this.m_subTypeCode == 2)
            {
              // Under sub-type 2, ids 321 to 349 are supply connectors and 351 to 379 are return
              // connectors. An id such as 301 or 350 passes the outer range check but falls in
              // neither of these, so it gets no system type and no flow parameters.
              if (current.qmdTypeID >= 321 && current.qmdTypeID <= 349)
              {
                current.pSystemType = PipeSystemType.SupplyHydronic;
                if (current.qmdTypeID == 321)
                {
                  current.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue(1));
                }
                else
                {
                  current.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue(2));
                }
                if (current.qmdTypeID == 321)
                {
                  current.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue(1));
                  current.connectorParamsAdd((BuiltInParameter)(-1140249), new CRevParamValue(1));
                  current.connectorParamsAdd((BuiltInParameter)(-1140000), new CRevParamValue("Main_1_1"));
                  // The supply main's flow is a family parameter. The second pass fills in its
                  // formula as the sum of the supply flow parameters.
                  flowParam = new CRevFamilyParam("Flow supply main", (ParameterType)137, (BuiltInParameterGroup)(-5000127), true, false, "");
                  current.connectorParamsAdd((BuiltInParameter)(-1140213), flowParam);
                }
                else if (current.qmdTypeID == 322 && this.m_supplyMainConnections == 2)
                {
                  // With two supply mains, connector 322 gets its own numbered flow parameter, and
                  // that name enters the supply formula, so its flow counts toward the main's
                  // total.
                  current.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue(2));
                  current.connectorParamsAdd((BuiltInParameter)(-1140249), new CRevParamValue(0));
                  current.connectorParamsAdd((BuiltInParameter)(-1140000), new CRevParamValue("Main_1_2"));
                  current.connectorParamsAdd((BuiltInParameter)(-1140213), "Flow supply " + supplyFlowNo.ToString());
                  flowParam = new CRevFamilyParam("Flow supply " + supplyFlowNo.ToString(), (ParameterType)137, (BuiltInParameterGroup)(-5000127), true, false, "");
                  current.connectorParamsAdd((BuiltInParameter)(-1140213), flowParam);
                  supplyFormula += "Flow supply " + supplyFlowNo.ToString();
                  supplyFlowNo++;
                }
                else
                {
                  current.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue(2));
                  current.connectorParamsAdd((BuiltInParameter)(-1140249), new CRevParamValue(0));
                  current.connectorParamsAdd((BuiltInParameter)(-1140000), new CRevParamValue("Branch_1_" + supplyBranchNo.ToString()));
                  flowParam = new CRevFamilyParam("Flow supply " + supplyFlowNo.ToString(), (ParameterType)137, (BuiltInParameterGroup)(-5000127), true, false, "");
                  current.connectorParamsAdd((BuiltInParameter)(-1140213), flowParam);
                  // A "+" is added only between terms. For example, branches with flow numbers 1
                  // and 2 give "Flow supply 1+Flow supply 2".
                  if (!string.IsNullOrEmpty(supplyFormula))
                  {
                    supplyFormula += "+";
                  }
                  supplyFormula += "Flow supply " + supplyFlowNo.ToString();
                  supplyBranchNo++;
                  supplyFlowNo++;
                }
              }
              else if (current.qmdTypeID >= 351 && current.qmdTypeID <= 379)
              {
                // Return connectors mirror the supply handling, using Main_2_ and Branch_2_ names,
                // their own counters and the return formula.
                current.pSystemType = PipeSystemType.ReturnHydronic;
                if (current.qmdTypeID == 351)
                {
                  current.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue(2));
                }
                else
                {
                  current.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue(1));
                }
                if (current.qmdTypeID == 351)
                {
                  current.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue(2));
                  current.connectorParamsAdd((BuiltInParameter)(-1140249), new CRevParamValue(1));
                  current.connectorParamsAdd((BuiltInParameter)(-1140000), new CRevParamValue("Main_2_1"));
                  // The return main's flow formula is set in the second pass from returnFormula,
                  // the same way as for the supply main.
                  flowParam = new CRevFamilyParam("Flow return main", (ParameterType)137, (BuiltInParameterGroup)(-5000127), true, false, "");
                  current.connectorParamsAdd((BuiltInParameter)(-1140213), flowParam);
                }
                else if (current.qmdTypeID == 352 && this.m_returnMainConnections == 2)
                {
                  current.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue(1));
                  current.connectorParamsAdd((BuiltInParameter)(-1140249), new CRevParamValue(0));
                  current.connectorParamsAdd((BuiltInParameter)(-1140000), new CRevParamValue("Main_2_2"));
                  flowParam = new CRevFamilyParam("Flow return " + returnFlowNo.ToString(), (ParameterType)137, (BuiltInParameterGroup)(-5000127), true, false, "");
                  current.connectorParamsAdd((BuiltInParameter)(-1140213), flowParam);
                  returnFormula += "Flow return " + returnFlowNo.ToString();
                  returnFlowNo++;
                }
                else
                {
                  current.connectorParamsAdd((BuiltInParameter)(-1140248), new CRevParamValue(1));
                  current.connectorParamsAdd((BuiltInParameter)(-1140249), new CRevParamValue(0));
                  current.connectorParamsAdd((BuiltInParameter)(-1140000), new CRevParamValue("Branch_2_" + returnBranchNo.ToString()));
                  flowParam = new CRevFamilyParam("Flow return " + returnFlowNo.ToString(), (ParameterType)137, (BuiltInParameterGroup)(-5000127), true, false, "");
                  current.connectorParamsAdd((BuiltInParameter)(-1140213), flowParam);
                  if (!string.IsNullOrEmpty(returnFormula))
                  {
                    returnFormula += "+";
                  }
                  returnFormula += "Flow return " + returnFlowNo.ToString();
                  returnBranchNo++;
                  returnFlowNo++;
                }
              }
            }
            // Every connector in the range gets the pipe discipline, creation driven by position
            // and direction, and five holder parameters, whatever the sub-type. The suffix in the
            // holder parameter names keeps each connector's parameters distinct, e.g. concLocR1,
            // concLocR2.
            current.mepDiscipline = CMepDiscipline.Pipe;
            current.creationMethod = CConnectorCreationMethod.PositionDirectionParameterized;
            current.holderParamsAdd("concLocR", "concLocR" + suffix, ParameterType.Length, (BuiltInParameterGroup)(-5000101), false);
            current.holderParamsAdd("concLocTheta", "concLocTheta" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
            current.holderParamsAdd("concLocPhi", "concLocPhi" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
            current.holderParamsAdd("concDirTheta", "concDirTheta" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
            current.holderParamsAdd("concDirPhi", "concDirPhi" + suffix, ParameterType.Angle, (BuiltInParameterGroup)(-5000101), false);
            // The MC_R connector parameter is added only for non-parametric families.
            if (!this.isParametric)
            {
              current.connectorParamsAdd((BuiltInParameter)(-1133401), "MC_R" + suffix, (ParameterType)143, (BuiltInParameterGroup)(-5000113), false);
            }
            current.holderFamilyName = "XYZconnectorHolder";
            current.holderSymbolName = "XYZconnectorHolder";
          }
          index++;
        }
      }

      // The second pass runs only for sub-type 2, and only after the first pass, because the
      // formulas are complete only once every connector has been visited. Example: ids 321, 323,
      // 324, 351, 353 put "Flow supply 1+Flow supply 2" on Flow supply main and "Flow return 1" on
      // Flow return main.
      if (this.m_subTypeCode == 2)
      {
        using (List<CRevFamilyConnector>.Enumerator enumerator2 = this.m_rfaConnectors.GetEnumerator())
        {
          while (enumerator2.MoveNext())
          {
            CRevFamilyConnector connector = enumerator2.Current;
            using (List<CRevElementParam>.Enumerator enumerator3 = connector.connectorParams.GetEnumerator())
            {
              while (enumerator3.MoveNext())
              {
                CRevElementParam param = enumerator3.Current;
                // Parameters that carry only a fixed value have no family parameter and are passed
                // over.
                if (param.associatedFamilyParam == null)
                {
                  continue;
                }
                // Matching is by exact name, so the names here must stay the same as those given
                // to the main flow parameters in the first pass.
                if (param.associatedFamilyParam.name.Equals("Flow supply main"))
                {
                  param.associatedFamilyParam.formula = supplyFormula;
                }
                if (param.associatedFamilyParam.name.Equals("Flow return main"))
                {
                  param.associatedFamilyParam.formula = returnFormula;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Empty override: calling it on a manifold does nothing, and the base version is not called.
    /// </summary>
    public override void setBuiltInFamilyParams()
    {
    }

    /// <summary>
    /// Also empty, so this class adds nothing at this step and does not call the base version.
    /// </summary>
    public override unsafe void addFamilyParams(
      [In] CQbase* qb
      )
    {
    }
  }
}
