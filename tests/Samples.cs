using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Xunit;

namespace Welvidor.RevitCommonUtils.Tests
{
    // What the tests share: the sample data under data/, elements of a document by class, placed sample families,
    // lengths and points
    static class Samples
    {
        public const double Mm = 1 / 304.8;

        public static readonly string Folder = Path.Combine(Path.GetDirectoryName(typeof(Samples).Assembly.Location), "data");

        public static string Data(string name) { return Path.Combine(Folder, name); }

        public static List<T> All<T>(Document doc) where T : Element
        {
            return new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().ToList();
        }

        // An instance of the type (the first when none is named) of a sample family, loaded when the document lacks it
        public static FamilyInstance Place(Document doc, string familyFile, string type = null, XYZ location = null)
        {
            Family family = All<Family>(doc).FirstOrDefault(f => f.Name + Path.GetExtension(familyFile) == familyFile);
            if (family == null)
                Assert.True(doc.LoadFamily(Data(familyFile), out family));
            return doc.Create.NewFamilyInstance(location ?? XYZ.Zero, family.Symbols.First(s => type == null || s.Name == type), StructuralType.NonStructural);
        }

        public static void Near(XYZ expected, XYZ actual)
        {
            Assert.True(expected.IsAlmostEqualTo(actual), expected + " != " + actual);
        }
    }
}
