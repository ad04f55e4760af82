/*
 * Draws an opening marker into a drawing view from two picked points. DefineInput asks for two
 * points, and Run fills in defaults for the three stored attributes. It then gets the view and
 * both points from GetDrawingParameters and lets OpeningType choose the shape. Type 0 draws a
 * hatched four-corner polygon plus two edge lines inside the rectangle the points span. Type 1
 * draws a hatched bulged triangle with a circle around the first point. OpeningColor colours every
 * line and hatch, and OpeningAreaSize scales the inset corner or one bulge.
 */
#nullable disable
using System;
using System.Linq;
using System.Collections.Generic;
using Tekla.Structures.Plugins;
using Tekla.Structures.Drawing.Tools;
using Tekla.Structures.Drawing;
using Tekla.Structures.Drawing.UI;
using Tekla.Structures.Geometry3d;
using Line = Tekla.Structures.Drawing.Line;

namespace SelreVio
{
    /// <summary>
    /// The attributes register the class as a drawing plugin, set it to update when the drawing is
    /// opened, and tie it to SelreVioWindow as its dialog.
    /// </summary>
    [Plugin("CIP8110")]
    [UpdateMode(DrawingPluginBase.UpdateMode.DRAWING_OPENED)]
    [PluginUserInterface("SelreVio.SelreVioWindow")]
    public class CIOpeningsPlugin : SelreVioBase
    {
        /// <summary>
        /// Attribute values passed in through the constructor; Run overwrites fields still at their
        /// default value before drawing.
        /// </summary>
        private readonly SelreVioData _data;

        /// <summary>
        /// OpeningColor is cast to both the line colour and the hatch colour enums, and
        /// OpeningAreaSize divides the inset in CreatePolygon and feeds one bulge in CreatePoint.
        /// </summary>
        public class SelreVioData
        {
            [StructuresField("OpeningType")]
            public int OpeningType;
            [StructuresField("OpeningColor")]
            public int OpeningColor;
            [StructuresField("OpeningAreaSize")]
            public double OpeningAreaSize;
        }

        public CIOpeningsPlugin(SelreVioData data)
        {
            _data = data;
        }

        public override List<InputDefinition> DefineInput()
        {
            var inputList = new List<InputDefinition>();

            try
            {
                var drawingHandler = new DrawingHandler();

                if (drawingHandler.GetConnectionStatus())
                {
                    Picker picker = drawingHandler.GetPicker();


                    // Two points are picked in order: the first becomes the start point in Run and
                    // the second the end point. Any exception is swallowed, so the list may come
                    // back with zero or one entry, and with no drawing connection it is empty.
                    picker.PickPoint(string.Empty, out var picked_point, out var inputViewBase);
                    var input = InputDefinitionFactory.CreateInputDefinition(inputViewBase, picked_point);
                    inputList.Add(input);

                    picker.PickPoint(string.Empty, out var picked_point2, out var inputViewBase2);
                    var input2 = InputDefinitionFactory.CreateInputDefinition(inputViewBase2, picked_point2);
                    inputList.Add(input2);
                }
            }
            catch (Exception)
            { }

            return inputList;
        }
        public override bool Run(List<InputDefinition> input)
        {
            try
            {
                // Fields left at their default value get working values: polygon shape, colour 0
                // and an area size of 5.
                if (IsDefaultValue(_data.OpeningType)) _data.OpeningType = 0;
                if (IsDefaultValue(_data.OpeningColor)) _data.OpeningColor = 0;
                if (IsDefaultValue(_data.OpeningAreaSize)) _data.OpeningAreaSize = 5;

                if (GetDrawingParameters(input, out View view, out Point startPoint, out Point endPoint))
                {
                    // Two picks at the same spot would give a zero-size shape, so nothing is
                    // drawn, yet the run still counts as successful.
                    if (Distance.PointToPoint(startPoint, endPoint) <= 0)
                        return true;

                    // Values other than 0 and 1 fall through without drawing, and Run still
                    // returns true.
                    switch (_data.OpeningType)
                    {
                        case 0:
                            CreatePolygon(view, startPoint, endPoint);
                            break;
                        case 1:
                            CreatePoint(view, startPoint, endPoint);
                            break;
                    }
                }

                return true;

            }
            catch (Exception)
            {
                // Exceptions rethrown by the drawing methods end here and report failure to the
                // host.
                return false;
            }
        }
        private void CreatePolygon(View dr_view, Point startPoint, Point endPoint)
        {
            try
            {
                // Taking min and max means the result does not depend on which corner was picked
                // first.
                double min_x = Math.Min(startPoint.X, endPoint.X);
                double max_x = Math.Max(startPoint.X, endPoint.X);
                double min_y = Math.Min(startPoint.Y, endPoint.Y);
                double max_y = Math.Max(startPoint.Y, endPoint.Y);

                // Example: points (0,0) and (100,40) give X from 0 to 100 and Y from 0 to 40, a
                // shorter side of 40 and, with area size 5, an inset of 8, so the polygon runs
                // (0,0), (0,40), (100,40), (8,32).
                double shorterSide = Math.Min(max_x - min_x, max_y - min_y);

                PointList pointList = new PointList
                {
                    new Point() { X = min_x, Y = min_y },
                    new Point() { X = min_x, Y = max_y },
                    new Point() { X = max_x, Y = max_y },
                    new Point() { X = min_x + shorterSide / _data.OpeningAreaSize, Y = max_y - shorterSide / _data.OpeningAreaSize }
                };

                // The outline and the solid hatch share OpeningColor, and the hatch background is
                // switched on in that same colour.
                var polygon = new Polygon(dr_view, pointList)
                {
                    Attributes =
                    {
                        Line =
                        {
                            Type = LineTypes.SolidLine,
                            Color = (DrawingColors)_data.OpeningColor
                        },
                        Hatch =
                        {
                            Name = PluginStrings.Solid,
                            BackgroundColor = (DrawingHatchColors)_data.OpeningColor,
                            Color = (DrawingHatchColors)_data.OpeningColor,
                            DrawBackgroundColor = true
                        }
                    }
                };
                polygon.Insert();

                // The bottom and right sides of the rectangle are not polygon edges, so they are
                // drawn as separate lines that take the colour but no explicit line type.
                var bottomEdge = new Line(dr_view,
                    new Point() { X = min_x, Y = min_y },
                    new Point() { X = max_x, Y = min_y })
                {
                    Attributes =
                    {
                        Line =
                        {
                            Color = (DrawingColors)_data.OpeningColor
                        }
                    }
                };

                bottomEdge.Insert();
                var rightEdge = new Line(dr_view,
                    new Point() { X = max_x, Y = max_y },
                    new Point() { X = max_x, Y = min_y })
                {
                    Attributes =
                    {
                        Line =
                        {
                            Color = (DrawingColors)_data.OpeningColor
                        }
                    }
                };

                rightEdge.Insert();
                dr_view.Modify();
            }
            catch (Exception)
            { throw; }
        }
        private void CreatePoint(View dr_view, Point startPoint, Point endPoint)
        {
            try
            {
                // The distance between the picks is the radius, so the second point sets only the
                // size, not the direction. Example: start (0,0) and end (30,40) give radius 50 and
                // vertices (0,-50), (-50,0), (0,50).
                double radius = Distance.PointToPoint(startPoint, endPoint);
                PointList pointList = new PointList
                {
                    new Point() { X = startPoint.X, Y = startPoint.Y - radius },
                    new Point() { X = startPoint.X - radius, Y = startPoint.Y },
                    new Point() { X = startPoint.X, Y = startPoint.Y + radius }
                };

                // Bulges holds one value per vertex. The last value depends on OpeningAreaSize,
                // which at the default 5 gives 0.2 - 0.5 = -0.3.
                var polygon = new Polygon(dr_view, pointList)
                {
                    Attributes =
                    {
                        Line =
                        {
                            Type = LineTypes.SolidLine,
                            Color = (DrawingColors)_data.OpeningColor
                        },
                        Hatch =
                        {
                            Name = PluginStrings.Solid,
                            BackgroundColor = (DrawingHatchColors)_data.OpeningColor,
                            Color = (DrawingHatchColors)_data.OpeningColor,
                            DrawBackgroundColor = true
                        }
                    },
                    Bulges = new List<double>() { 0.21, 0.21, 0.2 - _data.OpeningAreaSize/ 10 }
                };
                polygon.Insert();

                // The circle is centred on the first pick and passes through all three polygon
                // vertices, since each lies one radius from it.
                var circle = new Circle(dr_view, startPoint, radius)
                {
                    Attributes =
                    {
                        Line =
                        {
                            Color = (DrawingColors)_data.OpeningColor
                        }
                    }
                };
                circle.Insert();

                dr_view.Modify();
            }
            catch (Exception)
            { throw; }
        }

        /// <summary>
        /// The view and start point come from the first entry and the end point from the second.
        /// Count &gt; 0 lets a single-entry list through; reading input[1] then throws, and the
        /// catch returns false.
        /// </summary>
        private bool GetDrawingParameters(List<InputDefinition> input, out View dr_view, out Point startPoint, out Point endPoint)
        {
            dr_view = null;
            startPoint = null;
            endPoint = null;

            if (input.Count > 0)
            {
                try
                {
                    dr_view = InputDefinitionFactory.GetView(input[0]) as View;
                    startPoint = InputDefinitionFactory.GetPoint(input[0]);
                    endPoint = InputDefinitionFactory.GetPoint(input[1]);

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
                return false;
        }
    }
}
