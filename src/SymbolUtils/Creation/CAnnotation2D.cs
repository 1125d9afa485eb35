/*
 * Builds the 2D content of a Revit family document: detail curves, filled regions, boundary detail
 * lines, text notes and labels, and it also renames the family. Each public method opens its own
 * named helper transaction on the family document, starts it only once there is input to work on,
 * and returns what the helper reports from commit or roll-back. Geometry is first passed through
 * the support object's scaling with a factor of one over the stored scale factor. The drawing
 * methods place their elements in the view that getView picks from the family category. Caught
 * failures raise m_errCount and overwrite m_errorInfo, so callers read errCount and errInfo after
 * a run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using ADB = Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Welvidor;
using Welvidor.RevitCommonUtils;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Analysis;

namespace Welvidor.SymbolUtils.Creation
    {
    /// <summary>
    /// One instance is tied to a single family document and keeps the air-arrow flag and scale
    /// factor fixed for every call; the error state only accumulates and is never reset here.
    /// </summary>
    internal class CAnnotation2D
        {
        /// <summary>
        /// Reassigned from the document's FamilyCreate at the start of each drawing method, so it
        /// always belongs to m_familyDocument.
        /// </summary>
        private Autodesk.Revit.Creation.FamilyItemFactory creationFamily;
        /// <summary>
        /// Also replaced with a fresh instance at the start of each of the three curve and region
        /// methods.
        /// </summary>
        private Welvidor.SymbolUtils.Utility.CSupport m_util;

        private Document m_familyDocument;

        /// <summary>
        /// Running count of caught failures across all calls on this instance; nothing here
        /// decrements it.
        /// </summary>
        private int m_errCount;
        /// <summary>
        /// Holds only the most recent failure message; earlier messages are overwritten.
        /// </summary>
        private string m_errorInfo;

        private CurveArray m_2DCurves;
        private List<CurveArrArray> m_2DShapes;
        /// <summary>
        /// Divisor for all geometry: a value of 4 gives a midFactor of 0.25, shrinking curves to a
        /// quarter; a value of 0 gives an infinite double factor, because 1.0 / 0 on doubles does
        /// not throw.
        /// </summary>
        private Int16 m_scaleFactor;

        /// <summary>
        /// Passed unchanged to every scaling call of the support object.
        /// </summary>
        private bool m_isAirArrow;

        public CAnnotation2D(Document familyDocument, bool isAirArrow, Int16 scaleFactor)
            {
            m_familyDocument = familyDocument;
            m_isAirArrow = isAirArrow;
            m_scaleFactor = scaleFactor;
            m_util = new Welvidor.SymbolUtils.Utility.CSupport();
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
        /// <summary>
        /// Scales the whole array once and turns it into detail curves in a single call, so either
        /// the whole batch is created or none of it is.
        /// </summary>
        public bool createDetailCurves(CurveArray curveArr)
            {
            using (Utility.CTransaction trans = new Utility.CTransaction(m_familyDocument, "Family Document 01"))
                {
                creationFamily = m_familyDocument.FamilyCreate;
                m_util = new Welvidor.SymbolUtils.Utility.CSupport();

                // An empty array ends the method here, before the transaction is started.
                if (curveArr.IsEmpty == true)
                    {
                    return trans.rollBack();
                    }

                trans.start();

                // For a scale factor of 2, midFactor is 0.5 and every curve is scaled to half
                // size.
                double midFactor = 1.0 / m_scaleFactor;

                // The scaled array replaces the input; a null result is handled by the check
                // below, which then leaves detailArray null.
                curveArr = m_util.getScaledCurves(curveArr, midFactor, m_isAirArrow, false);

                Autodesk.Revit.DB.View dbView = getView();

                DetailCurveArray detailArray = null;

                // Curves are created only with a view and a non-empty scaled array; otherwise
                // detailArray stays null and the transaction rolls back.
                if (dbView != null && curveArr != null && curveArr.Size > 0)
                    {
                    try
                        {
                        // If this throws, detailArray stays null, so the message is recorded and
                        // the work rolled back below.
                        detailArray = creationFamily.NewDetailCurveArray(dbView, curveArr);
                        }
                    catch (Exception exc)
                        {
                        m_errorInfo = exc.Message;
                        m_errCount++;
                        }
                    if (detailArray != null)
                        {
                        foreach (DetailCurve curve in detailArray)
                            {
                            // Each new curve has its material parameter set to 0 when it exists,
                            // is writable and is not already 0; a missing or read-only parameter
                            // is skipped.
                            Parameter param = curve.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
                            if (param == null || param.IsReadOnly == true)
                                {
                                continue;
                                }
                            if (param.AsInteger() != 0)
                                {
                                param.Set(0);
                                }
                            }
                        }
                    }
                // Commit only when at least one detail curve was actually produced.
                if (detailArray == null)
                    {
                    return trans.rollBack();
                    }
                if (detailArray.Size == 0)
                    {
                    return trans.rollBack();
                    }

                return trans.commit();
                }
            }
        /// <summary>
        /// Each CurveArrArray in the list becomes one filled region whose boundary is made of all
        /// its CurveArrays after scaling into curve loops.
        /// </summary>
        public bool create2DFilledShape(List<CurveArrArray> curveArrArr)
            {
            using (Utility.CTransaction trans = new Utility.CTransaction(m_familyDocument, "Family Document 02"))
                {
                creationFamily = m_familyDocument.FamilyCreate;
                m_util = new Welvidor.SymbolUtils.Utility.CSupport();
                Autodesk.Revit.DB.View dbView = null;
                if (curveArrArr.Count > 0)
                    {
                    double midFactor = 1.0 / m_scaleFactor;

                    trans.start();

                    dbView = getView();

                    // The first filled region type found is used for every region; with none found
                    // the first iteration rolls back.
                    List<Element> lstElement = CElementIter.findElements(m_familyDocument, typeof(Autodesk.Revit.DB.FilledRegionType));
                    Element fillPatternElement = null;
                    if (lstElement.Count > 0)
                        {
                        fillPatternElement = lstElement[0];
                        }

                    bool isCreated = false;

                    // Passed by reference to every loop-scaling call; whenever it is non-empty
                    // afterwards, its text becomes the recorded error and the count rises.
                    string errInfo = null;
                    foreach (CurveArrArray curveArray in curveArrArr)
                        {
                        List<CurveLoop> curveLoops = new List<CurveLoop>();
                        foreach (CurveArray curves in curveArray)
                            {
                            CurveLoop curveLoop = m_util.getScaledCurveLoop(curves, midFactor, m_isAirArrow, true, ref errInfo);
                            // A loop that scales to null is left out of the region, and the region
                            // is still attempted with the remaining loops.
                            if (curveLoop != null)
                                {
                                curveLoops.Add(curveLoop);
                                }
                            if (!string.IsNullOrEmpty(errInfo))
                                {
                                m_errorInfo = errInfo;
                                m_errCount++;
                                }
                            }

                        // A missing view or region type rolls back the whole transaction,
                        // discarding regions already made in earlier iterations.
                        if (dbView != null && fillPatternElement != null)
                            {
                            try
                                {
                                Autodesk.Revit.DB.FilledRegion filledRegion = Autodesk.Revit.DB.FilledRegion.Create(m_familyDocument, fillPatternElement.Id, dbView.Id, curveLoops);
                                isCreated = true;
                                }
                            catch (Exception exc)
                                {
                                // isCreated reflects only the last region: a failure after an
                                // earlier success leads to roll-back, and a success after a
                                // failure leads to commit.
                                isCreated = false;
                                m_errorInfo = exc.Message;
                                m_errCount++;
                                }
                            }
                        else
                            {
                            return trans.rollBack();
                            }
                        }

                    if (isCreated == true)
                        {
                        return trans.commit();
                        }
                    else
                        {
                        return trans.rollBack();
                        }
                    }
                else
                    {
                    return trans.rollBack();
                    }
                }
            }
        /// <summary>
        /// Draws each CurveArray as separate detail curves flagged as boundary curves, rather than
        /// as a filled region.
        /// </summary>
        public bool create2DFilledShape2(List<CurveArray> curveArrArr)
            {
            using (Utility.CTransaction trans = new Utility.CTransaction(m_familyDocument, "Family Document 02"))
                {
                creationFamily = m_familyDocument.FamilyCreate;
                m_util = new Welvidor.SymbolUtils.Utility.CSupport();
                Autodesk.Revit.DB.View dbView = null;
                if (curveArrArr.Count > 0)
                    {
                    double midFactor = 1.0 / m_scaleFactor;

                    trans.start();

                    dbView = getView();

                    bool isCreated = false;

                    foreach (CurveArray item in curveArrArr)
                        {
                        // Each array is scaled on its own; a null result takes the roll-back
                        // branch below.
                        CurveArray curveArray = m_util.getScaledCurves(item, midFactor, m_isAirArrow, false);

                        if (dbView != null && curveArray != null)
                            {
                            foreach (Curve curve in curveArray)
                                {
                                DetailCurve detailCurve = creationFamily.NewDetailCurve(dbView, curve);
                                // isCreated takes the result of setting the boundary flag to 1,
                                // but a DetailLine result sets it to true afterwards regardless of
                                // that result.
                                Parameter param = detailCurve.get_Parameter(BuiltInParameter.CURVE_IS_BOUNDARY);
                                if (param != null)
                                    {
                                    isCreated = param.Set(1);
                                    }

                                // Same material reset as in createDetailCurves: only writable,
                                // non-zero values are set to 0.
                                param = detailCurve.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
                                if (param != null && param.IsReadOnly == false && param.AsInteger() != 0)
                                    {
                                    param.Set(0);
                                    }

                                if (detailCurve is DetailLine)
                                    {
                                    isCreated = true;
                                    }
                                }
                            }
                        else
                            {
                            // A missing view, or any array that scales to null, rolls back
                            // everything created in earlier iterations.
                            return trans.rollBack();
                            }
                        }

                    if (isCreated == true)
                        {
                        return trans.commit();
                        }
                    else
                        {
                        return trans.rollBack();
                        }
                    }
                else
                    {
                    return trans.rollBack();
                    }
                }
            }
        /// <summary>
        /// Works only for Generic Annotation families with a non-empty list; each created note ends
        /// up with its own text note type.
        /// </summary>
        public bool createTextNotes(List<TextNoteCreationData> textNoteDataList)
            {
            using (Utility.CTransaction trans = new Utility.CTransaction(m_familyDocument, "Family Document 03"))
                {
                creationFamily = m_familyDocument.FamilyCreate;
                // The view is fetched before the category check, so it is looked up even when the
                // method then returns false.
                Autodesk.Revit.DB.View dbView = getView();

                if (m_familyDocument.OwnerFamily.FamilyCategory.Id.IntegerValue == (int)BuiltInCategory.OST_GenericAnnotation && textNoteDataList.Count > 0)
                    {
                    trans.start();

                    Autodesk.Revit.DB.TextNoteType textNoteType = null;

                    // Numbering for the type names starts at 1.
                    Int16 count = 1;

                    bool isSet = false;
                    if (textNoteDataList.Count > 0 && dbView != null)
                        {
                        foreach (TextNoteCreationData item in textNoteDataList)
                            {
                            Autodesk.Revit.DB.TextNote textNote = creationFamily.NewTextNote(dbView, item.origin, item.baseVec, item.upVec, item.textSize, item.textAlign, item.text);
                            // For a textSize of 0.01 and a 10-character text, width is 1.08 × 0.01
                            // × 10 = 0.108, in the same units as textSize.
                            double width = 1.08 * item.textSize * item.text.Length;

                            if (textNote != null)
                                {
                                // Converts internal feet to millimetres with one decimal for the
                                // type name: 0.0082 × 304.8 = 2.49936, which becomes 2.5.
                                double textSize = System.Math.Round(item.textSize * 304.8, 1);

                                try
                                    {
                                    // The first note renames the type it was created with; each
                                    // later note duplicates its current type under a new name such
                                    // as "Type 2 2.5 mm", so every note gets a distinct type.
                                    if (textNoteType == null)
                                        {
                                        textNoteType = textNote.TextNoteType;

                                        textNoteType.Name = string.Concat("Type ", count, " ", textSize, " mm");
                                        }
                                    else
                                        {
                                        textNoteType = (Autodesk.Revit.DB.TextNoteType)textNote.TextNoteType.Duplicate(string.Concat("Type ", count, " ", textSize, " mm"));
                                        }

                                    // Size, tab and background values are written to the type
                                    // before the note is switched to it.
                                    StaticUtils.setParameter(textNoteType, item.textSize, BuiltInParameter.TEXT_SIZE);
                                    StaticUtils.setParameter(textNoteType, 1, BuiltInParameter.TEXT_STYLE_TABS);
                                    StaticUtils.setParameter(textNoteType, 0.0, BuiltInParameter.TEXT_BACKGROUND);

                                    textNote.TextNoteType = textNoteType;
                                    textNote.Width = width;

                                    // count advances only after success, so a failed note does not
                                    // use up a number.
                                    count++;
                                    isSet = true;
                                    }
                                catch (Exception exc)
                                    {
                                    // isSet reflects only the last note, so the final note decides
                                    // between commit and roll-back.
                                    isSet = false;
                                    m_errorInfo = exc.Message;
                                    m_errCount++;
                                    }
                                }
                            }
                        }

                    // Only this path returns the commit result; a roll-back, an empty list or a
                    // non-matching category all end in false.
                    if (isSet == true)
                        {
                        return trans.commit();
                        }
                    else
                        {
                        trans.rollBack();
                        }
                    }
                return false;
                }
            }

        /// <summary>
        /// Renames the owning family and returns the same document; a null name returns null
        /// without starting the transaction.
        /// </summary>
        public Document setSymbolName(string syName)
            {
            using (Utility.CTransaction trans = new Utility.CTransaction(m_familyDocument, "Family Document 04"))
                {
                if (syName != null)
                    {
                    trans.start();

                    m_familyDocument.OwnerFamily.Name = syName;

                    trans.commit();

                    return m_familyDocument;
                    }
                else
                    {
                    return null;
                    }
                }
            }

        /// <summary>
        /// Fills placeholder family parameters named Att0, Att1 and so on, together with text
        /// elements whose text equals those names, taking list items in order.
        /// </summary>
        public bool createLabels(List<Welvidor.SymbolUtils.CTextAttribute> textAttributeList)
            {
            using (Utility.CTransaction trans = new Utility.CTransaction(m_familyDocument, "Family Document 03"))
                {
                creationFamily = m_familyDocument.FamilyCreate;

                // Other family categories return false before any transaction is started.
                if (m_familyDocument.OwnerFamily.FamilyCategory.Id.IntegerValue != (int)BuiltInCategory.OST_GenericAnnotation)
                    {
                    return false;
                    }

                trans.start();

                Autodesk.Revit.DB.TextElementType textElemType = null;
                CTextAttribute textAttr = null;

                Int16 count = 0;
                string pName;
                foreach (CTextAttribute item in textAttributeList)
                    {
                    // With count at 2, the item looks up "Att2".
                    pName = "Att" + count;
                    FamilyParameter familyParameter = m_familyDocument.FamilyManager.get_Parameter(pName);

                    if (familyParameter != null)
                        {
                        // The placeholder parameter is renamed to the item's tag and given the
                        // item's text as its value.
                        m_familyDocument.FamilyManager.RenameParameter(familyParameter, item.tag);
                        m_familyDocument.FamilyManager.Set(familyParameter, item.text);

                        // Every text element is scanned; the first one whose text equals the
                        // placeholder name is taken and its text replaced with the tag.
                        List<Element> elements = CElementIter.findElements(m_familyDocument, typeof(TextElement));
                        Autodesk.Revit.DB.TextElement textElement = null;
                        foreach (Element elem in elements)
                            {
                            Autodesk.Revit.DB.TextElement textEl = (Autodesk.Revit.DB.TextElement)elem;
                            if (textEl.Text == pName)
                                {
                                textElement = textEl;
                                textEl.Text = item.tag;
                                break;
                                }
                            }

                        // The label is turned about the vertical axis through the origin by the
                        // angle from the X axis to its base vector, then moved by the origin
                        // vector; rotating first keeps the move from shifting the turning point.
                        double angle = XYZ.BasisX.AngleOnPlaneTo(item.baseVec, XYZ.BasisZ);
                        // MoveElement treats this as a displacement from the element's current
                        // position, not as an absolute point.
                        XYZ orig = item.origin;

                        Line axis = Autodesk.Revit.DB.Line.CreateUnbound(XYZ.Zero, XYZ.BasisZ);
                        // Rotate and move the element
                        try
                            {
                            ADB.ElementTransformUtils.RotateElement(m_familyDocument, textElement.Id, axis, angle);

                            ADB.ElementTransformUtils.MoveElement(m_familyDocument, textElement.Id, orig);

                            // Same millimetre rounding as in createTextNotes, used only in the
                            // type name.
                            double textSize = System.Math.Round(item.textSize * 304.8, 1);
                            // The first label renames its current type and later labels duplicate
                            // it, as in createTextNotes, but numbering here starts at 0.
                            if (textElemType == null)
                                {
                                textElemType = textElement.Symbol;

                                textElemType.Name = string.Concat("Type ", count, " ", textSize, " mm");

                                StaticUtils.setParameter(textElemType, item.textSize, BuiltInParameter.TEXT_SIZE);
                                StaticUtils.setParameter(textElemType, 1, BuiltInParameter.TEXT_STYLE_TABS);
                                textElement.ChangeTypeId(textElemType.Id);

                                // The alignment enum values are written as integers to the
                                // element's own parameters after its type has been switched.
                                StaticUtils.setParameter(textElement, (int)item.hAlign, BuiltInParameter.TEXT_ALIGN_HORZ);
                                StaticUtils.setParameter(textElement, (int)item.vAlign, BuiltInParameter.TEXT_ALIGN_VERT);
                                }
                            else
                                {
                                textElemType = (Autodesk.Revit.DB.TextElementType)textElement.Symbol.Duplicate(string.Concat("Type ", count, " ", textSize, " mm"));

                                StaticUtils.setParameter(textElemType, item.textSize, BuiltInParameter.TEXT_SIZE);
                                StaticUtils.setParameter(textElemType, 1, BuiltInParameter.TEXT_STYLE_TABS);
                                textElement.ChangeTypeId(textElemType.Id);

                                StaticUtils.setParameter(textElement, (int)item.hAlign, BuiltInParameter.TEXT_ALIGN_HORZ);
                                StaticUtils.setParameter(textElement, (int)item.vAlign, BuiltInParameter.TEXT_ALIGN_VERT);
                                }
                            }
                        catch (Exception exc)
                            {
                            // A failure in rotating, moving or retyping is recorded, and the loop
                            // goes on to the next item.
                            m_errorInfo = exc.Message;
                            m_errCount++;
                            }
                        // count advances only when the parameter exists, so after a missing Att
                        // parameter the next item looks up the same name again.
                        count++;
                        }
                    }

                // Placeholders from Att{count} up to Att9 are removed: three matched items keep
                // Att0 to Att2 and delete Att3 through Att9.
                Int16 i = count;
                while (i < 10)
                    {
                    pName = "Att" + i;
                    FamilyParameter familyParameter = m_familyDocument.FamilyManager.get_Parameter(pName);
                    m_familyDocument.FamilyManager.RemoveParameter(familyParameter);
                    i++;
                    }

                return trans.commit();
                }
            }
        /// <summary>
        /// Detail component families use the first view element named "Ref. Level"; Generic
        /// Annotation families use the first section element found; any other category gets null,
        /// which makes the curve and region methods roll back.
        /// </summary>
        private Autodesk.Revit.DB.View getView()
            {
            switch (m_familyDocument.OwnerFamily.FamilyCategory.Id.IntegerValue)
                {
                case (int)BuiltInCategory.OST_DetailComponents:
                    List<Element> lstElement = CElementIter.findElements(m_familyDocument, BuiltInCategory.OST_Views, "Ref. Level");
                    if (lstElement.Count > 0)
                        {
                        return (Autodesk.Revit.DB.View)lstElement[0];
                        }
                    else
                        {
                        return null;
                        }

                case (int)BuiltInCategory.OST_GenericAnnotation:
                    List<Element> elements = CElementIter.findElementInstances(m_familyDocument, BuiltInCategory.OST_Sections);
                    if (elements.Count > 0)
                        {
                        return (Autodesk.Revit.DB.View)elements[0];
                        }
                    else
                        {
                        return null;
                        }

                default:
                    return null;
                }
            }
        }
    }
