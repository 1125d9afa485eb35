using Autodesk.Revit.DB;

namespace Welvidor.SymbolUtils
{
  //  One text note of a 2D symbol. Declared here so that the SymbolUtils classes find it before
  //  Revit's class of the same name. Lengths are in feet.
  internal class TextNoteCreationData
  {
    public XYZ origin = XYZ.Zero;
    public XYZ baseVec = XYZ.BasisX;
    public XYZ upVec = XYZ.BasisY;
    public double textSize = 0.0;
    public TextAlignFlags textAlign = TextAlignFlags.TEF_ALIGN_LEFT;
    public string text = null;
  }
}
