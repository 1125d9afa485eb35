/*
 * Checks that parameter definitions read from a sample XML file can be queried by part-class id or
 * by built-in category, written to a temporary file and read back unchanged. Bad input must be
 * reported through a message box. Describe flattens a parameter and every one of its bindings into
 * one string, so two lists can be compared element by element. The malformed-input test runs
 * readXML inside MessageBoxes.Answer, which presses OK on each box so the call can return and the
 * box's caption and text can be checked.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;
using static Welvidor.RevitCommonUtils.Tests.Samples;

namespace Welvidor.RevitCommonUtils.Tests
{
    public class ParameterDefinitionsTests
    {
        /// <summary>
        /// Joins the name, type, group and definition fields with '|', then appends each category
        /// binding as '|c:' and each part-class binding as '|p:' in list order, so binding order
        /// matters in any comparison. A null paramValidity is written as '-' so it differs from an
        /// empty list, which gives an empty field.
        /// </summary>
        static string Describe(CParameter p)
        {
            CParameterDefinition d = p.definition;
            string s = p.name + "|" + p.type + "|" + p.group + "|" + d.description + "|" + d.discipline + "|" + d.firstRelease + "|" + d.updatedRelease + "|"
                + (d.paramValidity == null ? "-" : string.Join(",", d.paramValidity));
            foreach (CCategoryBinding b in d.categoryBinding)
                s += "|c:" + b.category + "," + b.isProject + "," + b.isInstance + "," + b.defaultValueStr + "," + b.formula;
            foreach (CPartClassBinding b in d.partClassBinding)
                s += "|p:" + b.partClassId + "," + b.isProject + "," + b.isInstance + "," + b.defaultValueStr + "," + b.formula;
            return s;
        }

        [Fact]
        public void DefinitionsAreReadQueriedWrittenAndReadBack()
        {
            CParameterDefinitions defs = new CParameterDefinitions();
            Assert.True(defs.readXML(Data("Parameters.xml")));

            // The instance flag filters the same definitions: 201 with true yields two shared
            // parameters, 301 with false yields one, and the duct-terminal category with false
            // yields none.
            Assert.Equal(new[] { "magiProductCode", "magiFlowSupply" }, defs.getSharedParameters(201, true).Select(p => p.name));
            Assert.Equal(new[] { "magiProductCode" }, defs.getSharedParameters(301, false).Select(p => p.name));
            Assert.Equal(new[] { "magiProductCode" }, defs.getSharedParameters(BuiltInCategory.OST_DuctTerminal, true).Select(p => p.name));
            Assert.Empty(defs.getSharedParameters(BuiltInCategory.OST_DuctTerminal, false));
            Assert.Equal(new[] { "nConnections" }, defs.getFamilyParameters(201, false).Select(p => p.name));
            Assert.Equal(new[] { "L2D" }, defs.getFamilyParameters(BuiltInCategory.OST_MechanicalEquipment, false).Select(p => p.name));
            Assert.Empty(defs.getFamilyParameters(BuiltInCategory.OST_MechanicalEquipment, true));

            // a query gives the parameter with the matching binding's properties
            CSharedParam flow = defs.getSharedParameters(201, true)[1];
            Assert.Equal(new object[] { true, true, 0.25, "0.25", -1 }, new object[] { flow.isInstanceParam, flow.isProject, flow.valueDouble, flow.valueStr, flow.valueInt });
            CSharedParam code = defs.getSharedParameters(301, false).Single();
            Assert.Equal(new object[] { false, false, "RAD" }, new object[] { code.isInstanceParam, code.isProject, code.valueStr });
            CFamilyParameter l2d = defs.getFamilyParameters(BuiltInCategory.OST_MechanicalEquipment, false).Single();
            Assert.Equal(new object[] { "W2D * 2", 10, 10.0 }, new object[] { l2d.formula, l2d.valueInt, l2d.valueDouble });
            // The second family parameter has a binding for 201 with value 4; for 202, which it
            // lacks, paramByDefinition gives null.
            Assert.Equal(4, defs.familyParameters[1].paramByDefinition(201).valueInt);
            Assert.Null(defs.familyParameters[1].paramByDefinition(202));

            // GetTempFileName creates an empty file that writeXML then overwrites. Reading back
            // through a StringReader uses the TextReader overload of readXML.
            string written = Path.GetTempFileName();
            Assert.True(defs.writeXML(written));
            CParameterDefinitions back = new CParameterDefinitions();
            Assert.True(back.readXML(new StringReader(File.ReadAllText(written))));
            File.Delete(written);

            // Pairwise Describe comparison checks that every field and binding survives the write
            // in the same order.
            Assert.Equal(defs.sharedParameters.Select(Describe), back.sharedParameters.Select(Describe));
            Assert.Equal(defs.familyParameters.Select(Describe), back.familyParameters.Select(Describe));
            // A full expected string pins the format itself, so a field lost on both write and
            // read would still fail here.
            Assert.Equal("magiProductCode|Text|PG_MECHANICAL|Product code|HVAC|2014|2015|SharedProject,Rfa3rdParty"
                + "|c:OST_DuctTerminal,True,False,AT-1,|p:201,True,True,AT-201,|p:301,False,False,RAD,", Describe(back.sharedParameters[0]));
            Assert.Equal("L2D|Length|PG_GEOMETRY|Symbol length||||FamilyCreation|c:OST_MechanicalEquipment,False,True,10,W2D * 2",
                Describe(back.familyParameters[0]));
        }

        [Fact]
        public void MalformedXmlShowsTheParserErrorAndReadsNothing()
        {
            CParameterDefinitions defs = new CParameterDefinitions();
            bool result = true;
            List<MessageBoxes.Box> boxes = MessageBoxes.Answer(() =>
                result = defs.readXML(new StringReader("<Parameters><SharedParameter><Name>x</Name></Parameters>")));

            // The SharedParameter element is never closed, so parsing fails. readXML returns
            // false, exactly one box appears with the caption 'XML error:' and text naming that
            // element, and no shared parameter is kept.
            Assert.False(result);
            Assert.Single(boxes);
            Assert.Equal("XML error:", boxes[0].caption);
            Assert.Contains("SharedParameter", boxes[0].text);
            Assert.Empty(defs.sharedParameters);

            // A missing file takes the same path: the result is false and the single box's text
            // names the file.
            boxes = MessageBoxes.Answer(() => result = defs.readXML(Data("NoSuchFile.xml")));
            Assert.False(result);
            Assert.Contains("NoSuchFile.xml", boxes.Single().text);
        }
    }
}
