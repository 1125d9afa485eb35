using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Xunit;
using static Welvidor.RevitCommonUtils.Tests.Samples;

namespace Welvidor.RevitCommonUtils.Tests
{
    public class AhuTests
    {
        // The unit connectors of Ahu.xml in family millimetres: supply, supply, outdoor, extract, exhaust
        static readonly string[] Positions = { "0,76.2,228.6", "0,228.6,228.6", "609.6,76.2,228.6", "609.6,76.2,76.2", "0,76.2,76.2" };

        // What a unit type keeps in magiXML: its block, the connections at Ahu.xml's connectors, and the block's id
        static string MagiXml(string blockProps, params string[] connections)
        {
            // MagiXml("", Connection("supply", 0)) gives <Units><Block id="B"><Connection
            // system="supply"><prop
            // id="Position">0,76.2,228.6</prop></Connection></Block><RevitBlockID>B</RevitBlockID></Units>.
            // The RevitBlockID has to name the block, which is always "B" here.
            return "<Units><Block id=\"B\">" + blockProps + string.Concat(connections) + "</Block><RevitBlockID>B</RevitBlockID></Units>";
        }

        static string Connection(string system, int connector, string props = "")
        {
            // The connector index picks the Positions entry and must be 0 to 4. That position is
            // how getConnectorData finds the connection, so a connector whose position is in no
            // Connection gives false.
            return "<Connection system=\"" + system + "\"><prop id=\"Position\">" + Positions[connector] + "</prop>" + props + "</Connection>";
        }

        static Connector ConnectorAt(FamilyInstance ahu, int connector)
        {
            XYZ location = null;
            // The position stays in family millimetres. The first test shows getConnector finding
            // the placed instance's connector from it even though the instance is moved.
            CAhuFamilyCreator.convertStringToXYZ(Positions[connector], ref location);
            return CAhuFamilyCreator.getConnector(ahu, location);
        }

        // A unit of product code AHU with its duct connections
        static CAHUData Unit(string blockId, params CAHUConnectionData[] connections)
        {
            // The test that builds families checks the description made here ("Unit U2").
            CAHUData unit = new CAHUData { blockId = blockId, qpdClass = "AFA", productId = "K-" + blockId, productCode = "AHU", description = "Unit " + blockId };
            unit.ductConnections.AddRange(connections);
            return unit;
        }

        static CAHUConnectionData Duct(string system, string size, string position, string direction = "-1,0,0", string flow = "")
        {
            // Unless given otherwise, a duct points along -X and has an empty flow.
            return new CAHUConnectionData { systemType = system, dimension_mm = size, position_mm = position, direction = direction, flow_ls = flow };
        }

        // The units written as a unit XML and built into families of the project by CreateFamilies
        static List<FamilySymbol> CreateFamilies(Application app, Document doc, string templateFolder, params CAHUData[] units)
        {
            // CreateFamilies reads the unit file, so it is deleted only after that call and before
            // the creator is disposed.
            string path = Path.GetTempFileName();
            Assert.True(CAhuFamilyCreator.createUnitXmlFile(path, "Units", units.ToList()));
            using (CAhuFamilyCreator creator = new CAhuFamilyCreator(app, doc, templateFolder, path))
            {
                List<FamilySymbol> symbols = creator.CreateFamilies();
                File.Delete(path);
                return symbols;
            }
        }

        static List<ConnectorElement> Connectors(Document doc, FamilySymbol symbol)
        {
            // Connectors are read from the family document opened with EditFamily, in the order
            // the collector returns them, which the tests compare against.
            return new FilteredElementCollector(doc.EditFamily(symbol.Family)).OfClass(typeof(ConnectorElement)).Cast<ConnectorElement>().ToList();
        }

        [Fact]
        public void UnitXmlCarriesConnectionsAndGeometryAndAPlacedUnitReadsItsConnectionBack()
        {
            Application app = new Application();
            Document doc = app.NewProjectDocument(UnitSystem.Metric);
            FamilyInstance ahu = Place(doc, "Ahu.xml", "Unit", new XYZ(10, 20, 0));
            // The geometry comes from the placed instance's family solids. Those solids are one
            // box of 2 × 1 × 1 feet, which gives the gm_model checked below.
            CAHUData unit = new CAHUData { blockId = "7", qpdClass = "AFA", productId = "K-1", productCode = "AHU-1", description = "Unit",
                soundSurrounding = "40", hexType = "Rotor", gmModel = new CElementToGmModel(app, doc, ahu).GmModelFromFamilyInstance() };
            unit.ductConnections.Add(new CAHUConnectionData { connectionId = "1", systemType = "supply", dimension_mm = "400,200,0", position_mm = Positions[0],
                direction = "-1,0,0", normal = "0,0,1", flow_ls = "1.5", pressureDrop_pa = "120", soundGeneration = "55", soundAttenuation = "3" });
            unit.ductConnections.Add(new CAHUConnectionData { connectionId = "2", systemType = "extract", dimension_mm = "250,0,0", position_mm = Positions[3],
                direction = "1,0,0", normal = "0,0,1", flow_ls = "1.25", pressureDrop_pa = "80", soundGeneration = "50", soundAttenuation = "2" });
            string path = Path.GetTempFileName();
            Assert.True(CAhuFamilyCreator.createUnitXmlFile(path, "Units", new List<CAHUData> { unit }));

            XmlDocument xml = new XmlDocument();
            xml.Load(path);
            File.Delete(path);
            // The block id is the unit's blockId, here "7".
            XmlNode block = xml.SelectSingleNode("/Units/Block[@id='7']");
            Assert.Equal(new[] { "AFA", "K-1", "AHU-1", "Unit", "40", "Rotor" }, block.SelectNodes("prop").Cast<XmlNode>().Select(p => p.InnerText));
            Assert.Equal(new[] { "400,200,0", Positions[0], "-1,0,0", "0,0,1", "1.5", "120", "55", "3" },
                block.SelectNodes("Connection[@id='1' and @system='supply']/prop").Cast<XmlNode>().Select(p => p.InnerText));
            // the casing's 8 corners in millimetres, then its 12 triangles by corner
            XmlElement gmModel = (XmlElement)block.SelectSingleNode("gm_model");
            string[] items = gmModel.InnerText.Split(' ');
            Assert.Equal("8", gmModel.GetAttribute("nNodes"));
            Assert.Equal(new[] { "0,0,0", "0,304.8,0", "609.6,304.8,0", "609.6,0,0", "0,0,304.8", "609.6,0,304.8", "609.6,304.8,304.8", "0,304.8,304.8" }, items.Take(8));
            // The first four triangles are the two halves of each of the first two box faces,
            // fanned from each face's first corner. Eight corners plus twelve triangles gives
            // twenty items.
            Assert.Equal(new[] { "0,1,2", "0,2,3", "4,5,6", "4,6,7" }, items.Skip(8).Take(4));
            Assert.Equal(20, items.Length);

            // the type keeps the block; the instance's connector at the extract position gives its connection
            xml.DocumentElement.AppendChild(xml.CreateElement("RevitBlockID")).InnerText = "7";
            // Set returns true only when the type has a magiXML text parameter.
            Assert.True(ahu.Symbol.get_Parameter("magiXML").Set(xml.OuterXml));
            Connector connector = ConnectorAt(ahu, 3);
            // Positions[3] is (609.6, 76.2, 76.2) mm, which is (2, 0.25, 0.25) feet. Added to the
            // placement (10, 20, 0), that gives (12, 20.25, 0.25).
            Assert.True(connector.Origin.IsAlmostEqualTo(new XYZ(12, 20.25, 0.25)));
            string sound = "";
            double flow = 0, pressure = 0;
            int system = 0;
            Assert.True(CAhuFamilyCreator.getConnectorData(connector, ref sound, ref flow, ref pressure, ref system));
            // A flow written as 1.25 l/s is read back as 1250, a thousand times the written value.
            // The pressure is the connection's pressure drop.
            Assert.Equal(new object[] { "50", 1250.0, 80.0, (int)CAhuFamilyCreator.EnSystemType.enEXTRACT }, new object[] { sound, flow, pressure, system });
            // No Connection of this block has the outdoor position, so there is no data there.
            Assert.False(CAhuFamilyCreator.getConnectorData(ConnectorAt(ahu, 2), ref sound, ref flow, ref pressure, ref system));
            // No connector of the instance sits at this point, so the result is null.
            Assert.Null(CAhuFamilyCreator.getConnector(ahu, new XYZ(300, 150, 150)));
        }

        [Fact]
        public void ConnectionWithoutFlowTakesTheBlocksAndUnknownSystemsAreNone()
        {
            Application app = new Application();
            Document doc = app.NewProjectDocument(UnitSystem.Metric);
            FamilyInstance ahu = Place(doc, "Ahu.xml", "Unit");
            // The block holds supply and extract totals. Only the supply connection has flow,
            // pressure and sound of its own.
            ahu.Symbol.get_Parameter("magiXML").Set(MagiXml(
                "<prop id=\"SupplyAirFlow\">400</prop><prop id=\"SupplyPressureRise\">250</prop><prop id=\"ExtractAirFlow\">300</prop><prop id=\"ExtractPressureRise\">90</prop>",
                Connection("supply", 0, "<prop id=\"AirFlow\" units=\"l/s\">2</prop><prop id=\"PressureDrop\">100</prop><prop id=\"SoundGeneration\">60</prop>"),
                Connection("Outdoor", 2), Connection("return", 4)));
            string sound = "";
            double flow = 0, pressure = 0;
            int system = 0;

            // an outdoor connection without its own flow gets the block's supply values, not the connection before it
            Assert.True(CAhuFamilyCreator.getConnectorData(ConnectorAt(ahu, 2), ref sound, ref flow, ref pressure, ref system));
            // No SoundGeneration applies here, so the sound comes back empty.
            Assert.Equal(new object[] { "", 400.0, 250.0, (int)CAhuFamilyCreator.EnSystemType.enOUTDOOR }, new object[] { sound, flow, pressure, system });
            // an unknown system is no system, with the block's extract values
            Assert.True(CAhuFamilyCreator.getConnectorData(ConnectorAt(ahu, 4), ref sound, ref flow, ref pressure, ref system));
            // "return" is not a known system, so it gets 0. It still takes the extract totals, 300
            // and 90.
            Assert.Equal(new object[] { "", 300.0, 90.0, 0 }, new object[] { sound, flow, pressure, system });
            // The names are matched regardless of case. Any other name, like "return", gives 0.
            Assert.Equal(new[] { 51, 53, 52, 54, 0 }, new[] { "SUPPLY", "outdoor", "Extract", "exhaust", "return" }.Select(CAhuFamilyCreator.systemTypeStringToInt));

            // an application name that is no XML name writes no unit file
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Assert.False(CAhuFamilyCreator.createUnitXmlFile(path, "AHU units", new List<CAHUData> { new CAHUData() }));
            // A failed write leaves no file behind.
            Assert.False(File.Exists(path));

            // sizes: "w,h,0" is rectangular, "w,0,0" round
            string rectangular = CAhuFamilyCreator.convertDimensionsToString(400, 200), round = "250,0,0", none = "";
            Assert.True(CAhuFamilyCreator.fixDimensionString(app, ref rectangular));
            Assert.True(CAhuFamilyCreator.fixDimensionString(app, ref round));
            Assert.False(CAhuFamilyCreator.fixDimensionString(app, ref none));
            // A rectangular size becomes "400x200", a round one "250", and an empty string is
            // refused.
            Assert.Equal(new[] { "400x200", "250" }, new[] { rectangular, round });
        }

        [Fact]
        public void EachBlockOfAUnitXmlBecomesAFamilyOfTheProjectWithItsConnectorsAndData()
        {
            Application app = new Application();
            Document doc = app.NewProjectDocument(UnitSystem.Metric);
            string folder = Path.GetDirectoryName(Data("Ahu.rfa"));
            // The file given here defines magiParamsCreated as text. After the first build the
            // project information carries that parameter.
            SharedParameterFile.Write(folder, "magiParamsCreated\tTEXT\t\t1");
            // U1 has two supply ducts and one extract duct, and its second supply duct is round.
            // U2 has one outdoor duct with a flow of 2.
            CAHUData[] units = { Unit("U1", Duct("supply", "400,200,0", Positions[0]), Duct("extract", "400,200,0", Positions[3], "1,0,0"), Duct("supply", "250,0,0", Positions[1])),
                Unit("U2", Duct("outdoor", "315,0,0", Positions[2], "1,0,0", "2")) };
            List<FamilySymbol> symbols = CreateFamilies(app, doc, folder, units);

            // Families are named AHU_<run number>-<unit number within the run> and are placed in
            // the mechanical-equipment category.
            Assert.Equal(new[] { "AHU_01-01", "AHU_01-02" }, symbols.Select(s => s.Family.Name));
            Assert.All(symbols, s => Assert.Equal((int)BuiltInCategory.OST_MechanicalEquipment, s.Category.Id.IntegerValue));
            // connectors by id: supply 221 and 222, then extract 241, each with its size
            List<ConnectorElement> connectors = Connectors(doc, symbols[0]);
            // An extract connection is made a return-air connector.
            Assert.Equal(new[] { (int)DuctSystemType.SupplyAir, (int)DuctSystemType.SupplyAir, (int)DuctSystemType.ReturnAir },
                connectors.Select(c => c.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM).AsInteger()));
            Assert.Equal(new[] { "supply", "supply", "extract" }, connectors.Select(c => c.get_Parameter(BuiltInParameter.RBS_CONNECTOR_DESCRIPTION).AsString()));
            // Widths are stored in feet, and multiplying by 304.8 gives millimetres back. The
            // round connector has width 0 and a radius of half its 250 mm size.
            Assert.Equal(new[] { 400.0, 0, 400.0 }, connectors.Select(c => System.Math.Round(c.get_Parameter(BuiltInParameter.CONNECTOR_WIDTH).AsDouble() * 304.8, 6)));
            Assert.Equal(125.0, connectors[1].get_Parameter(BuiltInParameter.CONNECTOR_RADIUS).AsDouble() * 304.8, 6);
            // The second supply connector sits at Positions[1], converted from millimetres to
            // feet.
            Assert.True(new XYZ(0, 228.6, 228.6).Divide(304.8).IsAlmostEqualTo(connectors[1].Origin));
            // The type's size text is the fixed dimension string followed by the unit.
            Assert.Equal("400x200 mm", symbols[0].get_Parameter("Supply 1 Connection size").AsString());
            Assert.Equal("Unit U2", symbols[1].get_Parameter("Unit description").AsString());

            // the type keeps its block: a placed unit reads its connection back
            FamilyInstance ahu = doc.Create.NewFamilyInstance(new XYZ(5, 5, 0), symbols[1], StructuralType.NonStructural);
            string sound = "";
            double flow = 0, pressure = 0;
            int system = 0;
            Assert.True(CAhuFamilyCreator.getConnectorData(ConnectorAt(ahu, 2), ref sound, ref flow, ref pressure, ref system));
            // The flow of 2 written for U2 is read back as 2000, the same thousandfold scale as in
            // the first test.
            Assert.Equal(new object[] { 2000.0, (int)CAhuFamilyCreator.EnSystemType.enOUTDOOR }, new object[] { flow, system });
            Assert.NotNull(doc.ProjectInformation.get_Parameter("magiParamsCreated"));

            // the same units again: families of the next free number; the project is marked already
            File.Delete(folder + "\\magiParameters.txt");
            // The run number moves on to 02 because AHU_01 families already exist in the project.
            Assert.Equal(new[] { "AHU_02-01", "AHU_02-02" }, CreateFamilies(app, doc, folder, units).Select(s => s.Family.Name));
            // The project already carries magiParamsCreated, so no shared-parameter file is
            // written again.
            Assert.False(File.Exists(folder + "\\magiParameters.txt"));
        }

        [Fact]
        public void AUnitXmlWithoutBlocksGivesNothingAndABlockThatFailsLeavesNoFamily()
        {
            Application app = new Application();
            Document doc = app.NewProjectDocument(UnitSystem.Metric);
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // A fresh folder holds only the template, so no shared-parameter file exists yet.
            File.Copy(Data("Ahu.rfa"), folder + "\\Ahu.rfa");

            // With no blocks, no family is made and the list is empty.
            Assert.Empty(CreateFamilies(app, doc, folder));
            // nine connections of a system take all its ids, the last 229; the folder had no shared-parameter
            // file: an empty one is made, and the project is not marked
            List<FamilySymbol> symbols = CreateFamilies(app, doc, folder, Unit("1", Enumerable.Range(0, 9).Select(i => Duct("supply", "100,0,0", "0," + 20 * i + ",0")).ToArray()));
            // The nine supply ducts lie at 0, 20, …, 160 mm along Y, and each gives its own
            // connector.
            Assert.Equal(9, Connectors(doc, symbols.Single()).Count(c => c.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM).AsInteger() == (int)DuctSystemType.SupplyAir));
            Assert.Equal("", File.ReadAllText(folder + "\\magiParameters.txt"));
            Assert.Null(doc.ProjectInformation.get_Parameter("magiParamsCreated"));

            // a template without magiXML: the loaded family is taken back
            File.WriteAllText(folder + "\\Ahu.rfa", "<Family category=\"OST_MechanicalEquipment\"/>");
            // The build of this block fails, so nothing is returned.
            Assert.Empty(CreateFamilies(app, doc, folder, Unit("2", Duct("supply", "100,0,0", Positions[0]))));
            // Only the family of the nine-duct unit remains in the project.
            Assert.Equal(new[] { "AHU_01-01" }, new FilteredElementCollector(doc).OfClass(typeof(Family)).Select(f => f.Name));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SystemsOfferedToAUnitAndTheUnitMadeTheirBaseEquipment()
        {
            Application app = new Application();
            Document doc = app.NewProjectDocument(UnitSystem.Metric);
            FamilyInstance ahu = Place(doc, "Ahu.xml", "Unit");
            FamilyInstance other = Place(doc, "Ahu.xml", "Plain", new XYZ(10, 0, 0));
            // a unit without data sorts its connectors by system type and flow
            Connector[] plain = other.MEPModel.ConnectorManager.Connectors.Cast<Connector>().ToArray();
            CAhuSystems plainSystems = new CAhuSystems(doc, new List<Element> { other });
            // The first two connectors of the data-less type are taken as supply.
            Assert.Equal(new[] { plain[0], plain[1] }, plainSystems.supplyConnectors);
            Assert.Equal(new[] { plain[2], plain[3], plain[4] },
                plainSystems.outdoorConnectors.Concat(plainSystems.extractConnectors).Concat(plainSystems.exhaustConnectors));

            // Each connection sits at the position its system name matches, so every connector of
            // this unit has a connection.
            ahu.Symbol.get_Parameter("magiXML").Set(MagiXml("", Connection("supply", 0), Connection("supply", 1), Connection("outdoor", 2),
                Connection("extract", 3), Connection("exhaust", 4)));
            Dictionary<string, MechanicalSystem> systems = new Dictionary<string, MechanicalSystem>();
            // a system of each kind, each with a terminal on the connector of its kind; SA 2 has base equipment, SA 0 is the default one
            MechanicalSystemType supply = MechanicalSystemType.Create(doc, MEPSystemClassification.SupplyAir, "Supply Air");
            MechanicalSystemType ret = MechanicalSystemType.Create(doc, MEPSystemClassification.ReturnAir, "Return Air");
            MechanicalSystemType exhaust = MechanicalSystemType.Create(doc, MEPSystemClassification.ExhaustAir, "Exhaust Air");
            foreach (var s in new[] { new { name = "SA 1", type = supply, c = 0 }, new { name = "SA 2", type = supply, c = 0 }, new { name = "SA 0", type = supply, c = 0 },
                new { name = "OA 1", type = supply, c = 1 }, new { name = "RA 1", type = ret, c = 2 }, new { name = "EA 1", type = exhaust, c = 3 } })
            {
                systems[s.name] = s.name == "SA 0" ? MechanicalSystem.create(doc, s.type.Id, s.name, true) : MechanicalSystem.Create(doc, s.type.Id, s.name);
                ConnectorSet set = new ConnectorSet();
                // Each system gets a newly placed terminal, and s.c chooses which of the
                // terminal's connectors joins it.
                set.Insert(Place(doc, "AhuTerminal.xml", "Terminal").MEPModel.ConnectorManager.Connectors.Cast<Connector>().ElementAt(s.c));
                systems[s.name].Add(set);
            }
            // SA 2 now has base equipment from the other unit.
            systems["SA 2"].BaseEquipmentConnector = ConnectorAt(other, 0);

            CAhuSystems ahuSystems = new CAhuSystems(doc, new List<Element> { ahu });
            ahuSystems.readSystems();
            // SA 2 and SA 0 are not offered, so supply lists only SA 1. OA 1 is a supply-air type
            // yet is offered as outdoor.
            Assert.Equal(new[] { "SA 1", "OA 1", "RA 1", "EA 1" }, new[] { ahuSystems.supplySystems, ahuSystems.outdoorSystems, ahuSystems.extractSystems,
                ahuSystems.exhaustSystems }.Select(l => string.Join(",", l.Select(s => s.Name))));
            ahuSystems.setSelectedSupplySystem("SA 1");
            ahuSystems.setSelectedOutdoorSystem("OA 1");
            ahuSystems.setSelectedExtractSystem("RA 1");
            ahuSystems.setSelectedExhaustSystem("EA 9");
            // A name that matches no offered system leaves the selection null.
            Assert.Null(ahuSystems.selectedExhaustSystem);
            // The call returns true when the chosen systems take the unit.
            Assert.True(ahuSystems.setSystems(ahuSystems));

            // the first supply connector is the base equipment, the second one joins; no exhaust system was chosen
            Assert.Same(ConnectorAt(ahu, 0), systems["SA 1"].BaseEquipmentConnector);
            Assert.Same(systems["SA 1"], ConnectorAt(ahu, 1).MEPSystem);
            // Joining the supply system also makes the unit one of the system's elements.
            Assert.Contains(ahu, systems["SA 1"].Elements.Cast<Element>());
            Assert.Same(ConnectorAt(ahu, 2), systems["OA 1"].BaseEquipmentConnector);
            Assert.Same(ConnectorAt(ahu, 3), systems["RA 1"].BaseEquipmentConnector);
            // The exhaust connector stays without a system because no exhaust system is selected.
            Assert.Null(ConnectorAt(ahu, 4).MEPSystem);

            // a unit whose exhaust connector is called extract: the return system refuses it and nothing stays
            FamilyInstance mislabeled = Place(doc, "Ahu.xml", "Mislabeled", new XYZ(20, 0, 0));
            mislabeled.Symbol.get_Parameter("magiXML").Set(MagiXml("", Connection("supply", 0), Connection("extract", 4)));
            MechanicalSystem sa3 = MechanicalSystem.Create(doc, supply.Id, "SA 3");
            MechanicalSystem ra2 = MechanicalSystem.Create(doc, ret.Id, "RA 2");
            ConnectorSet terminals = new ConnectorSet();
            terminals.Insert(Place(doc, "AhuTerminal.xml", "Terminal").MEPModel.ConnectorManager.Connectors.Cast<Connector>().ElementAt(0));
            sa3.Add(terminals);
            terminals = new ConnectorSet();
            terminals.Insert(Place(doc, "AhuTerminal.xml", "Terminal").MEPModel.ConnectorManager.Connectors.Cast<Connector>().ElementAt(2));
            ra2.Add(terminals);
            ahuSystems = new CAhuSystems(doc, new List<Element> { mislabeled });
            ahuSystems.readSystems();
            ahuSystems.setSelectedSupplySystem("SA 3");
            ahuSystems.setSelectedExtractSystem("RA 2");
            // The return system refuses the connector at the exhaust position, so setSystems
            // reports failure.
            Assert.False(ahuSystems.setSystems(ahuSystems));
            // The valid supply connection is not kept either: SA 3 has no base equipment and the
            // unit's supply connector has no system.
            Assert.Null(sa3.BaseEquipmentConnector);
            Assert.Null(ConnectorAt(mislabeled, 0).MEPSystem);
        }
    }
}
