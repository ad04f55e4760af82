// Stand-in for the CAD program that hosts the plug-ins: it runs one [Plugin] class by its name
// from a session file, as the CAD program does, and prints what the run drew.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using Tekla.Structures.Drawing;
using Tekla.Structures.Drawing.UI;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Assembly = System.Reflection.Assembly;
using DrawingModelObject = Tekla.Structures.Drawing.ModelObject;
using ModelAssembly = Tekla.Structures.Model.Assembly;
using ModelObject = Tekla.Structures.Model.ModelObject;
using Part = Tekla.Structures.Model.Part;

namespace TeklaStructures
{
    public static class Program
    {
        // At least the byte count that MappedViewExtensions reads and clears.
        private const int BufferSize = 1 << 21;
        private static MemoryMappedFile _buffer;

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: TeklaStructures.exe <plug-in dll> <session.json>");
                return 2;
            }
            var plugin = Start(Assembly.LoadFrom(args[0]), JObject.Parse(File.ReadAllText(args[1])));
            ShowDialog(plugin.GetType());
            Console.WriteLine("Run returned " + plugin.Run(plugin.DefineInput()));
            foreach (var drawn in DrawingObject.Recorded)
                Console.WriteLine(drawn);
            return 0;
        }

        /// <summary>
        /// Sets up what the session holds (the model, a view of it, the picks, the shared buffer)
        /// and creates the plug-in named there with its data.
        /// </summary>
        public static DrawingPluginBase Start(Assembly plugins, JObject session)
        {
            DrawingObject.Recorded.Clear();
            Picker.Queued.Clear();
            var name = (string)session["plugin"];
            var type = plugins.GetTypes().SingleOrDefault(t => t.GetCustomAttribute<PluginAttribute>()?.Name == name)
                ?? throw new ArgumentException("No plug-in is named " + name);

            var view = new View { Attributes = { Scale = (double?)session["scale"] ?? 1 } };
            LoadModel(session["parts"] ?? new JArray(), view);
            foreach (var pick in session["picks"] ?? new JArray())
            {
                var picked = pick["point"] is JArray p
                    ? new Point((double)p[0], (double)p[1])
                    : (object)view.ModelObjects.Single(o => o.ModelIdentifier.ID == (int)pick["part"]);
                Picker.Queued.Enqueue((picked, view));
            }

            if (session["buffer"] != null)
                WriteBuffer(plugins, (string)session["buffer"]);

            var dataType = type.GetConstructors().Single().GetParameters().Single().ParameterType;
            var data = Activator.CreateInstance(dataType);
            foreach (var field in dataType.GetFields())
            {
                var attribute = field.GetCustomAttribute<StructuresFieldAttribute>();
                if (attribute == null)
                    continue;
                // A field with no stored value keeps the value that IsDefaultValue recognises.
                var given = session["attributes"]?[attribute.AttributeName];
                field.SetValue(data, given != null ? given.ToObject(field.FieldType)
                    : field.FieldType == typeof(string) ? "" : Convert.ChangeType(int.MinValue, field.FieldType));
            }
            return (DrawingPluginBase)Activator.CreateInstance(type, data);
        }

        /// <summary>
        /// Opens the dialog that the plug-in names, and returns when it is closed.
        /// </summary>
        public static void ShowDialog(Type pluginType)
        {
            var ui = pluginType.GetCustomAttribute<PluginUserInterfaceAttribute>();
            if (ui == null)
                return;
            using (var dialog = (System.Windows.Forms.Form)Activator.CreateInstance(pluginType.Assembly.GetType(ui.Description, true)))
                dialog.ShowDialog();
        }

        private static void LoadModel(JToken parts, View view)
        {
            Model.Objects.Clear();
            var mainParts = new List<(ModelAssembly Assembly, int MainPart)>();
            foreach (var p in parts)
            {
                var part = new Part { Name = (string)p["name"], Material = { MaterialString = (string)p["material"] }, PartNumber = { Prefix = (string)p["prefix"] } };
                Hold(part, p, view, new Tekla.Structures.Drawing.Part(part.Identifier));
                foreach (var b in p["bolts"] ?? new JArray())
                {
                    var bolt = new BoltArray { BoltSize = (double)b["size"], Tolerance = (double)b["tolerance"] };
                    Hold(bolt, b, view, new DrawingModelObject(bolt.Identifier));
                    part.Bolts.Add(bolt);
                }
                if (p["assembly"] is JObject a)
                {
                    part.Assembly = new ModelAssembly { Name = (string)a["name"], AssemblyNumber = { Prefix = (string)a["prefix"] } };
                    Hold(part.Assembly, a, null, null);
                    mainParts.Add((part.Assembly, (int)a["mainPart"]));
                }
            }
            foreach (var (assembly, mainPart) in mainParts)
                assembly.MainPart = Model.Objects[mainPart];
        }

        // Puts the object in the model under its ID, with its properties, and its drawing object
        // in the view.
        private static void Hold(ModelObject modelObject, JToken json, View view, DrawingModelObject drawingObject)
        {
            modelObject.Identifier.ID = (int)json["id"];
            modelObject.ReportProperties = json["report"]?.ToObject<Dictionary<string, object>>() ?? modelObject.ReportProperties;
            modelObject.UserProperties = json["user"]?.ToObject<Dictionary<string, object>>() ?? modelObject.UserProperties;
            Model.Objects[modelObject.Identifier.ID] = modelObject;
            if (drawingObject != null)
                view.ModelObjects.Add(drawingObject);
        }

        // Plays the other program: creates the shared buffer that the plug-in reads and writes the
        // text into it. Under Mono a named map is seen only in the process that made it.
        private static void WriteBuffer(Assembly plugins, string text)
        {
            var name = (string)plugins.GetType("SelreVio.PluginStrings", true)
                .GetField("M_buffer_out", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
            _buffer?.Dispose();
            _buffer = MemoryMappedFile.CreateNew(name, BufferSize);
            using (var accessor = _buffer.CreateViewAccessor())
            {
                var bytes = Encoding.Default.GetBytes(text);
                accessor.WriteArray(0, bytes, 0, bytes.Length);
            }
        }
    }
}
