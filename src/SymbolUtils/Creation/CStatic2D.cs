/*
 * Adds 2D content to a family document given at construction or through the familyDocument setter.
 * Each public method first checks that the owner family is in the Generic Model category and makes
 * no change if not. It then does its work inside one CTransaction named after the step, committed
 * or rolled back as a whole. createModelCurves and create2DShapes draw on a sketch plane made by
 * CSupport, createTextNotes places notes in the view found by getView, and setSymbolName renames
 * the family. The bool methods mostly return what the transaction's commit or roll-back call
 * returns.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.Creation;
using CurveArray = Autodesk.Revit.DB.CurveArray;
using Document = Autodesk.Revit.DB.Document;

namespace Welvidor.SymbolUtils.Creation
{
  // Creation of 2D static geometri
  internal class CStatic2D
  {
    /// <summary>
    /// Creation interface of the current document; reassigned at the start of each creating method
    /// so it follows a document swapped in through the setter.
    /// </summary>
    FamilyItemFactory creationFamily = null;
    Welvidor.SymbolUtils.Utility.CSupport util = null;
    private Document m_familyDocument = null;
    private int m_errCount = 0;
    private string m_errorInfo = null;  

    public CStatic2D(Document familyDocument)
    {
      m_familyDocument = familyDocument;
    }
    /// <summary>
    /// Write-only; lets one instance target another family document between calls.
    /// </summary>
    public Document familyDocument
    {
      set
      {
        m_familyDocument = value;
      }
    }
    public int errCount
    {
      get
      {
        return m_errCount;
      }
    }
    public string errInfo
    {
      get
      {
        return m_errorInfo;
      }
    }

    //  Create 2D elements from one or more CurveArrays
    public bool createModelCurves(CurveArray curveArr)
    {
      bool result = false;
      Welvidor.SymbolUtils.Utility.CTransaction th = null;
      using (th = new Welvidor.SymbolUtils.Utility.CTransaction(m_familyDocument, "Family Document 01"))
      {
        creationFamily = m_familyDocument.FamilyCreate;
        util = new Welvidor.SymbolUtils.Utility.CSupport();
        // Both early exits call rollBack before start and return its value as the result.
        if (m_familyDocument.OwnerFamily.FamilyCategory.Id.IntegerValue != ((int)BuiltInCategory.OST_GenericModel))
        {
          result = th.rollBack();
          return result;
        }
        if (curveArr.IsEmpty)
        {
          result = th.rollBack();
          return result;
        }
        th.start();
        // create model curve
        SketchPlane sp = util.createSketchPlane(m_familyDocument);
        ModelCurveArray mcurveArray = creationFamily.NewModelCurveArray(curveArr, sp);
        // Each new curve has its is-reference flag turned off when that flag exists, is writable
        // and is set.
        foreach (ModelCurve mcurve in mcurveArray)
        {
          Parameter p = mcurve.get_Parameter(BuiltInParameter.SKETCH_LINE_IS_REFERENCE);
          if (p != null && !p.IsReadOnly && (p.AsInteger() != 0))
          {
            p.Set(0);
          }
        }
        // A null or empty curve array undoes the transaction; otherwise the commit result is
        // returned.
        if (mcurveArray == null)
        {
          result = th.rollBack();
          return result;
        }
        else if (mcurveArray.Size == 0)
        {
          result = th.rollBack();
          return result;
        }
        result = th.commit();
        return result;
      }
    }
    // create one or more extrusions from a List of CurveArrArray.
    // Here there will be done parameter setting and transaction.
    public bool create2DShapes(System.Collections.Generic.List<CurveArrArray> shapes)
    {
      bool a = true;
      Welvidor.SymbolUtils.Utility.CTransaction th = null;
      bool result = false;
      Extrusion myExtrusion = null;
      CurveArrArray curveArrArr = null;
      SketchPlane sp = null;
      using (th = new Welvidor.SymbolUtils.Utility.CTransaction(m_familyDocument, "Family Document 02"))
      {
        creationFamily = m_familyDocument.FamilyCreate;
        util = new Welvidor.SymbolUtils.Utility.CSupport();
        if (m_familyDocument.OwnerFamily.FamilyCategory.Id.IntegerValue != ((int)BuiltInCategory.OST_GenericModel))
          return th.rollBack();
        if (shapes.Count <= 0)
          return th.rollBack();
        result = true;
        th.start();
        // All shapes share one transaction: any CurveArrArray with no loops sets result false, the
        // loop still runs on, and everything is rolled back at the end.
        foreach (CurveArrArray ca in shapes)
        {
          curveArrArr = ca;
          if (ca.Size > 0)
          {
            sp = util.createSketchPlane(m_familyDocument);
            // The extrusion is created solid with end 2.0, then EndOffset replaces that with
            // 2/304.8 feet, which is 2 mm in Revit's internal feet (about 0.00656 ft).
            myExtrusion = creationFamily.NewExtrusion(true, curveArrArr, sp, 2.0);
            myExtrusion.EndOffset = (1.0 / 304.8 * 2.0);
            Category extCat = m_familyDocument.OwnerFamily.FamilyCategory;
            CategoryNameMap cNM = extCat.SubCategories;
            // Every extrusion is put in the family-category subcategory named magi2D.
            Category extSubCat = cNM["magi2D"];
            myExtrusion.Subcategory = extSubCat;
            if (myExtrusion != null)
            {
              // a is always true, so a created extrusion leaves result unchanged.
              result = result && a;
            }
            else
            {
              result = false;
            }
          }
          else
            result = false;
        }
        if (!result)
        {
          return th.rollBack();
        }
        return th.commit();
      }
    }

    //  Create text notes. If no view is found, nothing is created.
    public bool createTextNotes(System.Collections.Generic.List<TextNoteCreationData> textNoteDataList)
    {
      // Category and empty-list checks return false before any transaction exists.
      if (m_familyDocument.OwnerFamily.FamilyCategory.Id.IntegerValue != ((int)BuiltInCategory.OST_GenericModel))
        return false;
      if (textNoteDataList.Count <= 0)
        return false;
      // The view is looked up before the transaction; when it is null the transaction starts but
      // no note is made, so it is rolled back and false returned.
      View v = getView();
      using (var th = new Welvidor.SymbolUtils.Utility.CTransaction(m_familyDocument, "Family Document 03"))
      {
        creationFamily = m_familyDocument.FamilyCreate;
        th.start();
        TextNoteType tnt = null;
        short count = 1;
        bool result = false;
        if (textNoteDataList.Count > 0 && (v != null))
        {
          foreach (TextNoteCreationData tncd in textNoteDataList)
          {
            // Box width is 1.08 times text size per character: size 0.01 ft and text "ABCDE" give
            // 1.08 × 0.01 × 5 = 0.054 ft.
            TextNote myTextNote = creationFamily.NewTextNote(v, tncd.origin, tncd.baseVec, tncd.upVec, 1.08 * tncd.textSize * tncd.text.Length, tncd.textAlign, tncd.text);
            if (myTextNote != null)
            {
              // Size in millimetres, one decimal, for the type name: 0.0082 ft × 304.8 = 2.49936,
              // rounded to 2.5, giving "Type 1 2.5 mm" for the first note.
              double sz = Math.Round(tncd.textSize * 304.8, 1);
              // The first note's own type is renamed and resized; each later note gets a duplicate
              // of its type under the next number, so every note ends with a type carrying its own
              // size.
              if (tnt == null)
              {
                tnt = myTextNote.TextNoteType;
                tnt.Name = "Type " + count + " " + sz + " mm";
                //  font size parameter
                Parameter fontSizeParam = tnt.get_Parameter(BuiltInParameter.TEXT_SIZE);
                if (fontSizeParam != null)
                {                  
                    fontSizeParam.Set(tncd.textSize);
                }
                myTextNote.TextNoteType = tnt;
                ++count;
              }
              else
              {
                tnt = (TextNoteType)myTextNote.TextNoteType.Duplicate("Type " + count + " " + sz + " mm");
                //  font size parameter
                Parameter fontSizeParam = tnt.get_Parameter(BuiltInParameter.TEXT_SIZE);
                if (fontSizeParam != null)
                {
                    fontSizeParam.Set(tncd.textSize);
                }

                myTextNote.TextNoteType = tnt;
                ++count;
              }
              // One created note is enough to commit the whole batch.
              result = true;
            }
          }  //  foreach
        }
        if (result)
          return th.commit();
        th.rollBack();
      }
      return false;
    }
    // Set symbol name
    public Document setSymbolName(string syName)
    {
      // The category check returns null before start, leaving the transaction unstarted; the
      // commit result is not checked.
      using (var th = new Welvidor.SymbolUtils.Utility.CTransaction(m_familyDocument, "Family Document 04"))
      {
        if (m_familyDocument.OwnerFamily.FamilyCategory.Id.IntegerValue != ((int)BuiltInCategory.OST_GenericModel))
          return null;
        th.start();
        m_familyDocument.OwnerFamily.Name = syName;
        th.commit();
        return m_familyDocument;
      }
    }
    private View getView()
    {
      if (m_familyDocument.OwnerFamily.FamilyCategory.Id.IntegerValue == ((int)BuiltInCategory.OST_GenericModel))
      {
        // Takes the first element findElements returns for the Views category and the name "Ref.
        // Level"; a non-View result becomes null through the as cast.
        var vViewList = Welvidor.RevitCommonUtils.CElementIter.findElements(m_familyDocument, BuiltInCategory.OST_Views, "Ref. Level");
        if (vViewList.Count > 0)
        {
          return vViewList[0] as View;
        }
        return null;
      }
        return null;
    }
  }   //  class
} // namespace
