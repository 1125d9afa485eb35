using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;

namespace Welvidor.RevitCommonUtils.Tests
{
    // What the tests share: the sample data under data/, elements of a document by class, lengths and points
    static class Samples
    {
        public const double Mm = 1 / 304.8;

        public static readonly string Folder = Path.Combine(Path.GetDirectoryName(typeof(Samples).Assembly.Location), "data");

        public static string Data(string name) { return Path.Combine(Folder, name); }

        public static List<T> All<T>(Document doc) where T : Element
        {
            return new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().ToList();
        }

        public static void Near(XYZ expected, XYZ actual)
        {
            Assert.True(expected.IsAlmostEqualTo(actual), expected + " != " + actual);
        }
    }
}
