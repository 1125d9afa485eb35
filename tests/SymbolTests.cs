/*
 * Tests for building 2D symbol families with CCreate2D, whose template families come from the data
 * folder. CCreate2D makes family documents of several kinds. CStatic2D draws model curves,
 * extruded shapes and text notes into a generic model, which newStatic2D then nests as a
 * work-plane-based family. CAnnotation2D draws scaled detail curves, filled regions, notes and
 * labels into an annotation family. Square, Circle, Shape and Note build the inputs, and the
 * results are read back by element class through Samples.All.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Welvidor.SymbolUtils;
using Welvidor.SymbolUtils.Creation;
using Xunit;
using static Welvidor.RevitCommonUtils.Tests.Samples;

namespace Welvidor.RevitCommonUtils.Tests
{
    // 2D symbols drawn into family documents made from the template families under data/
    public class SymbolTests
    {
        /// <summary>
        /// Four lines taken in order around the corners, starting at (-half,-half). The index (i +
        /// 1) % 4 closes the loop, so for i = 3 the last line runs from p[3] back to p[0].
        /// </summary>
        static CurveArray Square(double half)
        {
            XYZ[] p = { new XYZ(-half, -half, 0), new XYZ(half, -half, 0), new XYZ(half, half, 0), new XYZ(-half, half, 0) };
            CurveArray a = new CurveArray();
            for (int i = 0; i < 4; i++)
                a.Append(Line.CreateBound(p[i], p[(i + 1) % 4]));
            return a;
        }

        /// <summary>
        /// Two half arcs from Arc.Create(end0, end1, pointOnArc): the upper one from (r,0) to
        /// (-r,0) through (0,r), and the lower one back through (0,-r). Together they form one
        /// closed loop.
        /// </summary>
        static CurveArray Circle(double r)
        {
            CurveArray a = new CurveArray();
            a.Append(Arc.Create(new XYZ(r, 0, 0), new XYZ(-r, 0, 0), new XYZ(0, r, 0)));
            a.Append(Arc.Create(new XYZ(-r, 0, 0), new XYZ(r, 0, 0), new XYZ(0, -r, 0)));
            return a;
        }

        /// <summary>
        /// Wraps a single loop as one profile, which is the form the shape and filled-region calls
        /// take.
        /// </summary>
        static CurveArrArray Shape(CurveArray loop)
        {
            CurveArrArray a = new CurveArrArray();
            a.Append(loop);
            return a;
        }

        static TextNoteCreationData Note(string text, double sizeMm, XYZ origin)
        {
            // Mm turns millimetres into feet, so a 2.5 mm size becomes 2.5 / 304.8 ≈ 0.0082 ft.
            return new TextNoteCreationData { text = text, textSize = sizeMm * Mm, origin = origin, textAlign = TextAlignFlags.TEF_ALIGN_CENTER };
        }

        [Fact]
        public void StaticSymbolIsDrawnInAGenericModelAndNestedOnTheStaticTemplatesWorkPlane()
        {
            Application app = new Application();
            CCreate2D create = new CCreate2D(app, Folder);
            Document generic = create.newGeneric2D();
            CStatic2D symbol = new CStatic2D(generic);
            Assert.True(symbol.createModelCurves(Square(100 * Mm)));
            Assert.True(symbol.create2DShapes(new List<CurveArrArray> { Shape(Circle(20 * Mm)) }));
            Assert.True(symbol.createTextNotes(new List<TextNoteCreationData> { Note("P1", 2.5, XYZ.Zero), Note("Pump", 3.5, new XYZ(0, 0.1, 0)) }));
            // setSymbolName hands back the same document it was given, not a copy.
            Assert.Same(generic, symbol.setSymbolName("Pump"));

            // newStatic2D uses up the generic document: afterwards that document is no longer a
            // valid object.
            Document staticDoc = create.newStatic2D(generic, "Pump");
            Assert.NotNull(staticDoc);
            Assert.False(generic.IsValidObject);
            FamilyInstance instance = All<FamilyInstance>(staticDoc).Single();
            // The nested family and its type are the given name with "_0" added.
            Assert.Equal("Pump_0", instance.Symbol.Name);
            Assert.Equal("Pump_0", instance.Symbol.Family.Name);
            // FAMILY_WORK_PLANE_BASED reading 1 means the nested family is placed on a work plane,
            // here the template's Ref. Level.
            Assert.Equal(1, instance.Symbol.Family.get_Parameter(BuiltInParameter.FAMILY_WORK_PLANE_BASED).AsInteger());
            Assert.Equal("Ref. Level", instance.Host.Name);

            // the nested symbol has what was drawn
            Document nested = staticDoc.EditFamily(All<Family>(staticDoc).Single(f => f.Name == "Pump_0"));

            // The curves come back in the order Square appended them, so the first one starts at
            // the (-100 mm, -100 mm) corner.
            List<ModelCurve> curves = All<ModelCurve>(nested);
            Assert.Equal(4, curves.Count);
            Near(new XYZ(-100 * Mm, -100 * Mm, 0), curves[0].GeometryCurve.GetEndPoint(0));
            Extrusion extrusion = All<Extrusion>(nested).Single();
            // The circle is extruded to a depth of 2 mm, compared to 12 decimal places in feet.
            Assert.Equal(2 * Mm, extrusion.EndOffset, 12);
            Assert.Equal("magi2D", extrusion.Subcategory.Name);

            List<TextNote> notes = All<TextNote>(nested);
            Assert.Equal(new[] { "P1", "Pump" }, notes.Select(n => n.Text));
            // Note types are numbered from 1 and carry their size in millimetres, one type for
            // each distinct size.
            Assert.Equal(new[] { "Type 1 2.5 mm", "Type 2 3.5 mm" }, notes.Select(n => n.TextNoteType.Name));
            Assert.Equal(3.5 * Mm, notes[1].TextNoteType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble(), 12);
            // the note wraps at the width of its text, not at the text height
            Assert.Equal(1.08 * 3.5 * Mm * 4, notes[1].Width, 12);
        }

        [Fact]
        public void AnnotationSymbolGetsScaledCurvesAFilledRegionTextAndItsLabels()
        {
            CCreate2D create = new CCreate2D(new Application(), Folder);
            Document doc = create.newSymbolWithLabels2D();
            // With a scale of 50, drawn coordinates are divided by 50: the unit square's corners
            // at ±1 end up at ±0.02, and the 0.5 circle gets a radius of 0.01.
            CAnnotation2D symbol = new CAnnotation2D(doc, false, 50);
            Assert.True(symbol.createDetailCurves(Square(1.0)));
            Assert.True(symbol.create2DFilledShape(new List<CurveArrArray> { Shape(Circle(0.5)) }));
            Assert.True(symbol.createTextNotes(new List<TextNoteCreationData> { Note("AT-1", 2.5, XYZ.Zero) }));
            List<CTextAttribute> labels = new List<CTextAttribute>
            {
                new CTextAttribute { tag = "Flow", text = "120 l/s", origin = new XYZ(0.02, 0, 0), baseVec = new XYZ(0, -1, 0), textSize = 2.5 * Mm,
                    hAlign = TextAlignFlags.TEF_ALIGN_CENTER, vAlign = TextAlignFlags.TEF_ALIGN_MIDDLE },
                new CTextAttribute { tag = "Size", text = "DN100", origin = new XYZ(0, -0.02, 0), baseVec = XYZ.BasisX, textSize = 3.5 * Mm },
                // the template has the parameter Att2 but no label showing it
                new CTextAttribute { tag = "Code", text = "X", origin = new XYZ(1, 1, 0), baseVec = XYZ.BasisY, textSize = 2.5 * Mm },
            };
            Assert.True(symbol.createLabels(labels));

            List<DetailCurve> curves = All<DetailCurve>(doc);
            Assert.Equal(4, curves.Count);
            Near(new XYZ(-0.02, -0.02, 0), curves[0].GeometryCurve.GetEndPoint(0));
            FilledRegion region = All<FilledRegion>(doc).Single();
            // The filled region belongs to the family's only view.
            Assert.Equal(All<View>(doc).Single().Id, region.OwnerViewId);
            Assert.Equal(0.01, ((Arc)region.GetBoundaries().Single().First()).Radius, 12);
            TextNote note = All<TextNote>(doc).Single();
            Assert.Equal("Type 1 2.5 mm", note.TextNoteType.Name);
            // 1.08 × 2.5 mm × 4 = 10.8 mm, the same factors as the static test's width but with
            // the smaller text size.
            Assert.Equal(1.08 * 2.5 * Mm * 4, note.Width, 12);

            FamilyManager fm = doc.FamilyManager;
            // Family parameters are named after the label tags, in the order given, Code included.
            Assert.Equal(new[] { "Flow", "Size", "Code" }, fm.Parameters.Select(p => p.Definition.Name));
            Assert.Equal("120 l/s", fm.CurrentType.AsString(fm.get_Parameter("Flow")));
            // Labels are text elements that are not notes.
            List<TextElement> texts = All<TextElement>(doc).Where(t => !(t is TextNote)).ToList();
            // Code has no label in the template, so only two labels are placed.
            Assert.Equal(new[] { "Flow", "Size" }, texts.Select(t => t.Text));
            // turned from the X axis to the base vector, then moved by the origin
            Near(new XYZ(0, -1, 0), texts[0].BaseDirection);
            Near(new XYZ(0.02, 0, 0), texts[0].Coord);
            Near(new XYZ(0, -0.03, 0), texts[1].Coord);
            Near(XYZ.BasisX, texts[1].BaseDirection);
            // Label types are numbered from 0, while note types are numbered from 1.
            Assert.Equal(new[] { "Type 0 2.5 mm", "Type 1 3.5 mm" }, texts.Select(t => t.Symbol.Name));
            // These integers are the stored forms of the centre and middle alignment given to the
            // Flow label.
            Assert.Equal(4, texts[0].get_Parameter(BuiltInParameter.TEXT_ALIGN_HORZ).AsInteger());
            Assert.Equal(32, texts[0].get_Parameter(BuiltInParameter.TEXT_ALIGN_VERT).AsInteger());
            Assert.Equal(1, symbol.errCount);
        }

        [Fact]
        public void AFailingStepRollsBackWhatItDrew()
        {
            CCreate2D create = new CCreate2D(new Application(), Folder);
            Document generic = create.newGeneric2D();
            CStatic2D symbol = new CStatic2D(generic);
            // the second shape has no loops: the first one's extrusion goes too
            Assert.False(symbol.create2DShapes(new List<CurveArrArray> { Shape(Square(0.1)), new CurveArrArray() }));
            Assert.Empty(All<Extrusion>(generic));
            // No sketch plane is left either, so everything the failed call created is rolled
            // back.
            Assert.Empty(All<SketchPlane>(generic));

            Document annotation = create.newAnnotation2D();
            CAnnotation2D symbol2 = new CAnnotation2D(annotation, false, 1);
            CurveArray open = Square(0.1);
            // A fifth line runs outward from the (-0.1, 0.1) corner to (-0.2, 0.2), which leaves
            // the boundary open.
            open.Append(Line.CreateBound(new XYZ(-0.1, 0.1, 0), new XYZ(-0.2, 0.2, 0)));
            Assert.False(symbol2.create2DFilledShape(new List<CurveArrArray> { Shape(open) }));
            Assert.Empty(All<FilledRegion>(annotation));
            // The one failed filled-shape call adds 2 to errCount and leaves a message in errInfo.
            Assert.Equal(2, symbol2.errCount);
            Assert.False(string.IsNullOrEmpty(symbol2.errInfo));

            // detail curves need the view of a detail or annotation family
            Assert.False(new CAnnotation2D(generic, false, 1).createDetailCurves(Square(0.1)));
            Assert.Empty(All<DetailCurve>(generic));
        }
    }
}
