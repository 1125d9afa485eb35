// Stand-in for the Revit API: namespaces the library imports, each with the attribute or class that
// gives it a body. Nothing in them is called.
namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded }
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

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public partial class Schema { }
}
