/*
 * Each test runs a JSON session through Host.Run, which starts the plugin named in it with the
 * given scale, attributes and queued picks, and then reads the drawing objects recorded during
 * that run. Drawn<T> filters DrawingObject.Recorded by type, in recording order, so indexes such
 * as lines[0] follow the order in which the plugin drew. AssertPoint compares coordinates to three
 * decimals, so derived values like 28.284 need not be exact.
 */
using System.Linq;
using Tekla.Structures.Drawing;
using Tekla.Structures.Geometry3d;
using Xunit;
using static SelreVio.Tests.Host;
using Line = Tekla.Structures.Drawing.Line;

namespace SelreVio.Tests
{
    public class DrawingTests
    {
        [Fact]
        public void BreakLineDrawsTheZigzagWithDefaultSizes()
        {
            // Picks (0,0) and (100,0) at scale 10 give five segments: the line runs 20 past each
            // pick, has shoulders 20 either side of the midpoint 50, and has peaks 30 above and
            // below it.
            Assert.True(Run("{plugin:'CIP8114', scale:10, picks:[{point:[0,0]}, {point:[100,0]}]}"));

            var lines = Drawn<Line>();
            // Consecutive pairs of these six points are the start and end of each segment, so each
            // segment starts where the previous one ends.
            double[][] expected = { new double[] { -20, 0 }, new double[] { 30, 0 }, new double[] { 50, 30 }, new double[] { 50, -30 }, new double[] { 70, 0 }, new double[] { 120, 0 } };
            Assert.Equal(5, lines.Length);
            for (var i = 0; i < 5; i++)
            {
                AssertPoint(expected[i][0], expected[i][1], lines[i].StartPoint);
                AssertPoint(expected[i + 1][0], expected[i + 1][1], lines[i].EndPoint);
                // With no Color attribute in the session, every segment gets colour 0.
                Assert.Equal(0, (int)lines[i].Attributes.Line.Color);
            }
        }

        [Theory]
        [InlineData(100, 0, 0, 0, -20, 0)]   // horizontal, picked right to left: runs left to right
        [InlineData(0, 0, 0, 100, 0, -20)]   // vertical
        [InlineData(0, 0, 60, 80, -12, -16)] // sloped
        public void BreakLinePeaksStandHalfTheHeightEitherSideOfTheMidpoint(double x1, double y1, double x2, double y2, double startX, double startY)
        {
            // SymbolHeight 6 at scale 10 makes a 60-unit zigzag, so each peak stands 30 from the
            // midpoint.
            Assert.True(Run($"{{plugin:'CIP8114', scale:10, attributes:{{SymbolHeight:6, Color:2}}, picks:[{{point:[{x1},{y1}]}}, {{point:[{x2},{y2}]}}]}}"));

            var lines = Drawn<Line>();
            // The line always starts 20 behind the lower-left pick along the pick direction. In
            // the sloped case the picks are 100 apart with unit direction (0.6, 0.8), so the start
            // is (-12, -16).
            AssertPoint(startX, startY, lines[0].StartPoint);
            var middle = new Point((x1 + x2) / 2, (y1 + y2) / 2);
            var direction = new Vector(new Point(x2 - x1, y2 - y1));
            foreach (var peak in new[] { lines[1].EndPoint, lines[2].EndPoint })
            {
                Assert.Equal(30, Distance.PointToPoint(peak, middle), 3);
                // Each peak lies on the perpendicular through the midpoint, whichever order or
                // slope the picks have.
                Assert.Equal(90, new Vector(peak - middle).GetAngleBetween(direction) * 180 / System.Math.PI, 3);
            }
            // The two peak points sum to twice the midpoint, so one mirrors the other through it.
            AssertPoint(2 * middle.X, 2 * middle.Y, lines[1].EndPoint + lines[2].EndPoint);
            Assert.All(lines, l => Assert.Equal(2, (int)l.Attributes.Line.Color));
        }

        [Theory]
        // Coinciding picks.
        [InlineData("{plugin:'CIP8114', picks:[{point:[5,5]}, {point:[5,5]}]}")]
        [InlineData("{plugin:'CIP8110', picks:[{point:[5,5]}, {point:[5,5]}]}")]
        // A cancelled pick.
        [InlineData("{plugin:'CIP8114', picks:[{point:[0,0]}]}")]
        [InlineData("{plugin:'CIP8125', picks:[{point:[0,0]}]}")]
        [InlineData("{plugin:'CIP8126', picks:[{point:[0,0]}, {point:[10,0]}]}")]
        [InlineData("{plugin:'CIP8124', attributes:{WeldRoute:1, Pattern:'1'}, picks:[{point:[0,0]}, {point:[100,0]}]}")]
        [InlineData("{plugin:'CIP8110', picks:[{point:[0,0]}]}")]
        [InlineData("{plugin:'CIP6471', attributes:{MarkType:2, TextAbove:'A'}, picks:[{point:[0,0]}]}")]
        // The default weld route, an unknown opening type and an unknown mark type.
        [InlineData("{plugin:'CIP8124', attributes:{Pattern:'1'}, picks:[{point:[0,0]}, {point:[100,0]}, {point:[0,0]}]}")]
        [InlineData("{plugin:'CIP8110', attributes:{OpeningType:2}, picks:[{point:[0,0]}, {point:[100,0]}]}")]
        [InlineData("{plugin:'CIP6471', attributes:{MarkType:4, TextAbove:'A'}, picks:[{point:[0,0]}, {point:[100,0]}]}")]
        public void RunsWithNothingToDrawSucceedAndDrawNothing(string session)
        {
            // Each of these sessions must return true rather than fail, even though nothing gets
            // drawn.
            Assert.True(Run(session));
            Assert.Empty(DrawingObject.Recorded);
        }

        [Fact]
        public void WeldSymbolByTwoPointsFillsATriangleLeftOfThePick()
        {
            // WeldColor 3 must reach the outline, the hatch and the background of the filled
            // shape.
            Assert.True(Run("{plugin:'CIP8125', scale:20, attributes:{WeldColor:3}, picks:[{point:[0,0]}, {point:[10,0]}]}"));

            var polygon = Assert.Single(Drawn<Polygon>());
            // The first pick is the corner. At scale 20 each leg is 40 long: one runs along the
            // pick direction and the other turns 90 degrees to its left.
            AssertPoint(0, 0, polygon.Points[0]);
            AssertPoint(40, 0, polygon.Points[1]);
            AssertPoint(0, 40, polygon.Points[2]);
            Assert.Equal(PluginStrings.Solid, polygon.Attributes.Hatch.Name);
            Assert.True(polygon.Attributes.Hatch.DrawBackgroundColor);
            Assert.Equal(new[] { 3, 3, 3 }, new[] { (int)polygon.Attributes.Line.Color, (int)polygon.Attributes.Hatch.Color, (int)polygon.Attributes.Hatch.BackgroundColor });
        }

        [Fact]
        public void WeldSymbolByThreePointsTakesEachLegFromItsPick()
        {
            // The second leg follows the third pick's direction (5,5), at 45 degrees. Its length
            // of 40 projects to 40/√2 ≈ 28.284 on each axis.
            Assert.True(Run("{plugin:'CIP8126', scale:20, picks:[{point:[0,0]}, {point:[10,0]}, {point:[5,5]}]}"));

            var polygon = Assert.Single(Drawn<Polygon>());
            AssertPoint(40, 0, polygon.Points[1]);
            AssertPoint(28.284, 28.284, polygon.Points[2]);
        }

        [Fact]
        public void SiteWeldDrawsACrossOnTheBisector()
        {
            Assert.True(Run("{plugin:'CIP8125', scale:20, attributes:{IsSiteWeld:1}, picks:[{point:[0,0]}, {point:[10,0]}]}"));

            var lines = Drawn<Line>();
            // A site weld replaces the filled triangle with two lines only.
            Assert.Equal(2, lines.Length);
            Assert.Empty(Drawn<Polygon>());
            // The two lines are the diagonals of a 40-wide square centred at (28.284, 28.284),
            // which lies on the 45-degree bisector of the legs.
            AssertPoint(8.284, 8.284, lines[0].StartPoint);
            AssertPoint(48.284, 48.284, lines[0].EndPoint);
            AssertPoint(48.284, 8.284, lines[1].StartPoint);
            AssertPoint(8.284, 48.284, lines[1].EndPoint);
        }

        [Fact]
        public void LinearWeldPlacesPatternSymbolsAndTheLabel()
        {
            Assert.True(Run("{plugin:'CIP8124', scale:10, attributes:{WeldRoute:1, Pattern:'1 1 0', SymbolsFile:'weld', SymbolIndex:4, TextContent:'6 FW', CreateTextFrame:1}, " +
                "picks:[{point:[0,0]}, {point:[100,0]}, {point:[50,-30]}]}"));

            var symbols = Drawn<Symbol>();
            // Slots fall every 20 units at 10, 30, 50, 70 and 90. The pattern '1 1 0' repeats over
            // them as 1 1 0 1 1, so the slot at 50 stays empty.
            Assert.Equal(new double[] { 10, 30, 70, 90 }, symbols.Select(s => s.InsertionPoint.X));
            Assert.All(symbols, s =>
            {
                Assert.Equal(0, s.InsertionPoint.Y, 3);
                Assert.Equal(0, s.Attributes.Angle, 3);
                Assert.Equal(20, s.Attributes.Height);
                Assert.Equal("weld@4", s.SymbolInfo.ToString());
            });
            var text = Assert.Single(Drawn<Text>());
            Assert.Equal("6 FW", text.TextString);
            // The label sits over the midpoint of the picks, 47.5 from the weld line.
            AssertPoint(50, 47.5, text.InsertionPoint);
            Assert.Equal(PluginStrings.DefaultFontName, text.Attributes.Font.Name);
            Assert.Equal(FrameTypes.Rectangular, text.Attributes.Frame.Type);
            Assert.False(text.Attributes.TransparentBackground);
        }

        [Fact]
        public void LinearWeldStartsHalfTheLeftoverInAndCyclesThePattern()
        {
            Assert.True(Run("{plugin:'CIP8124', scale:10, attributes:{WeldRoute:1, Pattern:'1 0'}, picks:[{point:[0,0]}, {point:[110,0]}, {point:[0,0]}]}"));

            // The 110-long weld takes slots every 20 from 5 to 105, which span 100 and leave 5 at
            // each end. Pattern '1 0' fills every other slot, which gives 5, 45 and 85.
            Assert.Equal(new double[] { 5, 45, 85 }, Drawn<Symbol>().Select(s => System.Math.Round(s.InsertionPoint.X, 3)));
            // With no TextContent, no label is drawn.
            Assert.Empty(Drawn<Text>());
        }

        [Fact]
        public void ReversedLinearWeldTurnsSymbolsAndLabelToTheOtherSide()
        {
            Assert.True(Run("{plugin:'CIP8124', scale:10, attributes:{WeldRoute:1, Pattern:'1', TextContent:'A', IsReversed:1}, picks:[{point:[0,0]}, {point:[100,0]}, {point:[50,0]}]}"));

            Assert.All(Drawn<Symbol>(), s => Assert.Equal(180, s.Attributes.Angle, 3));
            var text = Assert.Single(Drawn<Text>());
            // IsReversed mirrors the label to -47.5 and rotates it, along with each symbol, by 180
            // degrees.
            AssertPoint(50, -47.5, text.InsertionPoint);
            Assert.Equal(180, text.Attributes.Angle, 3);
        }

        [Fact]
        public void OpeningTypeZeroFillsAWedgeAndClosesTheBox()
        {
            Assert.True(Run("{plugin:'CIP8110', attributes:{OpeningColor:4}, picks:[{point:[100,60]}, {point:[0,0]}]}"));

            var polygon = Assert.Single(Drawn<Polygon>());
            // The picks come in the order (100,60) then (0,0), yet the polygon is built from the
            // corners (0,0) to (100,60), so pick order does not matter.
            Assert.Equal("(0, 0) (0, 60) (100, 60) (12, 48)", string.Join(" ", polygon.Points));
            Assert.Equal(PluginStrings.Solid, polygon.Attributes.Hatch.Name);
            Assert.Equal(4, (int)polygon.Attributes.Hatch.Color);
            var lines = Drawn<Line>();
            // Two lines along the bottom and right edges complete the rectangle left open by the
            // wedge.
            Assert.Equal("(0, 0) (100, 0) (100, 60) (100, 0)", string.Join(" ", lines.SelectMany(l => new[] { l.StartPoint, l.EndPoint })));
            // The view is recorded last, after all the shapes.
            Assert.IsType<View>(DrawingObject.Recorded.Last());
        }

        [Fact]
        public void OpeningTypeOneDrawsAHalfDiscInACircle()
        {
            Assert.True(Run("{plugin:'CIP8110', attributes:{OpeningType:1}, picks:[{point:[0,0]}, {point:[30,40]}]}"));

            var polygon = Assert.Single(Drawn<Polygon>());
            // The first pick is the centre, and (30,40) sets the radius to 50 (a 3-4-5 triangle).
            // The half disc runs from the bottom through the left to the top, and its bulges give
            // the curved edges.
            Assert.Equal("(0, -50) (-50, 0) (0, 50)", string.Join(" ", polygon.Points));
            Assert.Equal(new[] { 0.21, 0.21, -0.3 }, polygon.Bulges.Select(b => System.Math.Round(b, 3)));
            var circle = Assert.Single(Drawn<Circle>());
            AssertPoint(0, 0, circle.CenterPoint);
            Assert.Equal(50, circle.Radius, 3);
            Assert.IsType<View>(DrawingObject.Recorded.Last());
        }
    }
}
