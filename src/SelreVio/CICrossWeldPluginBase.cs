/*
 * Shared drawing code for the weld-mark plugins. Derived classes set pluginData in their
 * constructors, call ApplyDefaults, then pass an origin and two leg vectors to DrawCrossWeld.
 * DrawCrossWeld draws two crossed lines when IsSiteWeld is 1 and a solid-filled triangle
 * otherwise.
 */
using Tekla.Structures.Drawing;
using Tekla.Structures.Drawing.Tools;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Plugins;
using Line = Tekla.Structures.Drawing.Line;

namespace SelreVio
{
    public abstract class CICrossWeldPluginBase : SelreVioBase
    {
        private protected SelreVioData pluginData;

        /// <summary>
        /// Fills settings that IsDefaultValue reports as unset; it must run before DrawCrossWeld
        /// reads them.
        /// </summary>
        private protected void ApplyDefaults()
        {
            if (IsDefaultValue(pluginData.IsSiteWeld)) pluginData.IsSiteWeld = 0;
            if (IsDefaultValue(pluginData.WeldSymbolSize)) pluginData.WeldSymbolSize = 2;
            if (IsDefaultValue(pluginData.WeldColor)) pluginData.WeldColor = 0;
        }

        private protected void DrawCrossWeld(View view, Point originPoint, double width, Vector v1, Vector v2)
        {
            if (pluginData.IsSiteWeld == 1)
            {
                // The cross centre c lies width along the bisector of v1 and v2; with v1 (40,0)
                // and v2 (0,40), c is origin + (28.3,28.3).
                var p1 = v1 + v2;
                var v = new Vector(p1);
                v.Normalize(width);
                var c = originPoint + v;
                // diagLength is width/√2, about 28.3 for width 40, and DrawLine spans it both
                // ways, so each arm is about 56.6 long.
                var diagLength = System.Math.Sqrt(System.Math.Pow(width / 2, 2) * 2);
                var diag1 = new Vector(v);
                diag1.Normalize(diagLength);
                DrawLine(diag1, view, c);
                // diag2 is diag1 turned 90 degrees in the XY plane, so the two arms cross at right
                // angles at c.
                var diag2 = new Vector(new Point(0, 0, 1)).Cross(diag1);
                diag2.Normalize(diagLength);
                DrawLine(diag2, view, c);
            }
            else
            {
                // The triangle's corners are the origin and the two leg tips; the outline, hatch
                // and hatch background all use WeldColor.
                var polygon = new Polygon(view, new PointList { originPoint, originPoint + v1, originPoint + v2 })
                {
                    Attributes = {Line = { Type = LineTypes.SolidLine, Color = (DrawingColors)pluginData.WeldColor }, Hatch = { Name = PluginStrings.Solid, BackgroundColor = (DrawingHatchColors)pluginData.WeldColor, Color = (DrawingHatchColors)pluginData.WeldColor, DrawBackgroundColor = true }
                    }
                };
                polygon.Insert();
            }
        }

        private void DrawLine(Vector shift, View view, Point point)
        { 
            var l = new Line(view, point - shift, point + shift)
            {
                Attributes =
                {
                    Line =
                    {
                        Type = LineTypes.SolidLine,
                        Color = (DrawingColors)pluginData.WeldColor
                    }
                }
            };
            l.Insert();
        }

        /// <summary>
        /// Bound to the dialog by StructuresField name; this is the type the derived plugins'
        /// constructors receive.
        /// </summary>
        public class SelreVioData
        {
            [StructuresField("IsSiteWeld")] public int IsSiteWeld;
            [StructuresField("WeldSymbolSize")] public double WeldSymbolSize;
            [StructuresField("WeldColor")] public int WeldColor;
            [StructuresField("CreationTime")] public int CreationTime;
        }
    }
}
