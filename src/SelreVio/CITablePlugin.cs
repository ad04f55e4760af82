/*
 * Reads JSON text left in a shared memory-mapped buffer and parses it when the plugin runs.
 * DefineInput collects one picked point. Run opens the existing buffer named by
 * PluginStrings.M_buffer_out, reads and clears it through TryReadBuffer, and passes any text it
 * finds to CreatePlansetForJson.
 */
#nullable disable
using System;
using Support;
using Newtonsoft.Json.Linq;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using Newtonsoft.Json;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Drawing.UI;
using Tekla.Structures.Drawing.Tools;
using Tekla.Structures.Drawing;

namespace SelreVio
{
    [Plugin("CIP1631")]
    [UpdateMode(DrawingPluginBase.UpdateMode.INPUT_CHANGED)]
    [PluginUserInterface("SelreVio.SelreVioWindow")]
    public class CITablePlugin : SelreVioBase
    {
        private const string _in = "CI_BUFFER_IN";
        private const string _out = "CI_BUFFER_OUT";
        private readonly SelreVioData _data;

        public class SelreVioData
        {
            [StructuresField("TableID")]
            public string TableID;
            [StructuresField("CreationTime")]
            public int CreationTime;
        }

        public CITablePlugin(SelreVioData data)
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

                    // A single pick is requested; exceptions are swallowed, so the list can be
                    // empty.
                    picker.PickPoint(string.Empty, out var picked_point, out var inputViewBase);
                    var input = InputDefinitionFactory.CreateInputDefinition(inputViewBase, picked_point);
                    inputList.Add(input);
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
                string jsonData = string.Empty;

                // OpenExisting throws when no mapping of that name exists, and the catch turns
                // that into false.
                using (var mmf = MemoryMappedFile.OpenExisting(PluginStrings.M_buffer_out))
                using (var accessor = mmf.CreateViewAccessor())
                {
                    // Reading also zeroes the buffer, so a second run finds nothing and returns
                    // false until new data is written.
                    accessor.TryReadBuffer(out jsonData);
                }

                if (!string.IsNullOrEmpty(jsonData))
                {
                    CreatePlansetForJson(jsonData);
                    return true;
                }
                else return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Takes the view and point from the first entry only; an empty list or a failing lookup
        /// returns false with every output left null.
        /// </summary>
        private bool GetDrawingParameters(List<InputDefinition> input, out View dr_view, out Point startPoint)
        {
            dr_view = null;
            startPoint = null;

            if (input.Count > 0)
            {
                try
                {
                    dr_view = InputDefinitionFactory.GetView(input[0]) as View;
                    startPoint = InputDefinitionFactory.GetPoint(input[0]);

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
        private void CreatePlansetForJson(string jsonData)
        {
            // Invalid JSON throws back to Run, which returns false; valid JSON whose root is not
            // an object yields null from the as cast.
            var sectionList = JsonConvert.DeserializeObject(jsonData) as JObject;
        }
    }
}
