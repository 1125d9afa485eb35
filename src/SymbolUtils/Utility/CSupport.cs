using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.SymbolUtils.Utility
{
  //  Helpers of the 2D symbol creation: the work plane symbols are drawn on and hosted by, and the
  //  symbol curves brought to the size they are drawn at.
  internal class CSupport
  {
    //  The host of a work-plane-based instance placed at the origin: the first horizontal sketch
    //  plane of the document (the level's work plane), or null if there is none.
    public Element getHostedElement(Document doc)
    {
      foreach (Element e in new FilteredElementCollector(doc).OfClass(typeof(SketchPlane)).ToElements())
      {
        SketchPlane sp = (SketchPlane)e;
        if (Math.Abs(Math.Abs(sp.Plane.Normal.DotProduct(XYZ.BasisZ)) - 1.0) < 1e-9)
          return sp;
      }
      return null;
    }

    //  A new sketch plane in the XY plane through the origin, where a symbol is drawn.
    public SketchPlane createSketchPlane(Document doc)
    {
      return SketchPlane.Create(doc, new Plane(XYZ.BasisZ, XYZ.Zero));
    }

    //  The curves scaled about the origin by factor. An air arrow is a detail component, drawn at
    //  model size, so its curves keep their size; other symbols are annotation drawn at paper
    //  size. With isClosed, null is returned unless the curves form a closed chain.
    public CurveArray getScaledCurves(CurveArray curves, double factor, bool isAirArrow, bool isClosed)
    {
      List<Curve> scaled = scale(curves, factor, isAirArrow);
      if (isClosed && !isChain(scaled, true))
        return null;
      CurveArray result = new CurveArray();
      foreach (Curve c in scaled)
        result.Append(c);
      return result;
    }

    //  The scaled curves as one loop: each curve starts where the one before ends and, with
    //  isClosed, the last ends where the first starts. Otherwise errInfo tells why and null is
    //  returned; on success errInfo is cleared.
    public CurveLoop getScaledCurveLoop(CurveArray curves, double factor, bool isAirArrow, bool isClosed, ref string errInfo)
    {
      List<Curve> scaled = scale(curves, factor, isAirArrow);
      if (!isChain(scaled, isClosed))
      {
        errInfo = isClosed ? "The curves do not form a closed loop." : "The curves do not form a chain.";
        return null;
      }
      errInfo = null;
      return CurveLoop.Create(scaled);
    }

    private List<Curve> scale(CurveArray curves, double factor, bool isAirArrow)
    {
      if (isAirArrow)
        factor = 1.0;
      Transform t = Transform.Identity;
      t.BasisX = XYZ.BasisX.Multiply(factor);
      t.BasisY = XYZ.BasisY.Multiply(factor);
      t.BasisZ = XYZ.BasisZ.Multiply(factor);
      List<Curve> result = new List<Curve>();
      foreach (Curve c in curves)
        result.Add(c.CreateTransformed(t));
      return result;
    }

    private bool isChain(List<Curve> curves, bool isClosed)
    {
      if (curves.Count == 0)
        return false;
      int joints = isClosed ? curves.Count : curves.Count - 1;
      for (int i = 0; i < joints; i++)
      {
        if (!curves[i].GetEndPoint(1).IsAlmostEqualTo(curves[(i + 1) % curves.Count].GetEndPoint(0)))
          return false;
      }
      return true;
    }
  }
}
