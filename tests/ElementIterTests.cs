/*
 * Builds one project with two loaded families, three placed instances and three mechanical systems
 * of two system types, then checks each CElementIter lookup against the elements it created. The
 * asserts pin down which lookups ignore case and which do not, and that category filters exclude
 * families of other categories. They also check that results come back in load or creation order,
 * and that lookups with nothing to find return null or an empty sequence. The last group opens a
 * family file as its own document to check connector and dimension type lookups there.
 */
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Xunit;
using static Welvidor.RevitCommonUtils.Tests.Samples;

namespace Welvidor.RevitCommonUtils.Tests
{
    public class ElementIterTests
    {
        [Fact]
        public void LookUpsFindFamiliesTypesInstancesAndSystems()
        {
            Application app = new Application();
            Document doc = app.NewProjectDocument(UnitSystem.Metric);
            Family terminal, fan;
            doc.LoadFamily(Data("Terminal.xml"), out terminal);
            doc.LoadFamily(Data("Fan.xml"), out fan);
            // Terminal.xml gives three types and Fan.xml one; the asserts rely on this count and
            // on the symbols' order.
            FamilySymbol[] types = terminal.Symbols.ToArray();
            FamilySymbol fanType = fan.Symbols.Single();
            // t1 uses types[0] and t2 uses types[1] at a different point; types[2] has no
            // instance.
            FamilyInstance t1 = doc.Create.NewFamilyInstance(XYZ.Zero, types[0], StructuralType.NonStructural);
            FamilyInstance t2 = doc.Create.NewFamilyInstance(XYZ.BasisX, types[1], StructuralType.NonStructural);
            doc.Create.NewFamilyInstance(XYZ.Zero, fanType, StructuralType.NonStructural);
            MechanicalSystemType supply = MechanicalSystemType.Create(doc, MEPSystemClassification.SupplyAir, "Supply Air");
            MechanicalSystemType exhaust = MechanicalSystemType.Create(doc, MEPSystemClassification.ExhaustAir, "Exhaust Air");
            MechanicalSystem sa = MechanicalSystem.Create(doc, supply.Id, "SA 1");
            // SA 0 comes from the lowercase create with true; the duct system lookups below leave
            // it out, while findElements by class still lists it.
            MechanicalSystem.create(doc, supply.Id, "SA 0", true);
            MechanicalSystem ea = MechanicalSystem.Create(doc, exhaust.Id, "EA 1");

            // families and types: names ignore case, the category must match
            Assert.Same(types[2], CElementIter.findFamilySymbol(doc, BuiltInCategory.OST_DuctTerminal, "TERMINAL", "l100"));
            // The same family and type names under the mechanical equipment category give null.
            Assert.Null(CElementIter.findFamilySymbol(doc, BuiltInCategory.OST_MechanicalEquipment, "Terminal", "D100"));
            Assert.Same(terminal, CElementIter.findFamily(doc, BuiltInCategory.OST_DuctTerminal, "terminal"));
            // Fan is loaded but is not a duct terminal, so the category overload misses it while
            // the name-only overload on the next line finds it.
            Assert.Null(CElementIter.findFamily(doc, BuiltInCategory.OST_DuctTerminal, "Fan"));
            Assert.Same(fan, CElementIter.findFamily(doc, "FAN"));
            Assert.Null(CElementIter.findFamily(doc, "Grille"));
            Assert.Equal(new[] { terminal }, CElementIter.findFamilies(doc, BuiltInCategory.OST_DuctTerminal));
            Assert.Equal(new[] { fan }, CElementIter.findFamilies(doc, "fan"));
            Assert.Equal(types, CElementIter.findFamilySymbols(doc, BuiltInCategory.OST_DuctTerminal));
            // Without a category the terminal types come first and the fan type last, in load
            // order.
            Assert.Equal(types.Concat(new[] { fanType }), CElementIter.findFamilySymbols(doc));

            // elements of a category: instances, types, both; instance names match case-sensitively
            Assert.Equal(new Element[] { t1, t2 }, CElementIter.findElementInstances(doc, BuiltInCategory.OST_DuctTerminal));
            // The types are listed before the instances.
            Assert.Equal(types.Concat<Element>(new[] { t1, t2 }), CElementIter.elements(doc, BuiltInCategory.OST_DuctTerminal));
            Assert.Equal(types, CElementIter.elementTypes(doc, BuiltInCategory.OST_DuctTerminal));
            Assert.Equal(new[] { types[1] }, CElementIter.elementTypes(doc, BuiltInCategory.OST_DuctTerminal, "d125"));
            // The instance lookup finds t2 by D125 but nothing by d125, while the type lookup
            // above accepted d125 for the same type.
            Assert.Equal(new[] { t2 }, CElementIter.findElements(doc, BuiltInCategory.OST_DuctTerminal, "D125"));
            Assert.Empty(CElementIter.findElements(doc, BuiltInCategory.OST_DuctTerminal, "d125"));
            // Creation order, including SA 0.
            Assert.Equal(new[] { "SA 1", "SA 0", "EA 1" }, CElementIter.findElements(doc, typeof(MechanicalSystem)).Select(e => e.Name));

            // duct systems leave the default one out and match names case-sensitively; system types ignore case
            Assert.Equal(new[] { sa }, CElementIter.mechanicalSystems(doc, DuctSystemType.SupplyAir));
            // SA 0 shares the supply type but is left out both from the list above, which holds
            // only SA 1, and from the lookup by its own name.
            Assert.Null(CElementIter.mechanicalSystem(doc, DuctSystemType.SupplyAir, "SA 0"));
            Assert.Same(ea, CElementIter.mechanicalSystem(doc, DuctSystemType.ExhaustAir, "EA 1"));
            // A change of case in the system name gives null.
            Assert.Null(CElementIter.mechanicalSystem(doc, DuctSystemType.ExhaustAir, "ea 1"));
            Assert.Same(exhaust, CElementIter.mechanicalSystemType(doc, "exhaust air"));
            Assert.Null(CElementIter.mechanicalSystemType(doc, "Return Air"));

            // product types: code and id match case-sensitively, the size is twice MC_R1 in millimetres
            Assert.Same(types[1], CElementIter.productFamilySymbol(doc, terminal, "ULA", 125.0));
            Assert.Same(types[2], CElementIter.productFamilySymbol(doc, BuiltInCategory.OST_DuctTerminal, "terminal", "ula", 100.0));
            // No type is 160 mm; by the rule above, asking for 125 mm matched a type whose MC_R1
            // is 62.5 mm.
            Assert.Null(CElementIter.productFamilySymbol(doc, terminal, "ULA", 160.0));
            Assert.Null(CElementIter.productFamilySymbol(doc, BuiltInCategory.OST_MechanicalEquipment, "Terminal", "ULA", 100.0));
            // The id lookups return types[2] for ula-100 and types[0] for ULA-100, so the case of
            // the id alone tells these two types apart.
            Assert.Same(types[2], CElementIter.productFamilySymbol(doc, terminal, "ula-100"));
            Assert.Same(types[0], CElementIter.productFamilySymbol(doc, BuiltInCategory.OST_DuctTerminal, "Terminal", "ULA-100"));
            // The fan family has no type with this id, and no family named Fan is a duct terminal.
            Assert.Null(CElementIter.productFamilySymbol(doc, fan, "ULA-100"));
            Assert.Null(CElementIter.productFamilySymbol(doc, BuiltInCategory.OST_DuctTerminal, "Fan", "FAN-1"));

            // a family document: its connectors and dimension types
            Document family = app.OpenDocumentFile(Data("Terminal.xml"));
            Assert.Equal(new[] { "Connector" }, CElementIter.findFamilyConnectors(family).Select(e => e.Name));
            // On the project document the connector lookup gives null rather than an empty
            // sequence.
            Assert.Null(CElementIter.findFamilyConnectors(doc));
            Assert.Equal("Radial", CElementIter.findDimensionType(family, DimensionStyleType.Radial).Name);
            Assert.Null(CElementIter.findDimensionType(family, DimensionStyleType.Angular));
        }
    }
}
