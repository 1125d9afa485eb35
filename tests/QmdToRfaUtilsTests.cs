/*
 * Checks three geometry helpers against shapes built with the Revit API: splitting a full circle
 * into two arcs, trimming an ellipse when no line is given, and offsetting a chain of lines and an
 * arc. Expected points are worked out by hand from the inputs and compared with Near or with
 * assertions to nine decimal places.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;
using static Welvidor.RevitCommonUtils.Tests.Samples;

namespace Welvidor.RevitCommonUtils.Tests
{
    public class QmdToRfaUtilsTests
    {
        [Fact]
        public void CircleIsSplitIntoTwoHalvesOnItsPlane()
        {
            XYZ center = new XYZ(1, 2, 3);
            // With BasisY and BasisZ as the arc's axes, the circle of radius 2 lies in the plane x
            // = 1 and its normal is Y × Z = X.
            Arc circle = Arc.Create(center, 2, 0, 2 * Math.PI, XYZ.BasisY, XYZ.BasisZ);

            Arc[] halves = CQmdToRfaUtils.splitCircle(circle).Cast<Arc>().ToArray();

            Assert.Equal(2, halves.Length);
            foreach (Arc half in halves)
            {
                Near(center, half.Center);
                Assert.Equal(2, half.Radius, 9);
                // Each half has length 2π, half of the full circumference 4π.
                Assert.Equal(2 * Math.PI, half.Length, 9);
                Assert.True(half.Normal.CrossProduct(XYZ.BasisX).GetLength() < 1e-9);
            }
            // The halves meet end to start both ways. Reflecting the first half's start through
            // the centre gives its end, so the split points lie on a diameter.
            Near(halves[0].GetEndPoint(1), halves[1].GetEndPoint(0));
            Near(halves[1].GetEndPoint(1), halves[0].GetEndPoint(0));
            Near(center.Multiply(2).Subtract(halves[0].GetEndPoint(0)), halves[0].GetEndPoint(1));
        }

        [Fact]
        public void AnEllipseThatNoLineThroughItsCentreCrossesIsKeptWhole()
        {
            Ellipse ellipse = Ellipse.Create(XYZ.Zero, 2, 1, XYZ.BasisX, XYZ.BasisY, 0, 2 * Math.PI);
            double length = ellipse.Length;

            // With a null line, the ellipse of radii 2 and 1 comes back with an unchanged length.
            Assert.Equal(length, Module1.TrimEllipseToLine(ellipse, null, XYZ.BasisZ).Length, 9);
        }

        [Fact]
        public void ChainOfLinesAndArcIsOffsetJoinedAndReversed()
        {
            // a corner, then a 10 degree bend round the origin (radius 2, starting at angle 90 degrees), then a line
            double a = Math.PI / 18;
            // arcEnd is the point at angle 90° + a on the radius-2 circle, (-sin a, cos a) times
            // 2; tangent is the unit direction of travel there.
            XYZ arcEnd = new XYZ(-2 * Math.Sin(a), 2 * Math.Cos(a), 0);
            XYZ tangent = new XYZ(-Math.Cos(a), -Math.Sin(a), 0);
            CurveArray chain = new CurveArray();
            chain.Append(Line.CreateBound(new XYZ(10, 10, 0), new XYZ(10, 2, 0)));
            chain.Append(Line.CreateBound(new XYZ(10, 2, 0), new XYZ(0, 2, 0)));
            chain.Append(Arc.Create(XYZ.Zero, 2, Math.PI / 2, Math.PI / 2 + a, XYZ.BasisX, XYZ.BasisY));
            chain.Append(Line.CreateBound(arcEnd, arcEnd.Add(tangent.Multiply(10))));

            List<Curve> result = CQmdToRfaUtils.getOffsetedCurves(chain, XYZ.BasisZ, 1).Cast<Curve>().ToList();

            // offset by 1 to the left of the run, towards the bend's centre, in reverse order and direction
            Assert.Equal(4, result.Count);
            // Halving arcEnd moves it along the same ray from radius 2 to radius 1, the end of the
            // offset bend.
            XYZ bendEnd = arcEnd.Divide(2);
            Assert.IsType<Line>(result[0]);
            // The left normal of the last line is Z × tangent = (sin a, -cos a), so its far end
            // moves by that vector.
            Near(arcEnd.Add(tangent.Multiply(10)).Add(new XYZ(Math.Sin(a), -Math.Cos(a), 0)), result[0].GetEndPoint(0));
            Near(bendEnd, result[0].GetEndPoint(1));
            Arc bend = Assert.IsType<Arc>(result[1]);
            Near(bendEnd, bend.GetEndPoint(0));
            Near(new XYZ(0, 1, 0), bend.GetEndPoint(1));
            Near(XYZ.Zero, bend.Center);
            Assert.Equal(1, bend.Radius, 9);
            // The bend's midpoint is at angle 90° + a/2 on radius 1.
            Near(new XYZ(-Math.Sin(a / 2), Math.Cos(a / 2), 0), bend.Evaluate(0.5, true));
            Assert.IsType<Line>(result[2]);
            Near(new XYZ(0, 1, 0), result[2].GetEndPoint(0));
            // The first line moves to x = 11 and the second to y = 1, so they are joined at their
            // intersection (11, 1).
            Near(new XYZ(11, 1, 0), result[2].GetEndPoint(1));
            Assert.IsType<Line>(result[3]);
            Near(new XYZ(11, 1, 0), result[3].GetEndPoint(0));
            Near(new XYZ(11, 10, 0), result[3].GetEndPoint(1));
        }
    }
}
