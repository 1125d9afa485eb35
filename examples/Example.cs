// A caller's part: it makes a Revit application and a project (here the stand-ins), hands CPluginFamilyCreator a
// product description and prints the family type it gets, the type's parameters, and the connectors and nested
// families of its family. Lengths are in feet, Revit's unit. Run from the checkout's root (see README.md).
using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Welvidor.RevitCommonUtils;

static class Example
{
    static int Main(string[] args)
    {
        string description = args.Length > 0 ? args[0] : Path.Combine("examples", "Product.xml");
        Application app = new Application();
        Document project = app.NewProjectDocument(UnitSystem.Metric);
        FamilySymbol symbol;
        using (Stream xml = File.OpenRead(description))
        using (CPluginFamilyCreator creator = new CPluginFamilyCreator(app, project, xml))
        {
            symbol = creator.createFamily();
        }
        if (symbol == null)
        {
            Console.WriteLine("No family type was built: see the journal " + app.RecordingJournalFilename);
            return 1;
        }

        Console.WriteLine("Family type: " + symbol.Family.Name + " : " + symbol.Name + " (" + symbol.Category.Name + ")");
        foreach (Parameter p in symbol.Parameters)
            Console.WriteLine("  " + p.Definition.Name + " = " + p.AsValueString());
        Document family = project.EditFamily(symbol.Family);
        foreach (ConnectorElement c in new FilteredElementCollector(family).OfClass(typeof(ConnectorElement)))
        {
            Console.WriteLine("Connector: " + c.Domain + " at " + c.Origin + " facing " + c.Direction);
            foreach (Parameter p in c.Parameters)
                Console.WriteLine("  " + p.Definition.Name + " = " + p.AsValueString());
        }
        foreach (FamilyInstance nested in new FilteredElementCollector(family).OfClass(typeof(FamilyInstance)))
            Console.WriteLine("Nested family: " + nested.Symbol.Family.Name + " (" + nested.Category.Name + ")");
        return 0;
    }
}
