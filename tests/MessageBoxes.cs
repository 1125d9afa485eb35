using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

// A box is seen by every watcher, so tests that open boxes must not run side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Welvidor.RevitCommonUtils.Tests
{
    /// <summary>
    /// Answers the message boxes a call opens as a user would: waits for each box, reads its
    /// caption and text, and presses the given button.
    /// </summary>
    public static class MessageBoxes
    {
        public class Box
        {
            public string caption;
            public string text;
        }

        public static List<Box> Answer(Action action, string button = "OK")
        {
            List<Box> boxes = new List<Box>();
            HashSet<Form> seen = new HashSet<Form>();
            bool done = false;
            Thread watcher = new Thread(() =>
            {
                while (!done)
                {
                    Thread.Sleep(50);
                    Form[] forms;
                    try { forms = new List<Form>(Application.OpenForms.Cast<Form>()).ToArray(); }
                    catch (Exception) { continue; }
                    foreach (Form form in forms)
                    {
                        if (form == null || !seen.Add(form)) continue;
                        form.Invoke((Action)(() =>
                        {
                            FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                            lock (boxes) boxes.Add(new Box { caption = form.Text, text = field == null ? "" : (string)field.GetValue(form) });
                            foreach (Control control in form.Controls)
                            {
                                if (control is Button && control.Text == button)
                                {
                                    ((Button)control).PerformClick();
                                }
                            }
                        }));
                    }
                }
            });
            watcher.IsBackground = true;
            watcher.Start();
            try
            {
                action();
            }
            finally
            {
                done = true;
                watcher.Join();
            }
            return boxes;
        }
    }
}
