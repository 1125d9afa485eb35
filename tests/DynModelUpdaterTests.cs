/*
 * Checks that CDynModelUpdater, registered as a Revit updater for added family instances, collects
 * the instances a transaction places and posts window messages through the native user32 library.
 * Place loads a family and creates instances in one committed transaction, which is when
 * registered updaters run. TakePosted reads back and formats the messages the native library
 * recorded. The test registers two updaters, one built with true and one with false, and makes a
 * known window active. It then clears earlier records, places two instances, compares both element
 * lists and the posted records, and unregisters both updaters in finally because the registry
 * outlives the test.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Xunit;
using static Welvidor.RevitCommonUtils.Tests.Samples;

namespace Welvidor.RevitCommonUtils.Tests
{
    public class DynModelUpdaterTests
    {
        // What the user32.dll stand-in (stubs/user32) recorded as posted
        [StructLayout(LayoutKind.Sequential)]
        struct Posted
        {
            /// <summary>
            /// Under sequential layout the fields are filled in declaration order, so this order
            /// has to match the native record.
            /// </summary>
            public IntPtr window;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
        }

        /// <summary>
        /// Sets the handle that each posted record is expected to carry as its window.
        /// </summary>
        [DllImport("libuser32.so")]
        static extern void setActiveWindow(IntPtr window);

        /// <summary>
        /// Writes at most max records and returns how many it wrote; TakePosted reads only that
        /// many.
        /// </summary>
        [DllImport("libuser32.so")]
        static extern int takePostedMessages([Out] Posted[] records, int max);

        static string[] TakePosted()
        {
            // Sixteen slots cap how many records one call can return.
            Posted[] records = new Posted[16];
            int n = takePostedMessages(records, records.Length);
            // Window, message and wParam are written in lowercase hex and lParam in decimal, so
            // the handle 0x5a10 appears as 5a10 and a zero lParam as 0.
            return records.Take(n).Select(p => p.window.ToString("x") + " " + p.message.ToString("x") + " " + p.wParam.ToString("x") + " " + p.lParam).ToArray();
        }

        static FamilyInstance[] Place(Document doc, int count)
        {
            // The family load and all placements share one transaction, and the updaters run at
            // its commit, so the collected instances are in place by the time Place returns.
            using (Transaction t = new Transaction(doc, "place"))
            {
                t.Start();
                Family family;
                doc.LoadFamily(Data("Placed.rfa"), out family);
                FamilySymbol symbol = family.Symbols.First();
                // Instance i stands at x = i, so two instances sit at 0 and 1 and do not coincide.
                FamilyInstance[] placed = Enumerable.Range(0, count)
                    .Select(i => doc.Create.NewFamilyInstance(new XYZ(i, 0, 0), symbol, StructuralType.NonStructural)).ToArray();
                t.Commit();
                return placed;
            }
        }

        [Fact]
        public void PlacedInstancesAreCollectedAndSingleElementModePostsEscapeTwice()
        {
            Document doc = new Application().NewProjectDocument(UnitSystem.Metric);
            AddInId addIn = new AddInId(Guid.NewGuid());
            CDynModelUpdater one = new CDynModelUpdater(new UpdaterId(addIn, Guid.NewGuid()), true);
            CDynModelUpdater many = new CDynModelUpdater(new UpdaterId(addIn, Guid.NewGuid()), false);
            try
            {
                foreach (CDynModelUpdater u in new[] { one, many })
                {
                    UpdaterRegistry.RegisterUpdater(u, doc);
                    UpdaterRegistry.AddTrigger(u.GetUpdaterId(), new ElementClassFilter(typeof(FamilyInstance)), Element.GetChangeTypeElementAddition());
                }
                setActiveWindow(new IntPtr(0x5a10));
                // The result is discarded so that the later comparison sees only records from the
                // placement.
                TakePosted();

                FamilyInstance[] placed = Place(doc, 2);
                Assert.Equal(placed, one.elementList());
                Assert.Equal(placed, many.elementList());
                // Exactly two records are expected, both sent to the window made active above.
                Assert.Equal(new[] { "5a10 100 1b 0", "5a10 100 1b 0" }, TakePosted());
            }
            finally
            {
                UpdaterRegistry.UnregisterUpdater(one.GetUpdaterId());
                UpdaterRegistry.UnregisterUpdater(many.GetUpdaterId());
            }
        }
    }
}
