// Stand-in for the Revit API: what building product families uses beyond the core (family parameters
// found by the built-in parameter they stand for).
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class FamilyManager
    {
        public FamilyParameter get_Parameter(BuiltInParameter parameterId)
        {
            return m_parameters.FirstOrDefault(p => p.Definition.BuiltInParameter == parameterId);
        }
    }
}
