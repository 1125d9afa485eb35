using Autodesk.Revit.DB;

namespace Welvidor.SymbolUtils
{
  //  One label of a symbol with labels: the family parameter Att<n> is renamed to tag and given
  //  text, and its label is placed at origin along baseVec. Lengths are in feet.
  internal class CTextAttribute
  {
    public string tag = null;
    public string text = null;
    public XYZ origin = XYZ.Zero;
    public XYZ baseVec = XYZ.BasisX;
    public double textSize = 0.0;
    public TextAlignFlags hAlign = TextAlignFlags.TEF_ALIGN_LEFT;
    public TextAlignFlags vAlign = TextAlignFlags.TEF_ALIGN_BOTTOM;
  }
}
