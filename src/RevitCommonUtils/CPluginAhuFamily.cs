/*
 * Describes an air handling unit family built from a unit XML block rather than from product data:
 * init returns at once and the family has no 2D source. setConnectorParams gives each duct
 * connector a description from the type-id table, a system type and flow configuration that depend
 * on whether the category is 220, and a profile and sizes read from the rfa parameter string.
 * addFamilyParams walks the XML elements of the block, names connection groups and adds each
 * described element as a family parameter. Airflow and pressure values are converted to Revit's
 * internal units on the way. It returns false at the first failing parameter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using System.Xml.XPath;

namespace Welvidor.RevitCommonUtils
{
  public class CPluginAhuFamily: CProductFamily
  {
    /// <summary>
    /// addFamilyParams works on clones made with CreateNavigator, so the position stored here never
    /// moves.
    /// </summary>
    protected XPathNavigator m_xmlBlock = null;
    /// <summary>
    /// Maps connector type ids to the text set as each connector's description; ids missing from it
    /// get no description.
    /// </summary>
    protected Dictionary<Int32, string> m_connectorParamNames = null;

    /// <summary>
    /// A unit of the unit XML: its block, which addFamilyParams reads, and the descriptions of its
    /// connectors by type id, which setConnectorParams gives them. The family is static: its
    /// connectors get the fixed sizes of rfaParams.
    /// </summary>
    public unsafe CPluginAhuFamily(int partClassId, int rfaCategory, string productId, string rfaParams, string familyName, string symbolName, XPathNavigator xmlBlock, Dictionary<Int32, string> connectorParamNames)
      : base(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, null, null)
    {
      m_xmlBlock = xmlBlock;
      m_connectorParamNames = connectorParamNames;
      m_familyGeometryType = 1;
    }

    #region public interface
    public override string familyTemplate
    {
      get
      {
        string returnValue = null;
        // Category 220 uses the Ahu template and any other category uses the component template;
        // both paths start with a backslash.
        if (m_rfaCategory == 220)
        { returnValue = @"\Ahu.rfa"; }
        else
        { returnValue = @"\Ahu_component.rfa"; }

        return returnValue;
      }
    }


    //only for new Generalized components
    public unsafe CGmModel* gmModel
    {
      get
      {
        return m_gmModel;
      }
    }

    public XPathNavigator xmlBlock
    {
      get
      {
        return m_xmlBlock;
      }
    }
    public Dictionary<Int32, string> connectorParamNames
    {
      get
      {
        return m_connectorParamNames;
      }
    }
    #endregion public interface

    #region public Overrides
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool init(CQbase *qb)
    {
      // Returns true without reading qb or calling the base init.
      return true;
    }
    public override void setConnectorParams()    //CPluginAhuFamily
    {
      CRevFamilyConnector conn = null;
      string connNameSuffix = null;
      int i;
      string parameterName = null;

      // With several connectors, numbering starts at 1 and the suffixes are 1, 2, 3 and so on. A
      // lone connector keeps i at 0 and uses plain keys such as "MC_R", matching the rfa parameter
      // names.
      if (m_rfaConnectors.Count > 1)
      { i = 1; }
      else
      { i = 0; }
      foreach (CRevFamilyConnector iter in m_rfaConnectors)
      {
        conn = iter;
        if (i == 0)
        { connNameSuffix = ""; }
        else
        { connNameSuffix = System.Convert.ToString(i); }
        parameterName = "";
        // When the type id has no entry, TryGetValue leaves parameterName null and no description
        // is added.
        if (m_connectorParamNames.TryGetValue(conn.qmdTypeID, out parameterName))
        { conn.connectorParamsAdd(BuiltInParameter.RBS_CONNECTOR_DESCRIPTION, new CRevParamValue(parameterName)); }

        //only MEP_DUCT connectors - category ducts
        conn.mepDiscipline = CMepDiscipline.Duct;
        // In category 220 the type-id range picks the system type and flow configuration: 221–229
        // give supply with 2, 231–239 supply with 1, 241–249 return with 1, and 251–259 exhaust
        // with 2. An id such as 230 or 260 gets neither. Other categories get an undefined system
        // and configuration 0.
        if (m_rfaCategory == 220)
        {//new AHU
          if (conn.qmdTypeID >= 221 && conn.qmdTypeID <= 229)
          {//thirdParty_supply
            conn.dSystemType = DuctSystemType.SupplyAir;
            conn.connectorParamsAdd(BuiltInParameter.RBS_DUCT_FLOW_CONFIGURATION_PARAM, new CRevParamValue(2));
          }
          else if (conn.qmdTypeID >= 231 && conn.qmdTypeID <= 239)
          {//thirdParty_re
            conn.dSystemType = DuctSystemType.SupplyAir;
            conn.connectorParamsAdd(BuiltInParameter.RBS_DUCT_FLOW_CONFIGURATION_PARAM, new CRevParamValue(1));
          }
          else if (conn.qmdTypeID >= 241 && conn.qmdTypeID <= 249)
          {//thirdParty_eha
            conn.dSystemType = DuctSystemType.ReturnAir;
            conn.connectorParamsAdd(BuiltInParameter.RBS_DUCT_FLOW_CONFIGURATION_PARAM, new CRevParamValue(1));
          }
          else if (conn.qmdTypeID >= 251 && conn.qmdTypeID <= 259)
          {//thirdParty_jate
            conn.dSystemType = DuctSystemType.ExhaustAir;
            conn.connectorParamsAdd(BuiltInParameter.RBS_DUCT_FLOW_CONFIGURATION_PARAM, new CRevParamValue(2));
          }
        }
        else //old AHU
        {
          conn.dSystemType = DuctSystemType.UndefinedSystemType;
          conn.connectorParamsAdd(BuiltInParameter.RBS_DUCT_FLOW_CONFIGURATION_PARAM, new CRevParamValue(0));
        }

        //connector dimensions
        //round
        if (m_rfaParams.Contains("MC_R" + connNameSuffix + "="))
        {
          conn.connectorParamsAdd(BuiltInParameter.CONNECTOR_PROFILE_TYPE, new CRevParamValue(0));
          if (!isParametric)
          {
            conn.connectorParamsAdd(BuiltInParameter.CONNECTOR_RADIUS, new CRevParamValue(valueFromRfaParamString("MC_R" + connNameSuffix) / 304.8));
          }
        }
        //rectangular
        if (m_rfaParams.Contains("MC_B" + connNameSuffix + "="))
        {
          conn.connectorParamsAdd(BuiltInParameter.CONNECTOR_PROFILE_TYPE, new CRevParamValue(1));
          if (!isParametric)
          {
            conn.connectorParamsAdd(BuiltInParameter.CONNECTOR_WIDTH, new CRevParamValue(valueFromRfaParamString("MC_B" + connNameSuffix) / 304.8));
            conn.connectorParamsAdd(BuiltInParameter.CONNECTOR_HEIGHT, new CRevParamValue(valueFromRfaParamString("MC_H" + connNameSuffix) / 304.8));
          }

        }
        // Every connector gets flow direction 0 and a fixed position and direction, whatever its
        // category.
        conn.connectorParamsAdd(BuiltInParameter.RBS_DUCT_FLOW_DIRECTION_PARAM, new CRevParamValue(0));
        conn.creationMethod = CConnectorCreationMethod.PositionDirectionFixed;
        i++;
      }
    }
    #endregion public Overrides

    #region public methods
    [return: MarshalAs(UnmanagedType.U1)]
    public bool addFamilyParams(Document familyDocument)
    {
      bool returnValue = true;
      XPathNavigator xmlblock;
      string paramValue, paramUnit, paramName, id;
      double paramMetricValue;
      bool nextNodeExists;
      ParameterType parameterTypeFlags;
      FamilyParameter para;
      FamilyManager fm = null;

      xmlblock = null;
      id = null;
      int extractConnCounter, outdoorConnCounter, supplyConnCounter, exhaustConnCounter;
      XPathNavigator nextSibling = null;
      bool nextExist;
      string connType;
      string connectionName = null;
      string sectionText;
      paramUnit = null;
      paramName = null;
      para = null;
      Exception exception = null;

      fm = familyDocument.FamilyManager;
      // Two clones of the block navigator: xmlblock walks forward through the elements, and
      // nextSibling marks where the walk ends.
      xmlblock = m_xmlBlock.CreateNavigator();
      nextNodeExists = true;
      connectionName = null;
      supplyConnCounter = 1;
      outdoorConnCounter = 1;
      exhaustConnCounter = 1;
      extractConnCounter = 1;
      nextExist = false;
      nextSibling = m_xmlBlock.CreateNavigator();
      // When the block has a following sibling element, MoveToFollowing stops before it, so only
      // elements inside the block are visited; otherwise the walk runs on to the end of the
      // document.
      bool hasNextSibling = nextSibling.MoveToNext(XPathNodeType.Element);
      while (nextNodeExists == true)
      {
        if (hasNextSibling)
        { nextNodeExists = xmlblock.MoveToFollowing(XPathNodeType.Element, nextSibling); }
        else
        { nextNodeExists = xmlblock.MoveToFollowing(XPathNodeType.Element); }
        // A QPDClass element whose value is not "AFA" sets nextExist. From then on, the next
        // Connection element with an info attribute ends the loop without adding anything.
        string attId = xmlblock.GetAttribute("id", "");
        if (attId == "QPDClass" && xmlblock.Value != "AFA")
        {
          nextExist = true;
        }

        if (nextNodeExists == true)
        {
          sectionText = xmlblock.GetAttribute("info", "");
          // Elements whose info attribute is empty or a single space are skipped; otherwise the
          // info text becomes the parameter name.
          if (sectionText != string.Empty && sectionText != " ")
          {
            try
            {
              id = xmlblock.GetAttribute("id", "");
              parameterTypeFlags = ParameterType.Text;
              paramValue = "";
              paramMetricValue = 0.0;
              paramName = "";
              // Connection elements add no parameter themselves, because paramValue stays empty;
              // they only set the name prefix for the elements that follow.
              if (xmlblock.LocalName == "Connection")
              {
                connType = xmlblock.GetAttribute("system", "").ToLower();
                if (nextExist == true)
                {
                  nextNodeExists = false;
                }
                else
                {
                  if (connType.Equals("supply"))
                  {
                    // Names are numbered only when the block has several connections of this
                    // system type, and each type keeps its own counter. Two supply connections
                    // give "Supply 1" and "Supply 2", while a single one gives "Supply". Any
                    // system other than supply, outdoor or exhaust is named Extract.
                    if (CAhuFamilyCreator.severalConnectionsOfSameType(xmlblock, connType) == true)
                    {
                      int cc = supplyConnCounter;
                      connectionName = "Supply " + cc;
                    }
                    else
                    { connectionName = "Supply"; }
                    supplyConnCounter++;
                  }
                  else if (connType.Equals("outdoor"))
                  {
                    if (CAhuFamilyCreator.severalConnectionsOfSameType(xmlblock, connType) == true)
                    {
                      int cc = outdoorConnCounter;
                      connectionName = "Outdoor " + cc;
                    }
                    else
                    { connectionName = "Outdoor"; }
                    outdoorConnCounter++;
                  }
                  else if (connType.Equals("exhaust"))
                  {
                    if (CAhuFamilyCreator.severalConnectionsOfSameType(xmlblock, connType) == true)
                    {
                      int cc = exhaustConnCounter;
                      connectionName = "Exhaust " + cc;
                    }
                    else
                    { connectionName = "Exhaust"; }
                    exhaustConnCounter++;
                  }
                  else
                  {
                    if (CAhuFamilyCreator.severalConnectionsOfSameType(xmlblock, connType) == true)
                    {
                      int cc = extractConnCounter;
                      connectionName = "Extract " + cc;
                    }
                    else
                    { connectionName = "Extract"; }
                    extractConnCounter++;
                  }
                }
              }
              else
              {
                // Elements after a connection are prefixed with its name, so info "Airflow" after
                // "Supply 2" becomes "Supply 2 Airflow". Elements before any connection keep their
                // plain info.
                if (connectionName != null)
                {
                  sectionText = connectionName + " " + sectionText;
                }

                paramValue = xmlblock.Value;
                // Dimension values are rewritten by fixDimensionString before the unit handling
                // sees them.
                if (id == "Dimension")
                {
                  CAhuFamilyCreator.fixDimensionString(familyDocument.Application, ref paramValue);
                }

                paramUnit = xmlblock.GetAttribute("units", "");


                // Airflow units become HVACAirflow values in cubic feet per second, Revit's
                // internal unit: 1 l/s gives about 0.0353, 1 m³/s about 35.31 and 1 m³/h about
                // 0.00981.
                if (paramUnit == "l/s" || paramUnit == "m³/s" || paramUnit == "m3/s" || paramUnit == "m³/h" || paramUnit == "m3/h")
                {
                  parameterTypeFlags = ParameterType.HVACAirflow;


                  if (paramUnit == "l/s")
                  {
                    paramMetricValue = StaticUtils.StringToDouble(paramValue) * 0.035314666721488;
                  }
                  else if (paramUnit == "m³/s" || paramUnit == "m3/s")
                  {
                    paramMetricValue = StaticUtils.StringToDouble(paramValue) * 35.31466672148859;
                  }
                  else
                  {
                    paramMetricValue = StaticUtils.StringToDouble(paramValue) * 0.009809629644857;
                  }
                }
                else if (paramUnit == "Pa")
                {
                  // Pascals are multiplied by 0.3048 into Revit's internal pressure unit, so 100
                  // Pa gives 30.48.
                  parameterTypeFlags = ParameterType.HVACPressure;
                  paramMetricValue = StaticUtils.StringToDouble(paramValue) * 0.3048;
                }
                else if (paramUnit != string.Empty)
                {
                  // Any other unit is kept as text after the value, so "400" with "mm" becomes
                  // "400 mm"; values without a unit stay plain text.
                  paramValue = paramValue + " " + paramUnit;
                }
              }


              if (paramValue != string.Empty && paramValue != " ")
              {
                // Characters Revit does not accept are removed from the name first, and the
                // parameter is added as a type parameter in the General group.
                StaticUtils.RemoveIllegalRevitCharacters(ref sectionText);

                para = fm.AddParameter(sectionText, BuiltInParameterGroup.PG_GENERAL, parameterTypeFlags, false);

                if (para != null)
                {
                  // Text parameters take the string value; airflow and pressure parameters take
                  // the converted double.
                  if (parameterTypeFlags == ParameterType.Text)
                  { fm.Set(para, paramValue); }
                  else
                  { fm.Set(para, paramMetricValue); }
                }
              }
            }
            catch (Exception ex)
            {
              // Any exception writes the parameter name and the exception to the Revit journal and
              // returns false at once; parameters added before it stay in the family.
              exception = ex;
              familyDocument.Application.WriteJournalComment("CPluginAhuFamily/addFamilyParams, parameter name: " + sectionText + "\n" + exception.ToString(), false);
              returnValue = false;
              return returnValue;
            }
          }
        }
      }
      returnValue = true;
      return returnValue;
    }
    #endregion public methods
  }
}
