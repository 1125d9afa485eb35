// Stand-in for the Revit API: the application (documents, family files, journal) and its creation factory.
using System;
using System.IO;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        private readonly Creation.Application m_create;

        // Revit hands the application to an add-in; here a test or the example makes one.
        public Application()
        {
            m_create = new Creation.Application(this);
            RecordingJournalFilename = Path.Combine(Path.GetTempPath(), "journal." + Guid.NewGuid().ToString("N") + ".txt");
        }

        public Creation.Application Create { get { return m_create; } }
        public string RecordingJournalFilename { get; private set; }

        public void WriteJournalComment(string comment, bool timeStamp)
        {
            File.AppendAllText(RecordingJournalFilename, "' " + (timeStamp ? DateTime.Now + " " : "") + comment + Environment.NewLine);
        }

        public Document NewProjectDocument(UnitSystem unitSystem)
        {
            return new Document(this, false, "Project1");
        }

        // A family template is a family file; the new family keeps its content but no name or path.
        public Document NewFamilyDocument(string templateFileName)
        {
            Document doc = FamilyFile.read(this, templateFileName);
            doc.setTitle("Family1", null);
            return doc;
        }

        public Document OpenDocumentFile(string fileName)
        {
            return FamilyFile.read(this, fileName);
        }
    }

    public enum UnitSystem { Imperial = 0, Metric = 1 }
}

namespace Autodesk.Revit.Creation
{
    public partial class Application
    {
        private readonly ApplicationServices.Application m_app;

        internal Application(ApplicationServices.Application app) { m_app = app; }
    }
}
