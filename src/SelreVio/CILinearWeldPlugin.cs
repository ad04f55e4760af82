/*
 * Places a row of weld symbols along a line picked in a Tekla Structures drawing, plus an optional
 * text label beside that line. DefineInput collects three picks, each paired with its view: start,
 * end and a point for the label. Run first fills unset fields of the shared settings object with
 * defaults and then dispatches on WeldRoute. Only route 1 draws anything: Pitch1WeldSymbol reads
 * the picks back, spaces symbols evenly along the segment with the leftover length split between
 * both ends, filters positions through a repeating pattern and finally adds the label. Every
 * drawing step reads the same settings instance, so defaults must be applied before any geometry
 * is computed.
 */
namespace SelreVio
{
    using System;
    using System.Collections.Generic;
    using Tekla.Structures.Geometry3d;
    using Line = Tekla.Structures.Geometry3d.Line;
    using Tekla.Structures.Drawing;
    using Tekla.Structures.Drawing.UI;
    using Tekla.Structures.Drawing.Tools;
    using Tekla.Structures.Plugins;

    /// <summary>
    /// Registers the class as a drawing plugin, links the window class named in PluginUserInterface
    /// and sets its update mode to DRAWING_OPENED.
    /// </summary>
    [Plugin("CIP8124"), PluginUserInterface("SelreVio.SelreVioWindow"), UpdateMode(DrawingPluginBase.UpdateMode.DRAWING_OPENED)]
    public class CILinearWeldPlugin : SelreVioBase
    {
        /// <summary>
        /// Settings bound from the plugin attributes; CheckAndAddDefaultValue overwrites unset
        /// fields in place, so later reads see the defaults.
        /// </summary>
        private readonly SelreVioData _dataLinearWeld;

        public CILinearWeldPlugin(SelreVioData data)
        {
            _dataLinearWeld = data;
        }

        /// <summary>
        /// Picks three points in order (start, end, label point), each with the view it was picked
        /// in. Any exception from the connection or a pick is swallowed, so the returned list may
        /// hold fewer than three entries.
        /// </summary>
        public override List<InputDefinition> DefineInput()
        {
            var inputs = new List<InputDefinition>();

            try
            {
                DrawingHandler drawingHandler = new DrawingHandler();

                if (drawingHandler.GetConnectionStatus())
                {
                    Picker picker = drawingHandler.GetPicker();
                    Point pickPoint;
                    ViewBase viewBase;
                    picker.PickPoint(string.Empty, out pickPoint, out viewBase);
                    // The view of this first pick is the one GetPointAndView later uses for all
                    // drawing.
                    InputDefinition pointFirstDefinition = InputDefinitionFactory.CreateInputDefinition(viewBase, pickPoint);
                    inputs.Add(pointFirstDefinition);

                    Point pickPoint2;
                    ViewBase viewBase2;
                    picker.PickPoint(string.Empty, out pickPoint2, out viewBase2);
                    InputDefinition pointSecondDefinition = InputDefinitionFactory.CreateInputDefinition(viewBase2, pickPoint2);
                    inputs.Add(pointSecondDefinition);

                    Point pickPoint3;
                    ViewBase viewBase3;
                    picker.PickPoint(string.Empty, out pickPoint3, out viewBase3);
                    InputDefinition pointThirdDefinition = InputDefinitionFactory.CreateInputDefinition(viewBase3, pickPoint3);
                    inputs.Add(pointThirdDefinition);
                }
            }
            catch (Exception)
            {
            }

            return inputs;
        }

        /// <summary>
        /// Returns false only when an exception escapes a step; a route that draws nothing still
        /// returns true.
        /// </summary>
        public override bool Run(List<InputDefinition> input)
        {
            try
            {
                // Defaults must run before the switch because WeldRoute itself may be reset here,
                // to 0, which lands in the default case.
                CheckAndAddDefaultValue();

                // Pitch method
                switch (_dataLinearWeld.WeldRoute)
                {
                    case 1:
                        Pitch1WeldSymbol(input);
                        break;
                    case 2:
                        break;
                    default:
                        break;

                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Pitch1WeldSymbol(List<InputDefinition> input)
        {
            View view;
            Point pointStart, pointEnd, pointDirection;
            if (!GetPointAndView(input, out view, out pointStart, out pointEnd, out pointDirection))
                return;

            // Lines no longer than SymbolSpace produce neither symbols nor text.
            if (Distance.PointToPoint(pointStart, pointEnd) <= _dataLinearWeld.SymbolSpace)
                return;

            LineSegment lineSegment = new LineSegment(pointStart, pointEnd);

            // Length of selected lineSegment
            double lineLength = Distance.PointToPoint(pointStart, pointEnd);

            // Vertical vector for symbol location
            Vector perpendVector = new Vector(){Z = 1} // Vertical vector to XY profile
                .Cross(lineSegment.GetDirectionVector()); // Vertical vector to line
            // Z × direction turns the line direction 90° counterclockwise in the XY plane, e.g.
            // direction (1,0,0) gives (0,1,0). Only its direction matters, because
            // CreateWeldSymbol uses this vector just to derive the symbol angle.
            perpendVector.Normalize(_dataLinearWeld.WeldSymbolSize * view.Attributes.Scale);

            // IsReversed 1 flips the symbols to the other side of the line; CreateWeldTextSymbols
            // flips the label the same way, keeping the two on one side.
            if (_dataLinearWeld.IsReversed == 1)
                perpendVector *= -1;

            // Step between symbols
            double symbolSpace = _dataLinearWeld.SymbolSpace * view.Attributes.Scale;

            // Number of whole steps that fit, e.g. length 105 and a scaled step of 20 (SymbolSpace
            // 2 at scale 10) give 5.
            int symbolCount = (int)Math.Floor(lineLength / symbolSpace);

            // Calculate location
            double remainder = Math.Round(lineLength - (symbolCount * symbolSpace), 1, MidpointRounding.AwayFromZero) / 2;
            // The leftover is halved so symbols sit centred on the line: 105 − 100 = 5 gives a
            // first offset of 2.5. An exact fit such as 100 leaves 0, so the first symbol starts
            // half a step in, at 10.
            if (remainder == 0)
                remainder = symbolSpace / 2;

            // Offset of the next symbol from the start point
            Vector offsetVector = new Vector(lineSegment.GetDirectionVector());
            // The vector keeps the line direction and its length tracks the current position's
            // distance from pointStart.
            offsetVector.Normalize(remainder);

            // Split changing weld symbols by space
            String[] patternTokens = _dataLinearWeld.Pattern.Split(' ');

            int counter = 0;
            // Visits positions until they reach the line length: with length 100 and step 20 these
            // are 10, 30, 50, 70 and 90; with length 105 they are 2.5 through 102.5, six in all.
            while (offsetVector.GetLength() < lineLength)
            {
                // Pattern tokens repeat cyclically over positions. A position whose token does not
                // match WeldSymbolToken is skipped but still advances, leaving a gap. A null
                // Pattern throws at the Split above and Run returns false.
                int patternIndex = counter % patternTokens.Length;
                if (patternTokens[patternIndex] == PluginStrings.WeldSymbolToken)
                    CreateWeldSymbol(view, pointStart + offsetVector, perpendVector);
                // Extending the length by one step moves to the next position along the unchanged
                // direction.
                offsetVector.Normalize(offsetVector.GetLength() + symbolSpace);
                ++counter;
            }

            // The label is placed from the third pick, after all symbols are inserted.
            CreateWeldTextSymbols(view, lineSegment, pointDirection);
        }

        private void Pitch2WeldSymbol(List<InputDefinition> input)
        {

        }

        /// <summary>
        /// Inserts one symbol at a point on the line. Its rotation comes from the side vector, and
        /// its height is not multiplied by the view scale.
        /// </summary>
        private void CreateWeldSymbol(View view, Point startPoint, Vector perpendVector)
        {
            Vector weldSymbolDirection = new Vector() {X = 1};

            // Calculate angle for symbol by two Vectors
            double angle = weldSymbolDirection.GetAngleBetween(perpendVector) * 180 / Math.PI;
            Vector symbolYDirection = new Vector() {Y = 1};
            double secondAngle = symbolYDirection.GetAngleBetween(perpendVector) * 180 / Math.PI;
            // GetAngleBetween gives only 0–180°, so a negative Y side (angle to Y above 90) is
            // mirrored to 360 − angle to get a full turn. Subtracting 90 then maps the side
            // direction to the symbol's rotation. A line along X has side (0,1,0): 90 − 90 = 0. A
            // line along Y has side (−1,0,0): 180 − 90 = 90.
            angle = secondAngle <= 90 ? angle : 360 - angle;
            angle -= 90;

            // Weld symbol height in current update
            double symbolHeight = _dataLinearWeld.WeldSymbolSize * 10;
            
            Symbol symbol = new Symbol(view, startPoint, 
                new SymbolInfo(_dataLinearWeld.SymbolsFile, 
                     IsDefaultValue(_dataLinearWeld.SymbolIndex) ? 0 : _dataLinearWeld.SymbolIndex),
                new Symbol.SymbolAttributes()
                {
                    Angle = angle,
                    Height = symbolHeight,
                    Color = (DrawingColors)_dataLinearWeld.SymbolColor,
                });
            symbol.Insert();
        }

        /// <summary>
        /// Returns evenly spaced points from point3 along the segment direction, starting at the
        /// centring offset. A point is added only while the next one stays inside the length, e.g.
        /// length 100 and step 20 give 10, 30, 50, 70 and 90.
        /// </summary>
        private void CreateWeldSymbols(View view, LineSegment lineSegment, Point point3, out List<Point> groupPoints)
        {
            var dist = lineSegment.Length();
            var symbolSpace = _dataLinearWeld.SymbolSpace * view.Attributes.Scale;
            // 取得 Symbol 數量
            int number = (int)Math.Floor(dist / symbolSpace);
            // (取餘數) / 2
            var remainder = Math.Round(dist - (number * symbolSpace), 1, MidpointRounding.AwayFromZero) / 2;
            if (remainder == 0)
                remainder = symbolSpace / 2;
            // 給一個初始距離,當迴圈用的
            Vector vectorToPoint = new Vector(lineSegment.GetDirectionVector());

            vectorToPoint.Normalize(remainder);
            groupPoints = new List<Point>()
            {
                point3 + vectorToPoint
            };

            while (vectorToPoint.GetLength() + symbolSpace < dist)
            {
                vectorToPoint.Normalize(vectorToPoint.GetLength() + symbolSpace);
                groupPoints.Add(point3 + vectorToPoint);
            }
        }

        private void CreateEndWeldSymbols(View view, LineSegment lineSegment, Point point3, out List<Point> groupPoints)
        {
            var dist = lineSegment.Length();
            var symbolSpace = _dataLinearWeld.SymbolSpace * view.Attributes.Scale;
            // 取得 Symbol 數量
            int number = (int)Math.Floor(dist / symbolSpace) - 1;
            // (取餘數) / 2
            var remainder = Math.Round(dist - (number * symbolSpace), 1, MidpointRounding.AwayFromZero) / 2;
            if (remainder == 0)
                remainder = symbolSpace / 2;
            // 給一個初始距離,當迴圈用的
            Vector vectorToPoint = new Vector(lineSegment.GetDirectionVector());

            vectorToPoint.Normalize(remainder);
            groupPoints = new List<Point>()
            {
                point3 + vectorToPoint
            };

            while (vectorToPoint.GetLength() + symbolSpace < dist)
            {
                vectorToPoint.Normalize(vectorToPoint.GetLength() + symbolSpace);
                groupPoints.Add(point3 + vectorToPoint);
            }
        }

        // 產生指示線文字
        void CreateWeldTextSymbols(View view, LineSegment lineSegment, Point point3)
        {
            // CheckAndAddDefaultValue turns an unset TextContent into null, so an unset label ends
            // here.
            if (string.IsNullOrEmpty(_dataLinearWeld.TextContent))
                return;

            try
            {
                // 找出 Line 的方向向量...
                var vector = lineSegment.GetDirectionVector();

                if (_dataLinearWeld.IsReversed == 1)
                    vector *= -1;

                // 計算此向量與 X 正方向的夾角(角度)
                Vector xVector = new Vector() { X = 1 };
                // Example: direction (0,−1,0) is 90° from X and 180° from Y, so the next check
                // turns it into 270.
                double angle = (xVector.GetAngleBetween(vector) * (180 / Math.PI));

                // 判斷角度是否大於 Y 軸，小於則文字方向需旋轉 180 度
                Vector yVector = new Vector() { Y = 1 };
                if ((yVector.GetAngleBetween(vector) * (180 / Math.PI)) > 90)
                    angle = 360.0 - angle;

                // 找出 竿線(Line)與 焊接記號(WeldSymbol) 的切面向量... (彎彎的那條線)
                Vector zAxis = new Vector() { Z = 1 };
                var orthogonalVector = zAxis.Cross(vector);
                // 根據文字疊往最合適位置 Normalize
                orthogonalVector.Normalize((_dataLinearWeld.WeldSymbolSize + (_dataLinearWeld.FontSize / 2) + 1) * view.Attributes.Scale);

                // 找出焊接記號在根據 Line 上的投影
                var weldingPoint = Projection.PointToLine(point3, new Line(lineSegment));

                Text weldingText = new Text(view, weldingPoint + orthogonalVector, _dataLinearWeld.TextContent);
                weldingText.Attributes.Font = new FontAttributes()
                {
                    Name = _dataLinearWeld.FontName,
                    Height = _dataLinearWeld.FontSize,
                    Color = (DrawingColors)_dataLinearWeld.TextColor
                };

                weldingText.Attributes.Angle = angle;
                weldingText.Attributes.TransparentBackground = false;
                if (_dataLinearWeld.CreateTextFrame == 1)
                {
                    // The frame takes the text colour; otherwise no frame is drawn.
                    weldingText.Attributes.Frame.Type = FrameTypes.Rectangular;
                    weldingText.Attributes.Frame.Color = (DrawingColors)_dataLinearWeld.TextColor;
                }
                else
                    weldingText.Attributes.Frame.Type = FrameTypes.None;
                weldingText.Attributes.PreferredPlacing = PreferredPlacingTypes.PointPlacingType();
                weldingText.Insert();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the view from the first input and the three points from inputs 0, 1 and 2. An
        /// empty list returns false at once. A shorter list makes the indexer throw, which the
        /// catch also turns into false.
        /// </summary>
        private bool GetPointAndView(List<InputDefinition> input, out View view, out Point pointStart, out Point pointEnd, out Point pointDirection)
        {
            view = null;
            pointStart = null;
            pointEnd = null;
            pointDirection = null;
            if (input.Count <= 0)
                return false;

            try
            {
                // 取得類型為 Drawing.Point 及 Drawing.View 的值
                view = InputDefinitionFactory.GetView(input[0]) as View;
                pointStart = InputDefinitionFactory.GetPoint(input[0]);
                pointEnd = InputDefinitionFactory.GetPoint(input[1]);
                pointDirection = InputDefinitionFactory.GetPoint(input[2]);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Each field that IsDefaultValue reports as unset gets a fallback value. Pattern,
        /// SymbolsFile, IsReversed and CreateTextFrame are left as they are, and SymbolIndex is
        /// handled where it is used.
        /// </summary>
        private void CheckAndAddDefaultValue()
        {
            if (IsDefaultValue(_dataLinearWeld.FontName))
                _dataLinearWeld.FontName = PluginStrings.DefaultFontName;
            if (IsDefaultValue(_dataLinearWeld.FontSize))
                _dataLinearWeld.FontSize = 3.5;
            if (IsDefaultValue(_dataLinearWeld.TextContent))
                _dataLinearWeld.TextContent = null;
            if (IsDefaultValue(_dataLinearWeld.TextColor))
                _dataLinearWeld.TextColor = 0;
            if (IsDefaultValue(_dataLinearWeld.TextLineSpacing))
                _dataLinearWeld.TextLineSpacing = 0;
            if (IsDefaultValue(_dataLinearWeld.LineColor))
                _dataLinearWeld.LineColor = 0;
            if (IsDefaultValue(_dataLinearWeld.WeldRoute))
                _dataLinearWeld.WeldRoute = 0; // Single
            if (IsDefaultValue(_dataLinearWeld.WeldType))
                _dataLinearWeld.WeldType = 1301; // Fillet
            if (IsDefaultValue(_dataLinearWeld.WeldSymbolSize))
                _dataLinearWeld.WeldSymbolSize = 2.0;
            if (IsDefaultValue(_dataLinearWeld.SymbolSpace))
                _dataLinearWeld.SymbolSpace = 2.0;
            if (IsDefaultValue(_dataLinearWeld.SymbolColor))
                _dataLinearWeld.SymbolColor = 0; // Black
        }

        /// <summary>
        /// Plugin settings, each field bound by its StructuresField name. IsReversed and
        /// CreateTextFrame act as flags that are on only when equal to 1, and WeldRoute selects the
        /// branch in Run.
        /// </summary>
        public class SelreVioData
        {
            [StructuresField("WeldRoute")]
            public int WeldRoute;
            [StructuresField("WeldType")]
            public int WeldType;
            [StructuresField("Pattern")]
            public string Pattern;
            [StructuresField("SymbolsFile")]
            public string SymbolsFile;
            [StructuresField("SymbolIndex")]
            public int SymbolIndex;
            [StructuresField("WeldSymbolSize")]
            public double WeldSymbolSize;
            [StructuresField("SymbolSpace")]
            public double SymbolSpace;
            [StructuresField("SymbolColor")]
            public int SymbolColor;
            [StructuresField("TextContent")]
            public string TextContent;
            [StructuresField("TextColor")]
            public int TextColor;
            [StructuresField("TextLineSpacing")]
            public double TextLineSpacing;
            [StructuresField("CreateTextFrame")]
            public int CreateTextFrame;
            [StructuresField("FontName")]
            public string FontName;
            [StructuresField("FontSize")]
            public double FontSize;
            [StructuresField("LineColor")]
            public int LineColor;
            [StructuresField("IsReversed")]
            public int IsReversed;
            [StructuresField("CreationTime")]
            public int CreationTime;
            [StructuresField("WeldTextIdentifier")]
            public int WeldTextIdentifier;
        }
    }
}
