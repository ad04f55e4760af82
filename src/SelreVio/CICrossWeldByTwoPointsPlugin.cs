/*
 * Draws a weld mark from two picks: an origin and a point that fixes one direction. Run scales
 * that direction to the weld-symbol width and takes the second direction as its 90-degree turn in
 * the XY plane. It passes both to CICrossWeldPluginBase.DrawCrossWeld, giving the same result as
 * the three-point variant picked with a right-angle corner.
 */
using System;
using System.Collections.Generic;
using Tekla.Structures.Drawing;
using Tekla.Structures.Drawing.Tools;
using Tekla.Structures.Drawing.UI;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Plugins;

namespace SelreVio
{
    [Plugin("CIP8125")]
    [PluginUserInterface("SelreVio.SelreVioWindow")]
    [UpdateMode(DrawingPluginBase.UpdateMode.DRAWING_OPENED)]
    public class CICrossWeldByTwoPointsPlugin : CICrossWeldPluginBase
    {
        public CICrossWeldByTwoPointsPlugin(SelreVioData data) => pluginData = data;

        /// <summary>
        /// Picks the origin, then the direction point; a swallowed exception leaves fewer than two
        /// entries, and ParseInput then returns false.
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
            catch (Exception) { }
            return list;
        }

        public override bool Run(List<DrawingPluginBase.InputDefinition> input)
        {
            try
            {
                ApplyDefaults();
                if (ParseInput(input, out var view, out var originPoint, out var endPoint))
                {
                    var width = pluginData.WeldSymbolSize * view.Attributes.Scale;
                    var mainV = new Vector(endPoint - originPoint);
                    mainV.Normalize(width);
                    // The Z axis crossed with mainV = (x, y, 0) gives (-y, x, 0): mainV turned 90
                    // degrees counter-clockwise at the same length, so (40,0,0) yields (0,40,0).
                    // This holds when both picks share Z.
                    var z = new Vector(new Point(0, 0, 1));
                    var otherV = z.Cross(mainV);
                    DrawCrossWeld(view, originPoint, width, mainV, otherV);
                }
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// The view and the origin both come from the first input; the second supplies only the
        /// direction point.
        /// </summary>
        private bool ParseInput(List<DrawingPluginBase.InputDefinition> value, out View drawingView, out Point originPoint, out Point endPoint)
        {
            drawingView = null;
            originPoint = null;
            endPoint = null;
            if (value.Count > 0)
            {
                try
                {
                    drawingView = InputDefinitionFactory.GetView(value[0]) as View;
                    originPoint = InputDefinitionFactory.GetPoint(value[0]);
                    endPoint = InputDefinitionFactory.GetPoint(value[1]);
                    return true;
                }
                catch (Exception) { return false; }
            }
            else
                return false;
        }
    }
}
