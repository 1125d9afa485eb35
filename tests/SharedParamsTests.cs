/*
 * Tests for CSharedParams, run against a new metric project that holds a duct terminal and a fan.
 * Project also writes a temporary shared-parameter file with SharedParameterFile.Write. While a
 * CSharedParams is alive, the application's shared-parameter file points at that folder, and
 * disposing it puts the previous name back. setParameter binds a definition from the product's
 * group to the element's category and then writes the value. The bindings are read back as text
 * through Bindings, after the folder has been deleted with Remove.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Xunit;
using static Welvidor.RevitCommonUtils.Tests.Samples;

namespace Welvidor.RevitCommonUtils.Tests
{
    public class SharedParamsTests
    {
        // A project with a duct terminal and a fan; a folder whose shared-parameter file has the product's
        // group and another one
        static Document Project(Application app, out FamilyInstance terminal, out FamilyInstance fan, out string folder)
        {
            // Each test builds its own project, so the bindings found later come only from that
            // test's calls.
            Document doc = app.NewProjectDocument(UnitSystem.Metric);
            terminal = Place(doc, "Terminal.xml");
            fan = Place(doc, "Fan.xml");
            // A GUID in "N" format gives every run a fresh folder, so files from parallel or
            // earlier runs never meet.
            folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // magiLoad sits in group 2, the non-product group, and magiVoltage is in no group at
            // all; both feed the negative checks.
            string[] parameters = { "magi_ducting_qv\tHVAC_AIR_FLOW\t\t1", "magiNumberOfPoles\tINTEGER\t\t1", "magiUserCode\tTEXT\t\t1",
                "magiSystemCode\tTEXT\t\t1", "magiLoad\tNUMBER\t\t2" };
            SharedParameterFile.Write(folder, parameters);
            return doc;
        }

        /// <summary>
        /// The file goes first because Directory.Delete without recursion throws when the folder
        /// still holds anything.
        /// </summary>
        static void Remove(string folder)
        {
            File.Delete(folder + "\\magiParameters.txt");
            Directory.Delete(folder);
        }

        /// <summary>
        /// Gives one string per binding, "name BindingClass cat1,cat2", so a whole binding map can
        /// be compared with a single Assert.Equal. The iterator is lazy and only walks the map when
        /// the assertion enumerates it.
        /// </summary>
        static IEnumerable<string> Bindings(Document doc)
        {
            DefinitionBindingMapIterator it = doc.ParameterBindings.ForwardIterator();
            while (it.MoveNext())
            {
                // The cast holds for both InstanceBinding and TypeBinding, which derive from
                // ElementBinding.
                ElementBinding binding = (ElementBinding)it.Current;
                yield return it.Key.Name + " " + binding.GetType().Name + " " + string.Join(",", binding.Categories.Select(c => c.Name));
            }
        }

        [Fact]
        public void SetParameterBindsTheSharedParameterAndSetsItsValue()
        {
            Application app = new Application();
            // A marker value that lets the test check that the constructor replaces the file name
            // and that Dispose restores it.
            app.SharedParametersFilename = "previous.txt";
            FamilyInstance terminal, fan;
            string folder;
            Document doc = Project(app, out terminal, out fan, out folder);

            // The using block makes sure Dispose runs, and with it the restoring of
            // SharedParametersFilename.
            using (CSharedParams sharedParams = new CSharedParams(doc, app, folder))
            {
                Assert.Equal(folder + "\\magiParameters.txt", app.SharedParametersFilename);
                Assert.True(sharedParams.setParameter(terminal, 0.25, "magi_ducting_qv"));
                Assert.True(sharedParams.setParameter(terminal, 4, "magiNumberOfPoles"));
                // Passing the element's symbol instead of the instance creates a TypeBinding
                // instead of an InstanceBinding.
                Assert.True(sharedParams.setParameter(terminal.Symbol, "UC-1", "magiUserCode"));
                // The parameter is already bound to DuctTerminal, so the fan's category is added
                // to that same binding, giving "DuctTerminal,MechanicalEquipment".
                Assert.True(sharedParams.setParameter(fan, 0.5, "magi_ducting_qv"));
            }
            Assert.Equal("previous.txt", app.SharedParametersFilename);
            // The folder is removed before the checks, showing that bindings and values stay in
            // the document without the file.
            Remove(folder);

            Assert.Equal(new[] { "magi_ducting_qv InstanceBinding DuctTerminal,MechanicalEquipment", "magiNumberOfPoles InstanceBinding DuctTerminal",
                "magiUserCode TypeBinding DuctTerminal" }, Bindings(doc));
            Assert.Equal(0.25, terminal.get_Parameter("magi_ducting_qv").AsDouble());
            Assert.Equal(0.5, fan.get_Parameter("magi_ducting_qv").AsDouble());
            Assert.Equal(4, terminal.get_Parameter("magiNumberOfPoles").AsInteger());
            // magiNumberOfPoles was only set on the terminal, so its binding covers DuctTerminal
            // alone and the fan gets no such parameter.
            Assert.Null(fan.get_Parameter("magiNumberOfPoles"));
            Assert.Equal("UC-1", terminal.Symbol.get_Parameter("magiUserCode").AsString());
            // A type-bound parameter lives on the symbol, and the instance's get_Parameter does
            // not find it.
            Assert.Null(terminal.get_Parameter("magiUserCode"));
        }

        [Fact]
        public void OnlyASharedParameterOfTheProductsGroupsIsBoundAndSet()
        {
            // No SharedParametersFilename is set here, so the constructor starts from the
            // application's default.
            Application app = new Application();
            FamilyInstance terminal, fan;
            string folder;
            Document doc = Project(app, out terminal, out fan, out folder);

            using (CSharedParams sharedParams = new CSharedParams(doc, app, folder))
            {
                // the fan's own parameter of that name is passed over
                Assert.True(sharedParams.setParameter(fan, "SA-1", "magiSystemCode"));
                // The fan family has its own non-shared magiSystemCode, holding "family", beside
                // the shared one that was just bound.
                Parameter[] named = fan.Parameters.Where(p => p.Definition.Name == "magiSystemCode").ToArray();
                Assert.Equal("SA-1", named.Single(p => p.IsShared).AsString());
                Assert.Equal("family", named.Single(p => !p.IsShared).AsString());

                // a name only in another group, or in none, binds nothing
                CategorySet categories = app.Create.NewCategorySet();
                categories.Insert(doc.Settings.Categories[BuiltInCategory.OST_DuctTerminal]);
                // magiLoad exists in the file, but only in group 2, so no binding is made and
                // false comes back.
                Assert.False(sharedParams.setParameter(fan, 2.0, "magiLoad"));
                Assert.False(sharedParams.bindParamToCategory(BuiltInCategory.OST_MechanicalEquipment, "magiLoad"));
                // magiVoltage is missing from the file, so binding fails even with a valid
                // category set.
                Assert.False(sharedParams.bindParamToCategories(categories, "magiVoltage", true));
                // The one binding left is magiSystemCode from the first call, which shows that the
                // three failed calls added nothing.
                Assert.Equal(1, doc.ParameterBindings.Size);
            }
            Remove(folder);

            // a folder without a shared-parameter file gets an empty one, which binds nothing
            Directory.CreateDirectory(folder);
            // The folder is empty here, so CSharedParams has to create the file itself.
            using (CSharedParams sharedParams = new CSharedParams(doc, app, folder))
            {
                // The created file defines nothing, so even a parameter that was bound earlier
                // cannot be found and set.
                Assert.False(sharedParams.setParameter(fan, 12.5, "magi_ducting_qv"));
            }
            // Directory.Delete only succeeds if the file that was created was magiParameters.txt
            // and nothing else.
            Remove(folder);
        }
    }
}
