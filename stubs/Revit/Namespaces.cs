// Stand-in for the Revit API: namespaces the library imports, each with the attribute or class that
// gives it a body. Nothing in them is called.
namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1, ReadOnly = 2 }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded = 0, Failed = -1, Cancelled = 1 }
}

namespace Autodesk.Revit.UI.Events
{
    public partial class IdlingEventArgs { }
}

namespace Autodesk.Revit.DB.Events
{
    public partial class DocumentChangedEventArgs { }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room { }
}

namespace Autodesk.Revit.DB.Analysis
{
    public partial class AnalysisDisplayStyle { }
}
