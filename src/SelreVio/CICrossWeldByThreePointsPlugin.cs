/*
 * Draws a weld mark at a corner defined by three picked points. DefineInput picks an origin and
 * two further points. Run turns the directions from the origin to each into vectors of the scaled
 * weld-symbol length. DrawCrossWeld in CICrossWeldPluginBase then draws either a filled triangle
 * or a cross from them.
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
    [Plugin("CIP8126")]
    [PluginUserInterface("SelreVio.SelreVioWindow")]
    [UpdateMode(DrawingPluginBase.UpdateMode.DRAWING_OPENED)]
    public class CICrossWeldByThreePointsPlugin : CICrossWeldPluginBase
    {
        /// <summary>
        /// SelreVioData resolves to the nested type inherited from CICrossWeldPluginBase;
        /// pluginData must be set here because ApplyDefaults and DrawCrossWeld read it.
        /// </summary>
        public CICrossWeldByThreePointsPlugin(SelreVioData data) => pluginData = data;

        /// <summary>
        /// Picks in order the origin, a point along the first leg and a point along the second leg.
        /// A swallowed exception leaves a shorter list, which ParseInput rejects.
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
                    picker.PickPoint(string.Empty, out Point tp, out var view3);
                    var item3 = InputDefinitionFactory.CreateInputDefinition(view3, tp);
                    list.Add(item3);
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
                if (ParseInput(input, out var view, out var originPoint, out var mainPoint, out var otherPoint))
                {
                    // WeldSymbolSize 2 at scale 20 gives width 40. With origin (0,0), main (100,0)
                    // and other (0,300), mainV becomes (40,0) and otherV (0,40), whatever the
                    // picked distances.
                    var width = pluginData.WeldSymbolSize * view.Attributes.Scale;
                    var mainV = new Vector(mainPoint - originPoint);
                    mainV.Normalize(width);
                    var otherV = new Vector(otherPoint - originPoint);
                    otherV.Normalize(width);
                    DrawCrossWeld(view, originPoint, width, mainV, otherV);
                }
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// value[0] supplies both the view and the origin; value[1] and value[2] supply the leg
        /// points.
        /// </summary>
        private bool ParseInput(List<DrawingPluginBase.InputDefinition> value, out View drawingView, out Point originPoint, out Point mainPoint, out Point otherPoint)
        {
            drawingView = null;
            originPoint = null;
            mainPoint = null;
            otherPoint = null;
            if (value.Count > 0)
            {
                try {
                    drawingView = InputDefinitionFactory.GetView(value[0]) as View;
                    originPoint = InputDefinitionFactory.GetPoint(value[0]);
                    mainPoint = InputDefinitionFactory.GetPoint(value[1]);
                    otherPoint = InputDefinitionFactory.GetPoint(value[2]);
                    return true;
                }
                catch (Exception){ return false; }
            }
            else 
                return false;
        }
    }
}
