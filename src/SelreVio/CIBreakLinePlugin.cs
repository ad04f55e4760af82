/*
 * Draws a break-line symbol between two picked points in a drawing view. DefineInput collects the
 * points with their views, and Run reads them back through ParseInput and fills unset settings in
 * Init. Run then builds six points: both ends pushed past the picks by EndSize, and at the
 * midpoint a notch SymbolWidth wide whose two apexes, from GetPoints, lie SymbolHeight apart
 * across the line. All sizes are multiplied by the view scale, and each consecutive pair of points
 * becomes one inserted drawing Line in the stored colour.
 */
using System;
using System.Collections.Generic;
using Tekla.Structures.Drawing;
using Tekla.Structures.Drawing.Tools;
using Tekla.Structures.Drawing.UI;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Plugins;
using Line = Tekla.Structures.Drawing.Line;

namespace SelreVio
{
    [Plugin("CIP8114")]
    [PluginUserInterface("SelreVio.SelreVioWindow")]
    [UpdateMode(DrawingPluginBase.UpdateMode.DRAWING_OPENED)]
    public class CIBreakLinePlugin : SelreVioBase
    {
        private readonly SelreVioData pluginData;

        public CIBreakLinePlugin(SelreVioData data) => pluginData = data;

        /// <summary>
        /// Picks the start, then the end point, each stored with its view. An exception is
        /// swallowed, so the list can hold zero or one entry, which ParseInput then rejects.
        /// </summary>
        public override List<DrawingPluginBase.InputDefinition> DefineInput()
        {
            var list = new List<DrawingPluginBase.InputDefinition>();
            try
            {
                var dh = new DrawingHandler();
                if (dh.GetConnectionStatus())
                {
                    Picker picker = dh.GetPicker();
                    picker.PickPoint(string.Empty, out Point fp, out var view);
                    var item = InputDefinitionFactory.CreateInputDefinition(view, fp);
                    list.Add(item);
                    picker.PickPoint(string.Empty, out Point sp, out var view2);
                    var item2 = InputDefinitionFactory.CreateInputDefinition(view2, sp);
                    list.Add(item2);
                }
            }
            catch (Exception) {}
            return list;
        }

        public override bool Run(List<DrawingPluginBase.InputDefinition> input)
        {
            try
            {
                Init();
                if (ParseInput(input, out var view, out var fp, out var sp))
                {
                    // Coinciding picks draw nothing, because GetPoint divides by the segment
                    // length.
                    if (Distance.PointToPoint(fp, sp) > 0)
                    {
                        var line = new LineSegment(fp, sp);
                        // A horizontal pick made right to left is reversed so that Point1 is the
                        // left end and the notch rises first; vertical and sloped picks keep their
                        // pick order.
                        if (fp.Y == sp.Y && fp.X > sp.X)
                        {
                            line = new LineSegment(sp, fp);
                        }
                        var length = line.Length();
                        if (length > 0)
                        {
                            // Example with scale 20, default sizes and picks (0,0) and (1000,0):
                            // the start is (-40,0), then the notch's left side is at 500 - 2*20 =
                            // 460. SymbolWidth / 2 is integer division done before scaling.
                            var points = new List<Point>
                            {
                                GetPoint(line, -pluginData.EndSize * view.Attributes.Scale),
                                GetPoint(line, length / 2 - pluginData.SymbolWidth / 2 * view.Attributes.Scale),
                                
                            };
                            // Apexes with h = 6*20 = 120 are (500,60), then (500,-60); after them
                            // come the right side at 540 and the end at 1040.
                            points.AddRange(GetPoints(line, view.Attributes.Scale, pluginData.SymbolHeight));
                            points.Add(GetPoint(line, length / 2 + pluginData.SymbolWidth / 2 * view.Attributes.Scale));
                            points.Add(GetPoint(line, length + pluginData.EndSize * view.Attributes.Scale));
                            for (var i = 0; i < points.Count - 1; i++)
                            {
                                var l = new Line(view, points[i], points[i + 1]);
                                l.Attributes.Line.Color = (DrawingColors)pluginData.Color;
                                l.Insert();
                            }
                        }
                        else 
                            return false;
                    }
                }
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// The view comes from the first input only. Any failure, including a missing second entry,
        /// returns false.
        /// </summary>
        private bool ParseInput(List<DrawingPluginBase.InputDefinition> value, out View drawingView, out Point firstPoint, out Point secondPoint)
        {
            drawingView = null;
            firstPoint = null;
            secondPoint = null;
            if (value.Count > 0)
            {
                try
                {
                    drawingView = InputDefinitionFactory.GetView(value[0]) as View;
                    firstPoint = InputDefinitionFactory.GetPoint(value[0]);
                    secondPoint = InputDefinitionFactory.GetPoint(value[1]);
                    return true;
                }
                catch (Exception) { return false; }
            }
            else 
                return false;
        }

        /// <summary>
        /// Settings that IsDefaultValue reports as unset become height 6, width 4, end size 2 and
        /// colour 0, written back into pluginData.
        /// </summary>
        private void Init()
        {
            if (IsDefaultValue(pluginData.SymbolHeight)) pluginData.SymbolHeight = 6;
            if (IsDefaultValue(pluginData.SymbolWidth)) pluginData.SymbolWidth = 4;
            if (IsDefaultValue(pluginData.EndSize)) pluginData.EndSize = 2;
            if (IsDefaultValue(pluginData.Color)) pluginData.Color = 0;
        }

        /// <summary>
        /// Returns the two points half the scaled height either side of the midpoint, across the
        /// segment. Any slope other than horizontal or vertical is solved as the intersection of
        /// two circles.
        /// </summary>
        private Point[] GetPoints(LineSegment line, double scale, int height)
        {
            var lh = line.Length() / 2;
            var h = height * scale;
            var points = new Point[2];
            if (line.Point1.Y == line.Point2.Y)
            {
                var x = (line.Point1.X < line.Point2.X ? line.Point1.X : line.Point2.X) + lh;
                var y1 = line.Point1.Y + h / 2;
                var y2 = line.Point1.Y - h / 2;
                points[0] = new Point(x, y1);
                points[1] = new Point(x, y2);
            }
            else if (line.Point1.X == line.Point2.X)
            {
                var x1 = line.Point1.X - h / 2;
                var x2 = line.Point1.X + h / 2;
                var y = (line.Point1.Y < line.Point2.Y ? line.Point1.Y : line.Point2.Y) + lh;
                points[0] = new Point(x1, y);
                points[1] = new Point(x2, y);
            }
            else
            {
                // l1 and l3 are the apex distances from Point1 and Point2 by Pythagoras, with legs
                // lh and h/2. Since l2 equals lh, they match, so the circles meet on the
                // perpendicular bisector.
                var l1 = Math.Sqrt(lh * lh + h / 2 * (h / 2));
                var l2 = line.Length() - lh;
                var l3 = Math.Sqrt(l2 * l2 + h / 2 * (h / 2));
                // Subtracting the two circle equations gives the line y = c1 - k1*x through both
                // apexes; the Y difference is non-zero because horizontal segments were handled
                // above.
                var c1 = ((l1 * l1) - (l3 * l3) + Math.Pow(line.Point2.Y, 2) - Math.Pow(line.Point1.Y, 2) + Math.Pow(line.Point2.X, 2) - Math.Pow(line.Point1.X, 2)) / (2 * (line.Point2.Y - line.Point1.Y));
                var k1 = (line.Point2.X - line.Point1.X) / (line.Point2.Y - line.Point1.Y);
                // Putting that line into Point2's circle gives k2*x² + k3*x + k4 = 0; k5 is its
                // discriminant, and the roots are taken in quadratic order.
                var p = c1 - line.Point2.Y;
                var k2 = Math.Pow(k1, 2) + 1;
                var k3 = -2 * (k1 * p + line.Point2.X);
                var k4 = Math.Pow(line.Point2.X, 2) + p * p - l3 * l3;
                var k5 = Math.Pow(k3, 2) - 4 * k2 * k4;
                var x1 = (-k3 + Math.Sqrt(k5)) / (2 * k2);
                var y1 = c1 - k1 * x1;
                var x2 = (-k3 - Math.Sqrt(k5)) / (2 * k2);
                var y2 = c1 - k1 * x2;
                points[0] = new Point(x1, y1);
                points[1] = new Point(x2, y2);
            }

            return points;
        }

        /// <summary>
        /// Interpolates from Point1 by the fraction k = value/length. Negative or over-length
        /// values extend past the ends, so -40 on length 1000 gives k = -0.04.
        /// </summary>
        private Point GetPoint(LineSegment line, double value)
        {
            var point = new Point();
            var k = value / line.Length();
            point.X = line.Point1.X + (line.Point2.X - line.Point1.X) * k;
            point.Y = line.Point1.Y + (line.Point2.Y - line.Point1.Y) * k;
            return point;
        }

        /// <summary>
        /// Bound to the dialog by StructuresField name; this is a separate type from
        /// CICrossWeldPluginBase.SelreVioData.
        /// </summary>
        public class SelreVioData
        {
            [StructuresField("SymbolHeight")]
            public int SymbolHeight;

            [StructuresField("SymbolWidth")]
            public int SymbolWidth;

            [StructuresField("EndSize")]
            public int EndSize;

            [StructuresField("Color")]
            public int Color;
        }
    }
}
