/*
 * A Revit updater that collects the elements added in each change it runs for. In one-element mode
 * it ends the running placement by posting Escape to the active window. Elements collect in one
 * list across executions, and elementList returns that live list. Which changes trigger Execute is
 * set when the updater is registered with Revit.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Welvidor.RevitCommonUtils
{
    public class CDynModelUpdater : IUpdater
    {
        /// <summary>
        /// Win32 message and key code for an Escape key press, passed to PostMessage.
        /// </summary>
        private const uint WM_KEYDOWN = 0x0100;
        private const uint VK_ESCAPE = 0x1B;

        [DllImport("user32.dll", EntryPoint = "PostMessageA")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();

        private UpdaterId m_updaterId;
        private Element m_element;
        private Document m_doc;
        private List<Element> m_addedElementList;
        /// <summary>
        /// When true, Execute ends the placement after the change that added the element.
        /// </summary>
        private bool m_installOneElement;

        public CDynModelUpdater(UpdaterId uId, bool installOneElement)
        {
            m_updaterId = uId;
            m_element = null;
            m_addedElementList = new List<Element>();
            m_installOneElement = installOneElement;
        }

        public void Execute(UpdaterData data)
        {
            // m_doc keeps the document of the latest execution.
            m_doc = data.GetDocument();

            foreach (ElementId addedElement in data.GetAddedElementIds())
            {
                // Added to the same list on every execution; nothing here clears it.
                m_addedElementList.Add(m_doc.GetElement(addedElement));
            }

            /* Send Esc key to active window to trigger placing end */
            if (m_installOneElement)
            {
                // PostMessage queues the key presses rather than handling them now. Two Escapes
                // are posted to the window that is active at that moment.
                PostMessage(GetActiveWindow(), WM_KEYDOWN, (IntPtr)VK_ESCAPE, IntPtr.Zero);
                PostMessage(GetActiveWindow(), WM_KEYDOWN, (IntPtr)VK_ESCAPE, IntPtr.Zero);
            }
        }

        public string GetAdditionalInformation()
        {
            return "Additional information";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FreeStandingComponents;
        }

        public UpdaterId GetUpdaterId()
        {
            return m_updaterId;
        }

        public string GetUpdaterName()
        {
            return "DynModelUpdater";
        }

        /// <summary>
        /// The live list, not a copy: later executions keep adding to what the caller holds.
        /// </summary>
        public List<Element> elementList()
        {
            return m_addedElementList;
        }
    }
}
