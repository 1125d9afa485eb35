using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Welvidor.RevitCommonUtils.Tests
{
    // The shared-parameter file CSharedParams reads from a folder: its definitions in the product's group or another
    static class SharedParameterFile
    {
        // The library searches the groups named after the product: the name is taken from the literal that
        // createNewParamBinding compares group names with (ldstr = 0x72, then a string token 0x70......).
        static string ProductGroup()
        {
            MethodInfo method = typeof(CSharedParams).GetMethod("createNewParamBinding", BindingFlags.NonPublic | BindingFlags.Instance);
            byte[] il = method.GetMethodBody().GetILAsByteArray();
            int i = Enumerable.Range(0, il.Length - 4).First(k => il[k] == 0x72 && il[k + 4] == 0x70);
            return method.Module.ResolveString(BitConverter.ToInt32(il, i + 1)) + " parameters";
        }

        // Writes folder\magiParameters.txt; a parameter is "name\tDATATYPE\t\tgroup", group 1 the product's, 2 another
        public static void Write(string folder, params string[] parameters)
        {
            File.WriteAllLines(folder + "\\magiParameters.txt", new[] { "# This is a Revit shared parameter file.",
                "*META\tVERSION\tMINVERSION", "META\t2\t1", "*GROUP\tID\tNAME", "GROUP\t1\t" + ProductGroup(), "GROUP\t2\tOther",
                "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE" }
                .Concat(parameters.Select(p => "PARAM\t" + Guid.NewGuid() + "\t" + p + "\t1")));
        }
    }
}
