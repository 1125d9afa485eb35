// Stand-in for the Revit API: reference planes and sketches, as far as the profile helpers read them.
namespace Autodesk.Revit.DB
{
    public partial class ReferencePlane : Element
    {
    }

    // The sketch of a sketch-based element: its profile lies on its sketch plane
    public partial class Sketch : Element
    {
        internal SketchPlane m_sketchPlane;

        public SketchPlane SketchPlane { get { return m_sketchPlane; } }
    }
}
