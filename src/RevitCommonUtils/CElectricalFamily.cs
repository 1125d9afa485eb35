/*
 * Describes an electrical product family for Revit family creation: it holds a native size record
 * and operating-range arrays and turns them into rfa parameter text, symbol parameters and
 * connector settings. setRfaParams adds width and depth from the first two floats of the size
 * record to the rfa parameter string. setSymbolParameters converts the first three floats from
 * millimetres to feet on a family symbol. setConnectorParams assigns electrical system types from
 * the rfa category and gives undefined-system supply connectors load, pole, power-factor, voltage
 * and classification bindings, while skipConnector keeps only supply connectors for part class
 * 504. Disposal frees the size record once and then runs the base cleanup.
 */
using System;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB.Electrical;

namespace Welvidor.RevitCommonUtils
{
  public class CElectricalFamily : CProductFamily
  {
    //electrical devices
    protected unsafe CQpdSize* m_shapeSize;

    //electrical fixtures
    protected Int16 m_oprType = 0;
    /// <summary>
    /// Handed out by the oprRadius_mm and oprAngle_deg getters; the dispose path of this class
    /// never releases either array.
    /// </summary>
    protected unsafe CFloatArray* m_oprRadius_mm = null;
    protected unsafe CFloatArray* m_oprAngle_deg = null;

    /// <summary>
    /// The family owns the shape size; the operating range arrays stay the product database's.
    /// </summary>
    public unsafe CElectricalFamily(int partClassId, int rfaCategory, string productId, string rfaParams, string familyName, string symbolName, string twoDFilename, CMcSymbolModel* m_mcs2Dsymbol, Int16 hostType, CQpdSize* shapeSize, Int16 oprType, CFloatArray* oprRadius_mm, CFloatArray* oprAngle_deg)
      : base(partClassId, rfaCategory, productId, rfaParams, familyName, symbolName, twoDFilename, m_mcs2Dsymbol, hostType)
    {
      m_shapeSize = shapeSize;
      m_oprType = oprType;
      m_oprRadius_mm = oprRadius_mm;
      m_oprAngle_deg = oprAngle_deg;
    }
    #region Dispose

    /// <summary>
    /// Both branches free the shape size first and call the base Dispose from a finally block, so
    /// the base cleanup still runs if freeing the native record throws; the disposing flag is
    /// passed on unchanged.
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {


      if (disposing == true)
      {
        try
        {
          ManagedDispose();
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
          UnManagedDispose();
        }

        finally
        {
          base.Dispose(false);
        }
      }
    }
    /// <summary>
    /// The managed path has nothing of its own to release, so it reuses the native cleanup.
    /// </summary>
    private void ManagedDispose()
    {
      UnManagedDispose();
    }

    unsafe void UnManagedDispose()
    {
      // Nulling the pointer after MiniDelete makes a repeated Dispose call skip the free instead
      // of deleting the same record twice.
      if (m_shapeSize != null)
      {
        MiniDelete(m_shapeSize);
        m_shapeSize = null;
      }
    }
    #endregion

    #region public interface

    public unsafe CQpdSize* shapeSize
    {
      get
      {
        return m_shapeSize;
      }
    }
    public override bool hexDataForAllSizes
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool returnValue;
        // Only part class 504 reports hex data for all sizes; every other class gets false.
        if (m_partClassId == 504)
        { returnValue = true; }
        else
        { returnValue = false; }

        return returnValue;
      }
    }


    //electrical fixtures
    public override Int16 oprType
    {
      get
      {
        return m_oprType;
      }
    }
    public override unsafe CFloatArray* oprRadius_mm
    {
      get
      {
        return m_oprRadius_mm;
      }
    }
    public override unsafe CFloatArray* oprAngle_deg
    {
      get
      {
        return m_oprAngle_deg;
      }
    }
    public override bool hasFaceBasedSupport
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
          // Every electrical family reports face-based support, whatever its part class or host
          // type.
          bool returnValue = true;
          return returnValue;
        }
    }
    #endregion public interface
    #region public overrides
    public override unsafe int geometryVisibility
    {
      get
      {
        int returnValue = 0;
        // The result depends only on whether a 2D source exists: with neither a 2D file name nor a
        // 2D symbol the first value is returned, with either of them the second.
        if (string.IsNullOrEmpty(m_twoDFilename) && m_mcs2Dsymbol == null)
        {
          returnValue = 57406;
        }
        else
        {
          returnValue = 49214;
        }

        return returnValue;
      }
    }
    /// <summary>
    /// Reads the first two floats of the native size (offsets 0 and 4) as width and depth in
    /// millimetres; a product without a size adds neither.
    /// </summary>
    public override unsafe void setRfaParams(CQbase* qb)
    {

      if (m_shapeSize != null)
      {
        float prodWidth = *(float*)m_shapeSize;
        // Convert.ToString formats the float with the current culture, so the decimal separator in
        // the parameter text follows the machine's settings.
        m_rfaParams = addMissingRfaParams(m_rfaParams, "L2D", Convert.ToString(prodWidth));
        float prodDepth = *(float*)((byte*)m_shapeSize + 4);
        m_rfaParams = addMissingRfaParams(m_rfaParams, "W2D", Convert.ToString(prodDepth));
      }
    }
    public override void setConnectorParams()
    {
      CRevFamilyConnector conn = null;
      // Connectors are sorted by type id and then walked from last to first, so a supply connector
      // (701–719) sees hasLoadConnector as true only when a load connector (721–739) sits after it
      // in the sorted list.
      m_rfaConnectors.Sort(CRevFamilyConnector.sortByTypeId);
      bool hasLoadConnector = false;
      for (int i = m_rfaConnectors.Count - 1; i >= 0; i--)
      {
        conn = m_rfaConnectors[i];
        //load connectors
        if (conn.qmdTypeID >= 721 && conn.qmdTypeID <= 739)
        {
          // Load connectors take their system type from the rfa category: 301, 302, 303, 305 and
          // 306 map to power circuit, data, fire alarm, nurse call and security, and any other
          // category falls back to Data.
          hasLoadConnector = true;
          if (m_rfaCategory == 301)
          { conn.eSystemType = ElectricalSystemType.PowerCircuit; }
          else if (m_rfaCategory == 302)
          { conn.eSystemType = ElectricalSystemType.Data; }
          else if (m_rfaCategory == 303)
          { conn.eSystemType = ElectricalSystemType.FireAlarm; }
          else if (m_rfaCategory == 305)
          { conn.eSystemType = ElectricalSystemType.NurseCall; }
          else if (m_rfaCategory == 306)
          { conn.eSystemType = ElectricalSystemType.Security; }
          else
          { conn.eSystemType = ElectricalSystemType.Data; }
        }
        //supply connector
        if (conn.qmdTypeID >= 701 && conn.qmdTypeID <= 719)
        {
          // A supply connector gets the category's system type only when no load connector was
          // seen before it; after a load connector, or with a category outside that list, it stays
          // UndefinedSystemType. For example, category 302 with connectors 705 and 725 visits 725
          // first, so 705 ends up undefined.
          if (!hasLoadConnector)
          {
            if (m_rfaCategory == 301)
            { conn.eSystemType = ElectricalSystemType.PowerCircuit; }
            else if (m_rfaCategory == 302)
            { conn.eSystemType = ElectricalSystemType.Data; }
            else if (m_rfaCategory == 303)
            { conn.eSystemType = ElectricalSystemType.FireAlarm; }
            else if (m_rfaCategory == 305)
            { conn.eSystemType = ElectricalSystemType.NurseCall; }
            else if (m_rfaCategory == 306)
            { conn.eSystemType = ElectricalSystemType.Security; }
            else
            { conn.eSystemType = ElectricalSystemType.UndefinedSystemType; }
          }
          else
          { conn.eSystemType = ElectricalSystemType.UndefinedSystemType; }


          // Only undefined-system supply connectors get the electrical parameter bindings. The
          // apparent load binding differs by part class: 504 maps the built-in parameter onto
          // itself, 501 and 502 use "magiLoad", and all others use "magiApparentLoad".
          if (conn.eSystemType == ElectricalSystemType.UndefinedSystemType)
          {
            if (m_partClassId == 504)
            {//Aettaulut
              conn.connectorParamsAdd(BuiltInParameter.RBS_ELEC_APPARENT_LOAD, BuiltInParameter.RBS_ELEC_APPARENT_LOAD);
            }
            else if (m_partClassId == 502 || m_partClassId == 501)
            {//ELectric boxes, Distribution and SPanels
              conn.connectorParamsAdd(BuiltInParameter.RBS_ELEC_APPARENT_LOAD, "magiLoad");
            }
            else
            {
              conn.connectorParamsAdd(BuiltInParameter.RBS_ELEC_APPARENT_LOAD, "magiApparentLoad");
            }

            conn.connectorParamsAdd(BuiltInParameter.RBS_ELEC_NUMBER_OF_POLES, "magiNumberOfPoles");
            conn.connectorParamsAdd(BuiltInParameter.RBS_ELEC_POWER_FACTOR, "magiCosPhi");
            conn.connectorParamsAdd(BuiltInParameter.RBS_ELEC_VOLTAGE, "magiVoltage");
            conn.connectorParamsAdd(BuiltInParameter.RBS_ELEC_LOAD_CLASSIFICATION, "magiELoadClassification");
          }
        }

        // Every connector in the list, whatever its type id, is set to the electrical discipline
        // with a fixed position and direction.
        conn.mepDiscipline = CMepDiscipline.Electrical;
        conn.creationMethod = CConnectorCreationMethod.PositionDirectionFixed;
      }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool skipConnector(Int32 qmdConnectorTypeId)
    {
      bool returnValue;
      if (m_partClassId == 504)
      {
        // For part class 504, every connector outside the supply range 701–719 is skipped: 725
        // returns true and 710 returns false. No connector of any other part class is skipped.
        if (qmdConnectorTypeId < 701 || qmdConnectorTypeId > 719)
        { returnValue = true; }
        else
        { returnValue = false; }
      }
      else
      { returnValue = false; }

      return returnValue;

    }
    public override void setBuiltInFamilyParams()
    {
    CBuiltInParam bP = null;

    // Only part class 601 gets a built-in family parameter, ELEMENT_IS_CUTTING set to 17; other
    // classes add nothing to m_builtInFamilyParams.
    if (m_partClassId == 601)
    {

      bP = new CBuiltInParam(BuiltInParameter.ELEMENT_IS_CUTTING);
      bP.valueInt = 17;
      m_builtInFamilyParams.Add(bP);
    }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool setSymbolParameters(FamilySymbol symbol)
    {

      if (shapeSize != null)
      {
        // The size floats are taken as millimetres and divided by 304.8 to give Revit's internal
        // feet, so 609.6 mm becomes 2.0. Without a size no parameter is set, and the method still
        // returns true.
        StaticUtils.setParameter(symbol, *(float*)shapeSize / 304.8, "magi_length");
        StaticUtils.setParameter(symbol, *(float*)((byte*)shapeSize + 4) / 304.8, "magi_width");
        StaticUtils.setParameter(symbol, *(float*)((byte*)shapeSize + 8) / 304.8, "magi_height");
      }

      bool returnValue = true;
      return returnValue;
    }
    #endregion public overrides
  }


}
