/*
 * Creates product families in Revit and nests 2D content into host family documents. createFamily
 * runs a CFamilyBuilder inside one project transaction to reuse, or build and load, a product's
 * family type. setSymbolParameters then writes the product's own values, its id and the database
 * file name onto that type. The static helpers work on an open host family document.
 * placeOprTo3DRFA loads a 2D family into it, places it, and adds the type, instance and switch
 * parameters built by addOPRParams. placeSymbolTo3DRFA draws a native symbol model into a new 2D
 * family, saves it to a temporary file, then loads and places it in the host.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Welvidor.SymbolUtils;
using Welvidor.SymbolUtils.Creation;

namespace Welvidor.RevitCommonUtils
{
    public partial class CFamilyCreator : IDisposable
    {
        /// <summary>
        /// The Revit application, used to build families and to write a journal comment when
        /// createFamily fails.
        /// </summary>
        Autodesk.Revit.ApplicationServices.Application m_app;
        /// <summary>
        /// The project document that createFamily opens its transaction on and loads the product's
        /// family into.
        /// </summary>
        Autodesk.Revit.DB.Document m_project;
        /// <summary>
        /// Folder of the family templates, handed on to CFamilyBuilder.
        /// </summary>
        string m_templateFolder;
        /// <summary>
        /// Native product database handle, stored as given and handed to
        /// CFamilyBuilder.getFamilyBuilder; it must stay valid while createFamily can run.
        /// </summary>
        unsafe CQbase* m_qb;
        /// <summary>
        /// Active window handle, taken once when the creator is constructed.
        /// </summary>
        unsafe WindowHandle* m_hwnd;
        /// <summary>
        /// The product being built: null until createFamily stores it, and setSymbolParameters
        /// dereferences it, so either setSymbolParameters overload needs createFamily to have run
        /// first.
        /// </summary>
        CProductFamily m_productFamily;
        
        /// <summary>
        /// Only stores its arguments; no document is touched and no transaction is opened until
        /// createFamily runs.
        /// </summary>
        public unsafe CFamilyCreator(Autodesk.Revit.ApplicationServices.Application application, Autodesk.Revit.DB.Document project, string templateFolder, CQbase* qb )
        {
            m_app = application;
            m_project = project;
            m_templateFolder = templateFolder;
            m_qb = qb;
            m_productFamily = null;

            m_hwnd = Module1.GetActiveWindow();
        }

        private void destruct()
        {
        }

        public static int familyConversionFormat()
        {
            return 2;
        }

        /// <summary>
        /// place 2D OPR in 3D RFA File
        /// </summary>
        /// <param name="familyDocHost"></param>
        /// <param name="rfaFullPath"></param>
        /// <param name="oprRadius_mm"></param>
        /// <param name="oprAngle_deg"></param>
        /// <param name="hostType"></param>
        /// <returns></returns>
        public unsafe static Document placeOprTo3DRFA(Document familyDocHost, string rfaFullPath, short oprType,  CFloatArray* oprRadius_mm, CFloatArray* oprAngle_deg, short hostType)
        {
            Family genericFamily = null;
            IFamilyLoadOptions iLoadOption = null;
            Document retVal = null;
            FamilySymbol familySymbol = null;
            FamilyInstance oprInstance = null;
            Element hostElem = null;
            Line axis = null;
            XYZ origin = null;
            FamilyParameter fpOpr = null;
            Parameter paramOpr = null;
            // The parameter list is built before any transaction opens. It reads three radii and
            // two angles from the native arrays without checks, so both pointers must be valid and
            // hold that many values.
            List<CFamilyParameter> opParams = addOPRParams(oprType, oprRadius_mm, oprAngle_deg);
            
            // load dummy 2D OPR to RFA doc
            //
            Transaction t1 = new Transaction(familyDocHost, "nestRFAs");
            t1.Start();

            // Revit works in feet: 2 mm / 304.8 mm per foot ≈ 0.00656 ft, so the nested instance
            // sits 2 mm above the origin.
            origin = new XYZ(0, 0, 2.0 / 304.8);

            try
            {
                iLoadOption = new AutomaticFamilyLoadOptions();
                familyDocHost.LoadFamily(rfaFullPath, iLoadOption, out genericFamily);
                // The load options are released right after loading when their type is disposable.
                IDisposable iDisp = iLoadOption as IDisposable;
                if (iDisp != null)
                {
                    iDisp.Dispose();
                }
            }
            catch (Exception e)
            {
                // On a load failure the transaction is disposed, which rolls it back, and the host
                // document is closed without saving. Callers must not use familyDocHost after a
                // null return.
                t1.Dispose();
                familyDocHost.Application.WriteJournalComment("CFamilyCreator/Load generic to family doc\n" + e.ToString(), false);
                familyDocHost.Close(false);
                return null;
            }

            // This block has no catch. An exception in placement or parameter setup leaves t1
            // uncommitted, and the finally rolls it back. The exception then reaches the caller
            // while the host document stays open.
            try
            {
                // When loading yields no family, nothing is placed and the empty transaction is
                // still committed, so the host document is returned unchanged.
                if (genericFamily != null)
                {
                    #region Create 2D OPR instance
                    
                    familySymbol = null;
                    // Keeps the last non-null type in the family's enumeration order; with no
                    // type, familySymbol stays null and the parameter mapping below is skipped.
                    foreach (FamilySymbol fs in genericFamily.Symbols)
                    {
                        if (fs != null)
                        {
                            familySymbol = fs;
                        }
                    }

                    // Any host type other than face based gets a free instance at the origin. A
                    // face-based one is first made work-plane based, then hosted on the sketch
                    // plane stored in SketchPlaneIDs, then turned.
                    if (hostType != (int)HostType.FaceBased)
                    {
                        oprInstance = familyDocHost.FamilyCreate.NewFamilyInstance(origin, familySymbol, StructuralType.NonStructural);
                    }
                    else
                    {
                        // "* Host *" is at face
                        changeWorkPlaneParameter(ref genericFamily);
                        // isDelete false keeps the SketchPlaneIDs parameters in place; the result
                        // is null when they are missing or no sketch plane matches the stored ids.
                        hostElem = getHostedElement(familyDocHost, false);
                        oprInstance = familyDocHost.FamilyCreate.NewFamilyInstance(origin, familySymbol, hostElem, StructuralType.NonStructural);
                        //
                        axis = Line.CreateBound(XYZ.Zero, XYZ.Zero.Add(XYZ.BasisZ.Multiply(2)));
                        // The axis runs from the origin to (0, 0, 2) ft, so this is a quarter turn
                        // (π/2) about the vertical through the origin.
                        ElementTransformUtils.RotateElement(familyDocHost, oprInstance.Id, axis, Math.PI / 2);
                    }

                    #endregion

                    #region Map  2D OPR parameters to 3D RFA

                    if (familySymbol != null)
                    {
                        foreach (CFamilyParameter fp in opParams)
                        {
                            // A parameter already in the host family is reused as it is; otherwise
                            // it is added with the group, type and instance flag from the list.
                            fpOpr = familyDocHost.FamilyManager.get_Parameter(fp.name);
                            if (fpOpr == null)
                            {
                                fpOpr = familyDocHost.FamilyManager.AddParameter(fp.name, fp.group, fp.type, fp.isInstanceParam);
                            }
                            // A parameter with a formula gets only the formula. One without gets
                            // the value field that matches its storage type, and the other value
                            // fields are ignored.
                            if (fp.formula == null)
                            {
                                if (fpOpr.StorageType == StorageType.Integer)
                                {
                                    familyDocHost.FamilyManager.Set(fpOpr, fp.valueInt);
                                }
                                if (fpOpr.StorageType == StorageType.Double)
                                {
                                    familyDocHost.FamilyManager.Set(fpOpr, fp.valueDouble);
                                }
                                if (fpOpr.StorageType == StorageType.String)
                                {
                                    familyDocHost.FamilyManager.Set(fpOpr, fp.valueStr);
                                }
                            }
                            else
                            {
                                // List order matters here: byInstance and the plain and _Tp
                                // parameters come before the formula parameter that names them, so
                                // they already exist when SetFormula runs.
                                familyDocHost.FamilyManager.SetFormula(fpOpr, fp.formula);
                            }

                            // mappingEelemParam names a parameter of the nested type, e.g. r1.
                            // Linking it to the formula parameter, e.g. Op_area_r1_, makes the
                            // nested 2D family follow the host's value. A name the nested type
                            // lacks is skipped.
                            if (fpOpr != null && fp.mappingEelemParam != null)
                            {
                                paramOpr = familySymbol.get_Parameter(fp.mappingEelemParam.name);
                                if (paramOpr != null)
                                {
                                    familyDocHost.FamilyManager.AssociateElementParameterToFamilyParameter(paramOpr, fpOpr);
                                }
                            }
                        }
                    }

                    #endregion
                }
                t1.Commit();  // Nested family  2D OPR to  3D RFA
                // The host document is returned only after a successful commit; it is the same
                // document object that was passed in.
                retVal = familyDocHost;
            }
            finally {
                t1.Dispose();
            }

            return retVal;
        }




        /// <summary>
        /// set RFA symbol parameters
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public bool setSymbolParameters(FamilySymbol symbol)
        {
            return setSymbolParameters(symbol, null);
        }

        /// <summary>
        /// Builds the product's family type and loads it into the project, all in one project
        /// transaction: a matching type already in the project is reused, a clashing type name is
        /// renamed and a family of another category is refused (checkSymbolFromProject). The type's
        /// parameters are then set from the product and its description (xmlParser may be null).
        /// Returns the project's type, or null when a step fails; the project is then rolled back.
        /// </summary>
        public unsafe FamilySymbol createFamily(CProductFamily productFamily, CXmlParser xmlParser)
        {
            FamilySymbol symbol = null;
            CFamilyBuilder familyBuilder = null;
            Transaction projDocTr = null;

            // Stored before building, so the setSymbolParameters call below, and any later call,
            // works on this product.
            m_productFamily = productFamily;
            try
            {
                familyBuilder = CFamilyBuilder.getFamilyBuilder(m_app, m_project, m_qb, m_templateFolder, m_productFamily);
                projDocTr = new Transaction(m_project, "Create product family");
                projDocTr.Start();
                // checkSymbolFromProject may find the type already in the project (symbol is set)
                // or refuse it. Any early return leaves projDocTr uncommitted, so the finally
                // rolls the whole project change back.
                if (!familyBuilder.checkSymbolFromProject(ref symbol, m_project, ref projDocTr))
                {
                    return null;
                }
                if (symbol == null)
                {
                    // Short-circuit order: the 2D symbol is added only after the type was added;
                    // if either fails, nothing is loaded.
                    if (!familyBuilder.addType() || !familyBuilder.add2DSymbol())
                    {
                        return null;
                    }
                    symbol = familyBuilder.loadToProject(m_project);
                    if (symbol == null)
                    {
                        return null;
                    }
                }
                // Runs for reused and newly loaded types alike, so an existing type also gets the
                // current product values.
                if (!setSymbolParameters(symbol, xmlParser))
                {
                    return null;
                }
                projDocTr.Commit();
                return symbol;
            }
            catch (Exception e)
            {
                // Exceptions are written to the Revit journal with the family name and turned into
                // a null result; the finally then rolls the project back.
                m_app.WriteJournalComment("CFamilyCreator/Create family: " + productFamily.familyName + "\n" + e.ToString(), false);
                return null;
            }
            finally
            {
                // An uncommitted transaction is rolled back here.
                if (projDocTr != null)
                {
                    projDocTr.Dispose();
                }
                if (familyBuilder != null)
                {
                    // The builder is disposed on every path; the returned type lives in the
                    // project document.
                    familyBuilder.Dispose();
                }
            }
        }

        /// <summary>
        /// Sets the parameters of a project type: those the product sets, the product id (a radiator's
        /// product code too) that checkSymbolFromProject matches types by, and, from the product
        /// description when one is given, the product database file. False when the product's own
        /// setting fails.
        /// </summary>
        public bool setSymbolParameters(FamilySymbol symbol, CXmlParser xmlParser)
        {
            string qpdName = "";
            // The product's own parameters go first; when they fail, nothing else is written and
            // createFamily rolls back.
            if (!m_productFamily.setSymbolParameters(symbol))
            {
                return false;
            }
            // magiProductId is written for every product. The results of these
            // StaticUtils.setParameter calls are not checked, so they cannot make this method
            // return false.
            StaticUtils.setParameter(symbol, m_productFamily.productId, "magiProductId");
            if (m_productFamily is CRadiatorFamily)
            {
                StaticUtils.setParameter(symbol, ((CRadiatorFamily)m_productFamily).productCode, "magiProductCode");
            }
            // The XPath //QPD/Filename is searched anywhere in the description. magiQPD is written
            // only when a value is found and is left as it was otherwise.
            if (xmlParser != null && xmlParser.queryStringValue("//QPD/Filename", ref qpdName))
            {
                StaticUtils.setParameter(symbol, qpdName, "magiQPD");
            }
            return true;
        }

        /// <summary>
        /// place 2D symbol model in 3D RFA File: the symbol model (lengths in millimetres) drawn as a 2D
        /// family made from the template of its template type (outline curves, filled shapes, text notes
        /// and labels), named after its template type and the part class, loaded into the host family
        /// and placed once at the offset: a generic model as it is, an annotation or detail component in
        /// the host's floor plan view. False when a step fails.
        /// </summary>
        public unsafe static bool placeSymbolTo3DRFA(Document familyDocHost, int partClassId, CMcSymbolModel* symbol, string templateFolder, double offsetX_mm, double offsetY_mm)
        {
            // The native model is read in place through the pointer; it must stay valid for the
            // whole call and is neither changed nor freed here.
            symbolTemplateType templateType = (symbolTemplateType)symbol->templateType;
            bool isStatic = templateType == symbolTemplateType.StaticGenaric;
            bool isAirArrow = templateType == symbolTemplateType.AirArrow;
            // Annotations are drawn at paper size: CAnnotation2D scales their curves down by the
            // symbol's scale, and their texts are placed to match.
            double textFactor = (isStatic || isAirArrow) ? 1.0 : 1.0 / symbol->scale;
            // Enum name plus part class id, e.g. "Annotation 201"; it names the symbol and the
            // temporary file.
            string name = templateType + " " + partClassId;
            CCreate2D create = new CCreate2D(familyDocHost.Application, templateFolder);
            CurveArray outline = new CurveArray();
            List<CurveArrArray> shapes = new List<CurveArrArray>();
            List<CurveArray> loops = new List<CurveArray>();
            List<TextNoteCreationData> notes = new List<TextNoteCreationData>();
            List<CTextAttribute> labels = new List<CTextAttribute>();
            Document symbolDoc = null;
            Family symbolFamily = null;
            AutomaticFamilyLoadOptions op = null;
            Transaction t1 = null;
            string fullPath = null;

            // Curves of a filled shape come one loop after the other, each loop's curves together.
            int lastShape = -1, lastLoop = -1;
            for (int i = 0; i < symbol->curveCount; i++)
            {
                CMcCurve* c = symbol->curves + i;
                CurveArray target = outline;
                if (c->shape >= 0)
                {
                    if (c->shape != lastShape)
                    {
                        shapes.Add(new CurveArrArray());
                        lastShape = c->shape;
                        // Resetting the loop id makes loop 0 of a new shape start a new loop, even
                        // when the previous shape also ended on loop 0.
                        lastLoop = -1;
                    }
                    if (c->loop != lastLoop)
                    {
                        // loops also collects every loop of every shape in one flat list, which
                        // the air arrow path draws instead of the grouped shapes.
                        loops.Add(new CurveArray());
                        shapes[shapes.Count - 1].Append(loops[loops.Count - 1]);
                        lastLoop = c->loop;
                    }
                    target = loops[loops.Count - 1];
                }
                foreach (Curve curve in symbolCurves(c))
                {
                    target.Append(curve);
                }
            }
            for (int i = 0; i < symbol->textCount; i++)
            {
                CMcText* t = symbol->texts + i;
                // Degrees to radians; the text runs along (cos, sin) in the XY plane with up
                // vector Z × base. Example: 90° gives base (0, 1, 0) and up (−1, 0, 0).
                double angle = t->angle * Math.PI / 180;
                XYZ origin = CQmdToRfaUtils.MmToFeetXyz(t->x, t->y, 0).Multiply(textFactor);
                XYZ baseVec = new XYZ(Math.Cos(angle), Math.Sin(angle), 0);
                // Labels are the labels template's; in another template a label is a note of its text.
                if (t->tag == null || templateType != symbolTemplateType.SymbolWithLabels)
                {
                    TextNoteCreationData note = new TextNoteCreationData();
                    note.origin = origin;
                    note.baseVec = baseVec;
                    note.upVec = XYZ.BasisZ.CrossProduct(baseVec);
                    note.textSize = CQmdToRfaUtils.MmToFeet(t->size);
                    // For notes, the horizontal and vertical flags are combined into one
                    // TextAlignFlags value; labels keep them apart.
                    note.textAlign = (TextAlignFlags)(t->hAlign | t->vAlign);
                    note.text = new string(t->text);
                    notes.Add(note);
                }
                else
                {
                    CTextAttribute label = new CTextAttribute();
                    label.tag = new string(t->tag);
                    label.text = new string(t->text);
                    label.origin = origin;
                    label.baseVec = baseVec;
                    label.textSize = CQmdToRfaUtils.MmToFeet(t->size);
                    label.hAlign = (TextAlignFlags)t->hAlign;
                    label.vAlign = (TextAlignFlags)t->vAlign;
                    labels.Add(label);
                }
            }

            // The 2D family, each part drawn in a transaction of its own
            if (isStatic)
            {
                // A static symbol is first drawn into a generic 2D document, which newStatic2D
                // then turns into the named symbol family.
                Document genericDoc = create.newGeneric2D();
                CStatic2D static2D = new CStatic2D(genericDoc);
                // Each part is drawn only when present, and the chain stops at the first failure;
                // on failure the generic document is closed unsaved.
                if (!outline.IsEmpty && !static2D.createModelCurves(outline) ||
                    shapes.Count > 0 && !static2D.create2DShapes(shapes) ||
                    notes.Count > 0 && !static2D.createTextNotes(notes) ||
                    static2D.setSymbolName(name) == null)
                {
                    genericDoc.Close(false);
                    return false;
                }
                symbolDoc = create.newStatic2D(genericDoc, name);
            }
            else
            {
                // Any template type that is not air arrow, annotation or circuit symbol gets the
                // labels template.
                if (isAirArrow)
                {
                    symbolDoc = create.newAirArrow();
                }
                else if (templateType == symbolTemplateType.Annotation)
                {
                    symbolDoc = create.newAnnotation2D();
                }
                else if (templateType == symbolTemplateType.CircuitSymbol)
                {
                    symbolDoc = create.newCircuitSymbol2D();
                }
                else
                {
                    symbolDoc = create.newSymbolWithLabels2D();
                }
                CAnnotation2D annotation2D = new CAnnotation2D(symbolDoc, isAirArrow, symbol->scale);
                // An air arrow's filled shapes are drawn as boundary curves.
                if (!outline.IsEmpty && !annotation2D.createDetailCurves(outline) ||
                    shapes.Count > 0 && !(isAirArrow ? annotation2D.create2DFilledShape2(loops) : annotation2D.create2DFilledShape(shapes)) ||
                    notes.Count > 0 && !annotation2D.createTextNotes(notes) ||
                    labels.Count > 0 && !annotation2D.createLabels(labels) ||
                    annotation2D.setSymbolName(name) == null)
                {
                    symbolDoc.Close(false);
                    return false;
                }
            }
            // Also covers a template or static document that could not be created.
            if (symbolDoc == null)
            {
                return false;
            }

            // nest the 2D family in the 3D RFA
            fullPath = StaticUtils.getTempPath() + "\\" + name + ".rfa";
            // LoadFamily below takes a path, so the 2D family is saved under the symbol name in
            // the temporary folder and closed before loading.
            if (!StaticUtils.saveDocumentAs(symbolDoc, fullPath))
            {
                symbolDoc.Close(false);
                return false;
            }
            symbolDoc.Close(false);
            t1 = new Transaction(familyDocHost, "nest2D");
            t1.Start();
            try
            {
                op = new AutomaticFamilyLoadOptions();
                familyDocHost.LoadFamily(fullPath, op, out symbolFamily);
                FamilySymbol familySymbol = null;
                // The last type of the loaded family is placed; if the family has no type the
                // access below throws, and the catch turns that into false.
                foreach (FamilySymbol fs in symbolFamily.Symbols)
                {
                    familySymbol = fs;
                }
                // The offset is converted from millimetres, so 304.8 mm becomes 1 ft.
                XYZ origin = CQmdToRfaUtils.MmToFeetXyz(offsetX_mm, offsetY_mm, 0);
                // A generic model is placed free in the model; any other category is placed in the
                // first floor plan view found in the host.
                if (familySymbol.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                {
                    familyDocHost.FamilyCreate.NewFamilyInstance(origin, familySymbol, StructuralType.NonStructural);
                }
                else
                {
                    View planView = null;
                    foreach (Element e in CElementIter.findElementInstances(familyDocHost, BuiltInCategory.OST_Views))
                    {
                        if (((View)e).ViewType == ViewType.FloorPlan)
                        {
                            planView = (View)e;
                            break;
                        }
                    }
                    familyDocHost.FamilyCreate.NewFamilyInstance(origin, familySymbol, planView);
                }
                t1.Commit();
                return true;
            }
            catch (Exception e)
            {
                familyDocHost.Application.WriteJournalComment("CFamilyCreator/Place 2D symbol to family doc\n" + e.ToString(), false);
                return false;
            }
            finally
            {
                // Runs on success and failure alike: t1 is rolled back unless committed, the load
                // options are released and the temporary file is deleted.
                t1.Dispose();
                if (op != null)
                {
                    op.Dispose();
                }
                StaticUtils.deleteDiskFile(fullPath);
            }
        }

        /// <summary>
        /// The Revit curves of a symbol curve, in feet: a line, an arc through its middle point, or a
        /// circle as two half arcs.
        /// </summary>
        private unsafe static CurveArray symbolCurves(CMcCurve* c)
        {
            CurveArray result = new CurveArray();
            XYZ p1 = CQmdToRfaUtils.MmToFeetXyz(c->x1, c->y1, 0);
            // Kind 1 is a line from point 1 to point 2. Kind 2 is an arc from point 1 to point 2
            // through point 3. Any other kind is a circle centred on point 1 with radius x2 in
            // millimetres.
            if (c->kind == 1)
            {
                result.Append(Line.CreateBound(p1, CQmdToRfaUtils.MmToFeetXyz(c->x2, c->y2, 0)));
            }
            else if (c->kind == 2)
            {
                result.Append(Arc.Create(p1, CQmdToRfaUtils.MmToFeetXyz(c->x2, c->y2, 0), CQmdToRfaUtils.MmToFeetXyz(c->x3, c->y3, 0)));
            }
            else
            {
                // The full circle, 0 to 2π, lies on a plane through point 1 with normal Z and is
                // handed to splitCircle; e.g. x2 = 152.4 mm gives a radius of 0.5 ft.
                result = CQmdToRfaUtils.splitCircle(Arc.Create(new Plane(XYZ.BasisZ, p1), CQmdToRfaUtils.MmToFeet(c->x2), 0, 2 * Math.PI));
            }
            return result;
        }

        /// <summary>
        /// Set "Work Plane" parameter for service face based component
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        public static bool changeWorkPlaneParameter(ref Family family)
        {
            bool retVal = false;
            Parameter param1 = null;
            Parameter param2 = null;

            // Only a family whose category has a name is changed; otherwise false is returned and
            // nothing is set.
            if (family.FamilyCategory.Name != null)
            {
                param1 = family.get_Parameter(BuiltInParameter.FAMILY_WORK_PLANE_BASED);
                if (param1 != null)
                {
                    // Yes/no parameters take 1 for yes, so the family becomes work-plane based.
                    param1.Set(1);
                    retVal = true;
                }

                param2 = family.get_Parameter(BuiltInParameter.FAMILY_SHARED);
                if (param2 != null)
                {
                    // 0 makes the family not shared. The result is true when either parameter
                    // exists, even if only one was set; the ref family itself is never reassigned.
                    param2.Set(0);
                    retVal = true;
                }

            }
            return retVal;
        }

        public static Element getHostedElement(Document _familyDoc, bool isDelete) {
            
            Element retValue = null, el = null;
            
            ElementClassFilter elementTypeFilter = new ElementClassFilter(typeof(SketchPlane));
            FilteredElementCollector col = new FilteredElementCollector(_familyDoc);
            col.WherePasses(elementTypeFilter);
            IList<Element> elementsCollector = col.ToElements();
            string sketchId = "",  sketchUniqueId = "";
            // Both SketchPlaneIDs and SketchPlaneIDsNote must exist for the lookup. In the current
            // type, the first holds an element id and a unique id joined by ';'.
            FamilyParameter fpSketch = _familyDoc.FamilyManager.get_Parameter("SketchPlaneIDs");
            FamilyParameter fpSketchNote = _familyDoc.FamilyManager.get_Parameter("SketchPlaneIDsNote");
            if (fpSketch != null && fpSketchNote != null) {
                string str = _familyDoc.FamilyManager.CurrentType.AsString(fpSketch);
                // The stored value must contain a ';' so that both ids can be read.
                string[] ids = str.Split(';');
                sketchId = ids[0];
                sketchUniqueId = ids[1];
                // With isDelete, both parameters are removed after being read, so a later call
                // finds no stored pair and returns null.
                if (isDelete) {
                    _familyDoc.FamilyManager.RemoveParameter(fpSketch);
                    _familyDoc.FamilyManager.RemoveParameter(fpSketchNote);
                }
            }
            foreach (Element e in elementsCollector) {
                string id = e.Id.ToString();
                string uid = e.UniqueId;

                // A sketch plane matches only when both its element id text and its unique id
                // equal the stored pair; with no stored pair, the empty ids match nothing and null
                // is returned.
                if (id == sketchId && uid == sketchUniqueId) {
                    retValue = e;
                    break;
                }
            }
            return retValue;
        }


        private unsafe static List<CFamilyParameter> addOPRParams(short oprType, CFloatArray* oprRadius_mm, CFloatArray* oprAngle_deg)
        {
            // Builds 19 parameters: the byInstance switch, then a group of three each for the
            // range type, the three radii, the angle and the direction. In each group, the _Tp
            // parameter and the plain one get the same starting value. The parameter ending in _
            // takes one of them by formula and is mapped to the nested family's parameter.
            List<CFamilyParameter> fpList = new List<CFamilyParameter>();
            CFamilyParameter fpR0 = null;
            CFamilyParameter fpOpType = null;
            CFamilyParameter fpOpType1 = null, fpOpType1_ = null;
            CFamilyParameter fpOpRadius = null;
            CFamilyParameter fpOpRadius2 = null, fpOpRadius2_ = null;
            CFamilyParameter fpOpRadius3 = null, fpOpRadius3_ = null;
            CFamilyParameter fpOpAngle = null, fpOpAngle_ = null;
            CFamilyParameter fpOpDir = null, fpOpDir_ = null;

            fpR0 = new CFamilyParameter("byInstance", ParameterType.YesNo, false);
            fpR0.group = BuiltInParameterGroup.PG_DATA;
            // byInstance starts off (0), so every formula below picks the _Tp value until the
            // switch is turned on.
            fpR0.valueInt = 0;  //  default "by type"
            fpList.Add(fpR0);

            fpOpType = new CFamilyParameter("1Circ_2Sect_3Diam_Tp", ParameterType.Integer, true);
            fpOpType.group = BuiltInParameterGroup.PG_DATA;
            fpOpType.valueInt = oprType;  //  default value by type
            fpList.Add(fpOpType);

            fpOpType1 = new CFamilyParameter("1Circ_2Sect_3Diam", ParameterType.Integer, false);
            fpOpType1.group = BuiltInParameterGroup.PG_DATA;
            fpOpType1.valueInt = oprType;    //  specific by instance
            fpList.Add(fpOpType1);

            fpOpType1_ = new CFamilyParameter("1Circ_2Sect_3Diam_", ParameterType.Integer, false);  // hidden instance parameter, which uses
            fpOpType1_.group = BuiltInParameterGroup.PG_DATA;
            // Example: with byInstance 0, this formula yields 1Circ_2Sect_3Diam_Tp, which holds
            // oprType.
            fpOpType1_.formula = "if(byInstance, 1Circ_2Sect_3Diam, 1Circ_2Sect_3Diam_Tp)";
            fpOpType1_.mappingEelemParam = new CFamilyParameter("1C_2S_3D", ParameterType.Integer);   //  specific RFA name
            fpList.Add(fpOpType1_);


            fpOpRadius = new CFamilyParameter("Op_area_r1_Tp", ParameterType.Length, true);
            fpOpRadius.group = BuiltInParameterGroup.PG_GEOMETRY;
            // Millimetres to feet: a 500 mm radius becomes 500 / 304.8 ≈ 1.64 ft.
            fpOpRadius.valueDouble = (oprRadius_mm->get(0)) / 304.8;  //  default value by type
            fpList.Add(fpOpRadius);

            fpOpRadius2 = new CFamilyParameter("Op_area_r1", ParameterType.Length, false);
            fpOpRadius2.group = BuiltInParameterGroup.PG_GEOMETRY;
            fpOpRadius2.valueDouble = (oprRadius_mm->get(0)) / 304.8;  //  specific by instance
            fpList.Add(fpOpRadius2);

            fpOpRadius2_ = new CFamilyParameter("Op_area_r1_", ParameterType.Length, false);  // hidden instance parameter, which uses
            fpOpRadius2_.group = BuiltInParameterGroup.PG_GEOMETRY;
            fpOpRadius2_.formula = "if(byInstance, Op_area_r1, Op_area_r1_Tp)";
            fpOpRadius2_.mappingEelemParam = new CFamilyParameter("r1", ParameterType.Length);   //  specific RFA name
            fpList.Add(fpOpRadius2_);
            
            fpOpRadius3 = new CFamilyParameter("Op_area_r2_Tp", ParameterType.Length, true);
            fpOpRadius3.group = BuiltInParameterGroup.PG_GEOMETRY;
            // Index 1 of the radius array is r2, and index 2 below is r3.
            fpOpRadius3.valueDouble = (oprRadius_mm->get(1)) / 304.8;  //  default value by type
            fpList.Add(fpOpRadius3);

            fpOpRadius3 = new CFamilyParameter("Op_area_r2", ParameterType.Length, false);
            fpOpRadius3.group = BuiltInParameterGroup.PG_GEOMETRY;
            fpOpRadius3.valueDouble = (oprRadius_mm->get(1)) / 304.8;  //  specific by instance
            fpList.Add(fpOpRadius3);

            fpOpRadius3_ = new CFamilyParameter("Op_area_r2_", ParameterType.Length, false);  // hidden instance parameter, which uses
            fpOpRadius3_.group = BuiltInParameterGroup.PG_GEOMETRY;
            fpOpRadius3_.formula = "if(byInstance, Op_area_r2, Op_area_r2_Tp)";
            fpOpRadius3_.mappingEelemParam = new CFamilyParameter("r2", ParameterType.Length);   //  specific RFA name
            fpList.Add(fpOpRadius3_);

            fpOpRadius = new CFamilyParameter("Op_area_r3_Tp", ParameterType.Length, true);
            fpOpRadius.group = BuiltInParameterGroup.PG_GEOMETRY;
            fpOpRadius.valueDouble = (oprRadius_mm->get(2)) / 304.8;  //  default value by type
            fpList.Add(fpOpRadius);

            fpOpRadius2 = new CFamilyParameter("Op_area_r3", ParameterType.Length, false);
            fpOpRadius2.group = BuiltInParameterGroup.PG_GEOMETRY;
            fpOpRadius2.valueDouble = (oprRadius_mm->get(2)) / 304.8;  // specific by instance
            fpList.Add(fpOpRadius2);

            fpOpRadius2_ = new CFamilyParameter("Op_area_r3_", ParameterType.Length, false);  // hidden instance parameter, which uses
            fpOpRadius2_.group = BuiltInParameterGroup.PG_GEOMETRY;
            fpOpRadius2_.formula = "if(byInstance, Op_area_r3, Op_area_r3_Tp)";
            fpOpRadius2_.mappingEelemParam = new CFamilyParameter("r3", ParameterType.Length);   //  specific RFA name
            fpList.Add(fpOpRadius2_);


            // angle
            fpOpAngle = new CFamilyParameter("Op_area_ang_Tp", ParameterType.Angle, true);
            fpOpAngle.group = BuiltInParameterGroup.PG_GEOMETRY;
            // Degrees to radians, so 90° becomes π/2 ≈ 1.571; index 0 of the angle array is the
            // angle, and index 1 is the direction.
            fpOpAngle.valueDouble = (oprAngle_deg->get(0)) * Math.PI / 180;  //  default value by type
            fpList.Add(fpOpAngle);

            fpOpAngle = new CFamilyParameter("Op_area_ang", ParameterType.Angle, false);
            fpOpAngle.group = BuiltInParameterGroup.PG_GEOMETRY;
            fpOpAngle.valueDouble = (oprAngle_deg->get(0)) * Math.PI / 180;  //  specific by instance
            fpList.Add(fpOpAngle);

            fpOpAngle_ = new CFamilyParameter("Op_area_ang_", ParameterType.Angle, false);  // hidden instance parameter, which uses
            fpOpAngle_.group = BuiltInParameterGroup.PG_GEOMETRY;
            fpOpAngle_.formula = "if(byInstance, Op_area_ang, Op_area_ang_Tp)";
            fpOpAngle_.mappingEelemParam = new CFamilyParameter("angle", ParameterType.Angle);   //  specific RFA name
            fpList.Add(fpOpAngle_);

            // direction

            fpOpDir = new CFamilyParameter("Op_area_dir_Tp", ParameterType.Angle, true);
            fpOpDir.group = BuiltInParameterGroup.PG_GEOMETRY;
            fpOpDir.valueDouble = (oprAngle_deg->get(1)) * Math.PI / 180;  //  default value by type
            fpList.Add(fpOpDir);

            fpOpDir = new CFamilyParameter("Op_area_dir", ParameterType.Angle, false);
            fpOpDir.group = BuiltInParameterGroup.PG_GEOMETRY;
            fpOpDir.valueDouble = (oprAngle_deg->get(1)) * Math.PI / 180;  //  specific by instance
            fpList.Add(fpOpDir);

            fpOpDir_ = new CFamilyParameter("Op_area_dir_", ParameterType.Angle, false);  // hidden instance parameter, which uses
            fpOpDir_.group = BuiltInParameterGroup.PG_GEOMETRY;
            fpOpDir_.formula = "if(byInstance, Op_area_dir, Op_area_dir_Tp)";
            fpOpDir_.mappingEelemParam = new CFamilyParameter("direction", ParameterType.Angle);   //  specific RFA name
            fpList.Add(fpOpDir_);

            // Returned in build order, which placeOprTo3DRFA relies on when it sets the formulas.
            return fpList;
        }


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                destruct();
            }
        }

        /// <summary>
        /// Runs the disposing path, then stops finalization of this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
    }
}
