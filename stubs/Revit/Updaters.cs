// Stand-in for the Revit API: updaters. An updater is registered for a document with triggers (an element
// filter and a change type); when a transaction that added elements is committed, the updater is handed
// those added elements that pass one of its addition triggers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public interface IUpdater
    {
        void Execute(UpdaterData data);
        string GetAdditionalInformation();
        ChangePriority GetChangePriority();
        UpdaterId GetUpdaterId();
        string GetUpdaterName();
    }

    public class AddInId
    {
        internal readonly Guid m_guid;

        public AddInId(Guid val) { m_guid = val; }
    }

    public class UpdaterId
    {
        private readonly AddInId m_addInId;
        private readonly Guid m_guid;

        public UpdaterId(AddInId addInId, Guid guid) { m_addInId = addInId; m_guid = guid; }

        public override bool Equals(object obj)
        {
            UpdaterId other = obj as UpdaterId;
            return other != null && other.m_guid == m_guid && other.m_addInId.m_guid == m_addInId.m_guid;
        }

        public override int GetHashCode() { return m_guid.GetHashCode(); }
    }

    public class ChangeType
    {
        /// <summary>
        /// Element addition is the only change type in this stub. Revit also offers deletion,
        /// geometry, parameter and any-change types.
        /// </summary>
        internal static readonly ChangeType s_addition = new ChangeType();

        private ChangeType() { }
    }

    public partial class Element
    {
        public static ChangeType GetChangeTypeElementAddition() { return ChangeType.s_addition; }
    }

    public class UpdaterData
    {
        private readonly Document m_document;
        private readonly List<ElementId> m_added;

        internal UpdaterData(Document document, List<ElementId> added) { m_document = document; m_added = added; }

        public Document GetDocument() { return m_document; }
        /// <summary>
        /// This stub keeps only the added ids. Revit's UpdaterData also returns modified and
        /// deleted element ids.
        /// </summary>
        public ICollection<ElementId> GetAddedElementIds() { return m_added; }
    }

    public static class UpdaterRegistry
    {
        private class Registration
        {
            internal IUpdater m_updater;
            internal Document m_document;
            internal readonly List<KeyValuePair<ElementFilter, ChangeType>> m_triggers = new List<KeyValuePair<ElementFilter, ChangeType>>();
        }

        private static readonly List<Registration> s_registrations = new List<Registration>();

        public static void RegisterUpdater(IUpdater updater, Document document)
        {
            lock (s_registrations)
            {
                if (find(updater.GetUpdaterId()) != null)
                    throw new Exceptions.ArgumentException("The updater is already registered.");
                s_registrations.Add(new Registration { m_updater = updater, m_document = document });
            }
        }

        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change)
        {
            lock (s_registrations)
                registered(id).m_triggers.Add(new KeyValuePair<ElementFilter, ChangeType>(filter, change));
        }

        public static void UnregisterUpdater(UpdaterId id)
        {
            lock (s_registrations)
                s_registrations.Remove(registered(id));
        }

        private static Registration find(UpdaterId id)
        {
            return s_registrations.FirstOrDefault(r => r.m_updater.GetUpdaterId().Equals(id));
        }

        private static Registration registered(UpdaterId id)
        {
            Registration r = find(id);
            if (r == null)
                throw new Exceptions.ArgumentException("The updater is not registered.");
            return r;
        }

        // Hands each updater of the document the added elements (still there) that pass one of its addition triggers
        internal static void run(Document document, List<ElementId> added)
        {
            List<Registration> registrations;
            lock (s_registrations)
                registrations = s_registrations.Where(r => r.m_document == document).ToList();
            foreach (Registration r in registrations)
            {
                List<ElementId> ids = added.Where(id =>
                {
                    Element e = document.GetElement(id);
                    return e != null && r.m_triggers.Any(t => t.Value == ChangeType.s_addition && t.Key.passes(e));
                }).ToList();
                if (ids.Count > 0)
                    r.m_updater.Execute(new UpdaterData(document, ids));
            }
        }
    }

    public partial class Transaction
    {
        partial void committed(Document document, List<ElementId> added)
        {
            UpdaterRegistry.run(document, added);
        }
    }
}
