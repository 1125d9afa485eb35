/*
 * Builds product families in a project through CPluginFamilyCreator and checks what it puts there.
 * Each test gets a fresh project from the constructor, since xUnit makes a new instance per test.
 * Each test then calls Create, which writes an XML product description pointing at the sample
 * files, runs the creator while MessageBoxes answers and collects any boxes, and returns the
 * resulting type or null. The tests cover the family's parameters, connectors and nested 2D
 * families, reuse of a family by later products, refusals reported by box or journal, model
 * parameter overrides, electrical operating ranges and lookups under a comma decimal culture.
 * PlacedConnectors turns a placed instance's connectors into text for comparing positions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Xunit;
using static Welvidor.RevitCommonUtils.Tests.Samples;

namespace Welvidor.RevitCommonUtils.Tests
{
    // Product families built from product descriptions (the sample database and templates under data/) into a project
    public class FamilyCreatorTests
    {
        /// <summary>
        /// One Application serves the instance; the project is made in the constructor, so no test
        /// sees another's families.
        /// </summary>
        readonly Application m_app = new Application();
        readonly Document m_project;

        public FamilyCreatorTests() { m_project = m_app.NewProjectDocument(UnitSystem.Metric); }

        // Runs the product's description through CPluginFamilyCreator; the message boxes it shows are answered and collected
        FamilySymbol Create(string partClass, string productId, List<string> boxes = null, string rfaName = null, string qpd = "Products.qpd", string templates = null,
            string modelParams = null)
        {
            // The optional RfaName and QModelParams elements are written only when given, and the
            // template folder falls back to Folder; Create("Fan", "DF-400") thus names
            // Products.qpd and Products.ddq under Folder, part class Fan and product DF-400.
            string xml = "<Product><QPD><Filename>" + Path.Combine(Folder, qpd) + "</Filename></QPD><DDQ><Filename>" + Path.Combine(Folder, "Products.ddq")
                + "</Filename></DDQ><TemplateFolder>" + (templates ?? Folder) + "</TemplateFolder><QPDClass><Name>" + partClass + "</Name></QPDClass><ProductID>"
                + productId + "</ProductID>" + (rfaName == null ? "" : "<RfaName>" + rfaName + "</RfaName>")
                + (modelParams == null ? "" : "<QModelParams>" + modelParams + "</QModelParams>") + "</Product>";
            // Assigned inside the callback, so it stays null if the creator returns null or is
            // never reached.
            FamilySymbol symbol = null;
            List<MessageBoxes.Box> shown = MessageBoxes.Answer(() =>
            {
                // The creator is disposed inside the callback, so boxes it shows while disposing
                // are collected too.
                using (CPluginFamilyCreator creator = new CPluginFamilyCreator(m_app, m_project, new MemoryStream(Encoding.UTF8.GetBytes(xml))))
                    symbol = creator.createFamily();
            });
            // Without a list the caller expects no box at all; with one, the texts are handed back
            // for the caller to compare.
            if (boxes == null)
                Assert.Empty(shown);
            else
                boxes.AddRange(shown.Select(b => b.text));
            return symbol;
        }

        [Fact]
        public void AProductDescriptionGivesTheProjectAFamilyTypeWithItsParametersAndConnectors()
        {
            FamilySymbol symbol = Create("Fan", "DF-400");

            Assert.Equal("Duct Fan", symbol.Family.Name);
            Assert.Equal("DF-400", symbol.Name);
            // A fan product ends up in the duct accessory category, compared through the category
            // id's integer value.
            Assert.Equal((int)BuiltInCategory.OST_DuctAccessory, symbol.Category.Id.IntegerValue);
            Assert.Equal("DF-400", symbol.get_Parameter("magiProductId").AsString());
            Assert.Equal(2, symbol.get_Parameter("magiFlags").AsInteger());
            // The project holds exactly this one type.
            Assert.Same(symbol, All<FamilySymbol>(m_project).Single());

            // the family's duct connectors: rectangular, sized by its parameters, and linked to each other
            Document family = m_project.EditFamily(symbol.Family);
            // EditFamily opens the family document so its connectors can be listed; the asserts
            // below rely on their order.
            List<ConnectorElement> connectors = All<ConnectorElement>(family);
            Assert.Equal(2, connectors.Count);
            // The first connector sits 300 mm along negative X and the second faces positive X;
            // sizes are compared to 9 decimal places.
            Assert.True(new XYZ(-300 * Mm, 0, 0).IsAlmostEqualTo(connectors[0].Origin));
            Assert.True(new XYZ(1, 0, 0).IsAlmostEqualTo(connectors[1].Direction));
            foreach (ConnectorElement c in connectors)
            {
                Assert.Equal(Domain.DomainHvac, c.Domain);
                Assert.Equal((int)ConnectorProfileType.Rectangular, c.get_Parameter(BuiltInParameter.CONNECTOR_PROFILE_TYPE).AsInteger());
                Assert.Equal(400 * Mm, c.get_Parameter(BuiltInParameter.CONNECTOR_WIDTH).AsDouble(), 9);
                Assert.Equal(200 * Mm, c.get_Parameter(BuiltInParameter.CONNECTOR_HEIGHT).AsDouble(), 9);
            }
            // The first connector's linked id is the second's, and the MC_B2 family parameter
            // drives the second's width.
            Assert.Equal(connectors[1].Id, connectors[0].m_linkedId);
            FamilyParameter width = family.FamilyManager.get_Parameter("MC_B2");
            Assert.Contains(connectors[1].get_Parameter(BuiltInParameter.CONNECTOR_WIDTH), width.AssociatedParameters);
        }

        [Fact]
        public void TheProductsSymbolModelAndAirArrowAreNestedIn2DFamilies()
        {
            FamilySymbol symbol = Create("SupplyAirTerminal", "AT-125");

            Document family = m_project.EditFamily(symbol.Family);
            // the connector's holder, then the 2D families in the floor plan
            List<FamilyInstance> nested = All<FamilyInstance>(family);
            // The holder comes first; removing it leaves the arrow at index 0 and the symbol at
            // index 1, both owned by the Ref. Level view.
            Assert.Equal(new[] { "XYZconnectorHolder", "AirArrow 201", "SymbolWithLabels 201" }, nested.Select(i => i.Symbol.Family.Name));
            nested.RemoveAt(0);
            Assert.All(nested, i => Assert.Equal("Ref. Level", family.GetElement(i.OwnerViewId).Name));

            // the symbol: its circle and arc scaled to paper size, its filled triangle, text and label
            Document labels = family.EditFamily(nested[1].Symbol.Family);
            // After the removal, index 1 is the symbol family.
            Assert.Equal(3, All<DetailCurve>(labels).Count);
            // The first of the three curves is an arc of 75 mm radius.
            Assert.Equal(75 * Mm, ((Arc)All<DetailCurve>(labels)[0].GeometryCurve).Radius, 9);
            Assert.Single(All<FilledRegion>(labels));
            Assert.Equal("S", All<TextNote>(labels).Single().Text);
            // The Flow text comes from the product through the current type.
            Assert.Equal("50 l/s", labels.FamilyManager.CurrentType.AsString(labels.FamilyManager.get_Parameter("Flow")));

            // the arrow at model size, its head as boundary curves
            Document arrow = family.EditFamily(nested[0].Symbol.Family);
            // Index 0 is the arrow family.
            List<DetailCurve> curves = All<DetailCurve>(arrow);
            Assert.Equal(4, curves.Count);
            Assert.True(new XYZ(0, 400 * Mm, 0).IsAlmostEqualTo(curves[3].GeometryCurve.GetEndPoint(0)));
            // The first curve is not a boundary while the other three are, and the fourth starts
            // 400 mm up the Y axis.
            Assert.Equal(new[] { 0, 1, 1, 1 }, curves.Select(c => c.get_Parameter(BuiltInParameter.CURVE_IS_BOUNDARY).AsInteger()));
        }

        [Fact]
        public void AnotherProductOfTheFamilyAddsATypeRenamedWhenItsNameIsTaken()
        {
            FamilySymbol first = Create("SupplyAirTerminal", "AT-125");
            // the same product again finds its type
            Assert.Same(first, Create("SupplyAirTerminal", "AT-125"));

            FamilySymbol second = Create("SupplyAirTerminal", "AT-160", qpd: "MoreProducts.qpd");
            // The new type would take the name AT 125, which the first product's type already
            // holds, so it gets the -1 suffix while keeping its own product id.
            Assert.Equal("AT 125-1", second.Name);
            Assert.Equal("AT-160", second.get_Parameter("magiProductId").AsString());
            Assert.Same(first.Family, second.Family);
            // Both types are listed in creation order, and adding the second type leaves the
            // family with three nested instances.
            Assert.Equal(new[] { "AT 125", "AT 125-1" }, first.Family.Symbols.Select(s => s.Name));
            // the family keeps its connector's holder, one arrow and one symbol
            Assert.Equal(3, All<FamilyInstance>(m_project.EditFamily(first.Family)).Count);
        }

        // The connectors of a placed instance of the type: origins in millimetres, directions
        string PlacedConnectors(FamilySymbol symbol)
        {
            FamilyInstance instance = m_project.Create.NewFamilyInstance(XYZ.Zero, symbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            // Each coordinate is divided by the unit and rounded to 6 places; adding 0.0 turns a
            // negative zero into 0, so a direction of (-0, 0, 1) prints as 0,0,1.
            System.Func<XYZ, double, string> text = (v, unit) => string.Join(",", new[] { v.X, v.Y, v.Z }.Select(d => System.Math.Round(d / unit, 6) + 0.0));
            // Each connector becomes origin>direction, with the origin in millimetres and the
            // direction as its Z basis, joined by spaces in the connector manager's order.
            return string.Join(" ", instance.MEPModel.ConnectorManager.Connectors.Cast<Connector>().Select(c => text(c.Origin, Mm) + ">" + text(c.CoordinateSystem.BasisZ, 1)));
        }

        [Fact]
        public void AnotherProductOfAStaticFamilyPlacesItsConnectorsThroughTheirHolders()
        {
            FamilySymbol first = Create("AirHandlingUnit", "CX-12", qpd: "MoreProducts.qpd");
            FamilySymbol second = Create("AirHandlingUnit", "CX-20", qpd: "MoreProducts.qpd");

            Assert.Same(first.Family, second.Family);
            Document family = m_project.EditFamily(first.Family);
            // Four connectors and four nested instances, one holder per connector.
            Assert.Equal(4, All<ConnectorElement>(family).Count);
            Assert.Equal(4, All<FamilyInstance>(family).Count);
            // Both types share the family yet place their connectors differently: CX-20 moves them
            // out to 2000 mm and 1100 mm height and turns the second from up to positive Y.
            Assert.Equal("0,200,800>0,0,1 1200,200,800>0,0,1 0,600,800>-1,0,0 1200,600,800>1,0,0", PlacedConnectors(first));
            Assert.Equal("0,300,1100>0,0,1 2000,300,1100>0,1,0 0,900,1100>-1,0,0 2000,900,1100>1,0,0", PlacedConnectors(second));
        }

        [Fact]
        public void AnotherProductOfAParametricFamilyCopiesItsTypeInTheProject()
        {
            FamilySymbol first = Create("Manifold", "MAN-2");
            Document family = m_project.EditFamily(first.Family);
            // The main flow is the sum of the two branch flows.
            Assert.Equal("Flow supply 1+Flow supply 2", family.FamilyManager.get_Parameter("Flow supply main").Formula);
            // the template's connector at the first connector's place is that connector, with its settings
            List<ConnectorElement> connectors = All<ConnectorElement>(family);
            Assert.Equal(5, connectors.Count);
            ConnectorElement main = connectors.Single(c => c.Origin.IsAlmostEqualTo(new XYZ(0, 0, 200 * Mm)));
            // The connector at 200 mm height keeps id 1, its description Main_1_1 and its tie to
            // the main flow parameter.
            Assert.Equal(1, main.Id.IntegerValue);
            Assert.Equal("Main_1_1", main.get_Parameter(BuiltInParameter.RBS_CONNECTOR_DESCRIPTION).AsString());
            Assert.Contains(main.get_Parameter(BuiltInParameter.RBS_PIPE_FLOW_PARAM), family.FamilyManager.get_Parameter("Flow supply main").AssociatedParameters);

            FamilySymbol second = Create("Manifold", "MAN-3", qpd: "MoreProducts.qpd");
            // MAN-3 gets a type named 3+3 in the same family with L2D 400 mm, while MAN-2's type
            // keeps its 300 mm.
            Assert.Equal("3+3", second.Name);
            Assert.Same(first.Family, second.Family);
            Assert.Equal(400 * Mm, second.get_Parameter("L2D").AsDouble(), 9);
            Assert.Equal(300 * Mm, first.get_Parameter("L2D").AsDouble(), 9);
            Assert.Equal("MAN-3", second.get_Parameter("magiProductId").AsString());
        }

        [Fact]
        public void AFamilyOfAnotherCategoryUnderTheNameOrAnUnknownProductIsRefused()
        {
            Create("Fan", "DF-400");
            List<string> boxes = new List<string>();

            // A family named Duct Fan already exists in another category, so the terminal is
            // refused with one box.
            Assert.Null(Create("SupplyAirTerminal", "AT-125", boxes, rfaName: "Duct Fan"));
            Assert.Equal(new[] { "Incompatible family with the same family name already exists in project" }, boxes);

            // no database file, no such part class, product, or product of that part class
            Assert.Null(Create("SupplyAirTerminal", "AT-125", qpd: "NoSuchFile.qpd"));
            // No box is expected from these failures; they go to the journal, and each Contains
            // only checks that its text appears somewhere in it.
            Assert.Contains("CPluginFamilyCreator/Open QPD and DDQ failed", File.ReadAllText(m_app.RecordingJournalFilename));
            Assert.Null(Create("NoSuchClass", "AT-125"));
            Assert.Null(Create("SupplyAirTerminal", "AT-999"));
            Assert.Null(Create("ExtractAirTerminal", "AT-125"));
            Assert.Contains("CPluginFamilyCreator/Create product family failed", File.ReadAllText(m_app.RecordingJournalFilename));
            // Nothing from the refused calls stays in the project.
            Assert.Equal(new[] { "DF-400" }, All<FamilySymbol>(m_project).Select(s => s.Name));
        }

        [Fact]
        public void TheDescriptionsModelParametersOverrideTheProducts()
        {
            FamilySymbol symbol = Create("RadiatorHW", "RAD-22-600", modelParams: "W2=700; MC_R1=10;");

            // Values are semicolon-separated name=value pairs in millimetres: W2 becomes 700 and
            // MC_R1 10, while MC_R2 keeps the product's 7.5.
            Assert.Equal(new[] { 700, 10, 7.5 }, new[] { "W2", "MC_R1", "MC_R2" }.Select(n => System.Math.Round(symbol.get_Parameter(n).AsDouble() / Mm, 6)));
            // the primary connector is classified as hydronic supply (7), the other keeps its classification
            Assert.Equal(new[] { 7, 0 }, All<ConnectorElement>(m_project.EditFamily(symbol.Family))
                .Select(c => c.get_Parameter(BuiltInParameter.RBS_PIPE_CONNECTOR_SYSTEM_CLASSIFICATION_PARAM).AsInteger()));
            // one without a value is refused
            Assert.Null(Create("RadiatorHW", "RAD-22-600", modelParams: "W2", rfaName: "Radiator 2"));
            // The refused build leaves the radiator family from the first call as the only family.
            Assert.Single(All<Family>(m_project));
        }

        [Fact]
        public void AnElectricalProductGetsItsOperatingRangeSymbolDrivenByItsParameters()
        {
            FamilySymbol symbol = Create("DistributionBoard", "DB-1");

            // The type's operating range has a 1000 mm radius and a full turn of 2π.
            Assert.Equal(1, symbol.get_Parameter("1Circ_2Sect_3Diam_Tp").AsInteger());
            Assert.Equal(1000 * Mm, symbol.get_Parameter("Op_area_r1_Tp").AsDouble(), 9);
            Assert.Equal(2 * System.Math.PI, symbol.get_Parameter("Op_area_ang_Tp").AsDouble(), 9);

            Document family = m_project.EditFamily(symbol.Family);
            FamilyManager fm = family.FamilyManager;
            // Op_area_r1_ takes the instance value Op_area_r1 when byInstance is set, else the
            // type value Op_area_r1_Tp.
            Assert.Equal("if(byInstance, Op_area_r1, Op_area_r1_Tp)", fm.get_Parameter("Op_area_r1_").Formula);
            Assert.True(fm.get_Parameter("Op_area_r1").IsInstance);
            // the range symbol, on the face the family is hosted by and turned a quarter about it
            FamilyInstance range = All<FamilyInstance>(family).Single();
            // The family holds one nested instance, the range symbol.
            Assert.Equal("operating_range_all_gen", range.Symbol.Family.Name);
            Assert.Equal("Host", range.Host.Name);
            // The range's X axis lies along Y, a quarter turn from the family's X.
            Assert.True(XYZ.BasisY.IsAlmostEqualTo(range.GetTransform().BasisX));
            // Its r1 and direction are driven by the family's Op_area_r1_ and Op_area_dir_ only.
            Assert.Equal(range.Symbol.get_Parameter("r1"), fm.get_Parameter("Op_area_r1_").AssociatedParameters.Single());
            Assert.Equal(range.Symbol.get_Parameter("direction"), fm.get_Parameter("Op_area_dir_").AssociatedParameters.Single());
            // the supply connector's load is the family's
            Parameter load = All<ConnectorElement>(family).Single().get_Parameter(BuiltInParameter.RBS_ELEC_APPARENT_LOAD);
            // The single connector's apparent load is associated with the family parameter
            // Apparent Load.
            Assert.Equal("Apparent Load", fm.GetAssociatedFamilyParameter(load).Definition.Name);
        }

        [Fact]
        public void AMissing2DFileOrOperatingRangeFamilyStopsTheBuild()
        {
            List<string> boxes = new List<string>();

            Assert.Null(Create("Fan", "DF-2D", boxes, qpd: "MoreProducts.qpd"));
            // The missing 2D file stops the build with one box, leaves no family in the project
            // and is named in the journal.
            Assert.Equal(new[] { "Error: loading 2D file." }, boxes);
            Assert.Empty(All<Family>(m_project));
            Assert.Contains("Missing2D.rfa", File.ReadAllText(m_app.RecordingJournalFilename));

            // the range family is looked for in Design beside FamilyTemplates
            string templates = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "FamilyTemplates");
            // The random temporary folder holds FamilyTemplates with only the template, so no
            // Design folder stands beside it and the range family cannot be loaded.
            Directory.CreateDirectory(templates);
            File.Copy(Path.Combine(Folder, "ElectricalEquipment.rft"), Path.Combine(templates, "ElectricalEquipment.rft"));
            Assert.Null(Create("DistributionBoard", "DB-1", templates: templates));
            Assert.Empty(All<Family>(m_project));
            Assert.Contains("CFamilyCreator/Load generic to family doc", File.ReadAllText(m_app.RecordingJournalFilename));
            // Removes the random parent folder, not just FamilyTemplates.
            Directory.Delete(Path.GetDirectoryName(templates), true);
        }

        [Fact]
        public void ARadiatorIsFoundAgainByItsCodeAndPipeSizeInACommaDecimalCulture()
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // fi-FI writes decimals with a comma; the old culture is restored in finally so later
            // code on this thread runs under it again.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fi-FI");
            try
            {
                FamilySymbol symbol = Create("RadiatorHW", "RAD-22-800", qpd: "MoreProducts.qpd");
                Assert.Equal("22-800", symbol.get_Parameter("magiProductCode").AsString());
                // The 12.5 mm radius has a fractional part, so it shows that the size survives the
                // comma culture.
                Assert.All(All<ConnectorElement>(m_project.EditFamily(symbol.Family)),
                    c => Assert.Equal(12.5 * Mm, c.get_Parameter(BuiltInParameter.CONNECTOR_RADIUS).AsDouble(), 9));
                // The same product again finds the existing type by code and pipe size instead of
                // adding one.
                Assert.Same(symbol, Create("RadiatorHW", "RAD-22-800", qpd: "MoreProducts.qpd"));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AGasValvesFamilyParametersGetTheirValues()
        {
            FamilySymbol symbol = Create("GasComponent", "GV-20", qpd: "MoreProducts.qpd");

            // L2D_Min is compared as a raw 10, L2D as 100 mm.
            Assert.Equal(10, symbol.get_Parameter("L2D_Min").AsDouble());
            Assert.Equal(100 * Mm, symbol.get_Parameter("L2D").AsDouble(), 9);
            // one without a size record is built too
            Assert.Equal("GC-15", Create("GasComponent", "GC-15", qpd: "MoreProducts.qpd").get_Parameter("magiProductId").AsString());
        }

        [Fact]
        public void ASprinklersTypeGetsItsKFactorReleaseTemperatureAndResponseTime()
        {
            FamilySymbol symbol = Create("Sprinkler", "SPR-15");

            // The K factor is compared as a raw value; for the temperature, 68 degrees Celsius
            // plus 273.15 gives 341.15.
            Assert.Equal(80, symbol.get_Parameter(BuiltInParameter.RBS_FP_SPRINKLER_K_FACTOR_PARAM).AsDouble());
            // the release temperature in kelvin
            Assert.Equal(68 + 273.15, symbol.get_Parameter(BuiltInParameter.RBS_FP_SPRINKLER_TEMPERATURE_PARAM).AsDouble(), 9);
            Assert.Equal("QR", symbol.get_Parameter("magi_response_time").AsString());
        }
    }
}
