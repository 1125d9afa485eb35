/*
 * Opens Revit family templates from one folder given at construction, and in one case merges a
 * generic family into a template. Each newX method appends a backslash and a fixed .rfa file name
 * to the stored folder, then returns the document the application opens, or null. newStatic2D is
 * the only method that edits a document. It saves the given generic document to disk and loads it
 * into the static template inside one transaction. It then either commits and returns that
 * template, or rolls back and closes it.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
namespace Welvidor.SymbolUtils.Creation
{
  //  Handle 2D family document creation
  internal class CCreate2D
  {
    /// <summary>
    /// Application used to open every template; set once in the constructor.
    /// </summary>
    Application m_revitApp = null;
    /// <summary>
    /// Folder of the template files; a folder F becomes F\Static2DTemp.rfa and so on.
    /// </summary>
    string m_templatePath = null;

    public CCreate2D(Application rvtApp, string templatePath)
    {
      m_revitApp = rvtApp;
      m_templatePath = templatePath;
    }

    public Document newGeneric2D()
    {
      Document result = null;
      string templatePath = m_templatePath + @"\Metric Generic Model.rfa";
      // The null test passes a null straight through, so callers must check the result.
      result = m_revitApp.OpenDocumentFile(templatePath);
      if (result != null)
        return result;
      return null;
    }

    /// <summary>
    /// Saves genericDoc to a temp file, loads it into the static template, and places one hosted
    /// instance at the origin. genericDoc is always closed on the paths past the save, and null is
    /// returned on any failure, with the static template closed.
    /// </summary>
    public Document newStatic2D(Document genericDoc, string syName)
    {
      Welvidor.SymbolUtils.Utility.CTransaction th = null;
      // The static template is opened fresh on each call; every failure path below closes it
      // without saving, and only the success path hands it back still open.
      Document tempDoc = m_revitApp.OpenDocumentFile(m_templatePath + @"\Static2DTemp.rfa");
      using (th = new Welvidor.SymbolUtils.Utility.CTransaction(tempDoc, "Temp Document"))
      {
        th.start();
        Family fmTempSym = null;
        string fullName = null;
        fullName = string.Copy("StaticGenaricUSRSymbol");
        // The temp file name is fixed, so every call writes to, and later deletes, the same path
        // in the temp folder.
        fullName = Welvidor.RevitCommonUtils.StaticUtils.getTempPath() + @"\" + fullName + ".rfa";
        try
        {
          AutomaticFamilyLoadOptions loadOpt = new AutomaticFamilyLoadOptions();
          // The transaction is already started, so it is rolled back before the template is
          // closed; genericDoc stays open.
          if (!Welvidor.RevitCommonUtils.StaticUtils.saveDocumentAs(genericDoc, fullName))
          {
            th.rollBack();
            tempDoc.Close(false);
            return null;
          }
          // If LoadFamily yields no family, fmTempSym stays null and the block after the catch
          // rolls back and closes the template.
          tempDoc.LoadFamily(fullName, loadOpt, out fmTempSym);
        }
        catch (Exception es)
        {
          // An exception from the save or the load lands here; genericDoc is closed and the temp
          // file removed before the template is rolled back and closed.
          genericDoc.Close(false);
          tempDoc.Application.WriteJournalComment("CFamilyCreator/Load generic to family doc\n" + es.ToString(), false);
          Welvidor.RevitCommonUtils.StaticUtils.deleteDiskFile(fullName);
          th.rollBack();
          tempDoc.Close(false);
          return null;
        }
        {
          // Reached only when nothing threw: the generic family now lives inside tempDoc, so its
          // source document and temp file are no longer needed.
          genericDoc.Close(false);
          Welvidor.RevitCommonUtils.StaticUtils.deleteDiskFile(fullName);
          if (fmTempSym != null)
          {
            // Marks the loaded family work-plane based (1) and clears always-vertical (0) before
            // the instance is placed.
            var p = fmTempSym.get_Parameter(BuiltInParameter.FAMILY_WORK_PLANE_BASED);
            p.Set(1);
            var p2 = fmTempSym.get_Parameter(BuiltInParameter.FAMILY_ALWAYS_VERTICAL);
            p2.Set(0);
            FamilySymbol fs = null;
            // Keeps the last non-null symbol in the family's Symbols set.
            foreach (FamilySymbol symbol in fmTempSym.Symbols)
            {
              if (symbol != null)
                fs = symbol;
            }
            // Family and symbol get the same name: syName "Pump" gives "Pump_0" for both.
            fmTempSym.Name = (syName + "_0");
            fs.Name = (syName + "_0");
            var origo = new XYZ(0.0, 0.0, 0.0);
            Element host = null;
            var sup = new Welvidor.SymbolUtils.Utility.CSupport();
            // If CSupport finds no host, or no symbol was found, no instance is made and the
            // transaction is rolled back.
            host = sup.getHostedElement(tempDoc);
            FamilyInstance instance = null;
            if ((host != null) && (fs != null))
            {
              instance = tempDoc.FamilyCreate.NewFamilyInstance(origo, fs, host, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            }
            if (instance != null)
            {
              // Commit only once the instance exists; the caller then owns the open, modified
              // template.
              th.commit();
              return tempDoc;
            }
            th.rollBack();
            tempDoc.Close(false);
            return null;
          }
          // Reached when LoadFamily gave no family.
          th.rollBack();
          tempDoc.Close(false);
          return null;
        }
      }  // using
    }  // newStatic2D

    /// <summary>
    /// newAnnotation2D, newAirArrow, newSymbolWithLabels2D and newCircuitSymbol2D repeat
    /// newGeneric2D with their own template file; none of them edits the opened document.
    /// </summary>
    public Document newAnnotation2D()
    {
      Document result = null;
      string templatePath = m_templatePath + @"\AnnotTemplate.rfa";
      result = m_revitApp.OpenDocumentFile(templatePath);
      if (result != null)
        return result;
      return null;
    }
    public Document newAirArrow()
    {
      Document result = null;
      string templatePath = m_templatePath + @"\Magi_Air_Arrow.rfa";
      result = m_revitApp.OpenDocumentFile(templatePath);
      if (result != null)
        return result;
      return null;
    }
    public Document newSymbolWithLabels2D()
    {
      Document result = null;
      string templatePath = m_templatePath + @"\SymbolWithLabels.rfa";
      result = m_revitApp.OpenDocumentFile(templatePath);
      if (result != null)
        return result;
      return null;
    }
    public Document newCircuitSymbol2D()
    {
      Document result = null;
      string templatePath = m_templatePath + @"\SchematicCircuitSymbol.rfa";
      result = m_revitApp.OpenDocumentFile(templatePath);
      if (result != null)
        return result;
      return null;
    }
  }   // class
}  // namespace
