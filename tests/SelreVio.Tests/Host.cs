using System.Linq;
using Newtonsoft.Json.Linq;
using Tekla.Structures.Drawing;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Plugins;
using Xunit;

// The host stand-in keeps its model, picks and drawn objects in static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelreVio.Tests
{
    /// <summary>
    /// Runs a session as the host stand-in does: data with unset fields, picks queued, DefineInput,
    /// then Run.
    /// </summary>
    internal static class Host
    {
        internal static DrawingPluginBase Start(string session) =>
            TeklaStructures.Program.Start(typeof(PluginStrings).Assembly, JObject.Parse(session));

        internal static bool Run(string session)
        {
            var plugin = Start(session);
            return plugin.Run(plugin.DefineInput());
        }

        internal static T[] Drawn<T>() => DrawingObject.Recorded.OfType<T>().ToArray();

        internal static void AssertPoint(double x, double y, Point point)
        {
            Assert.Equal(x, point.X, 3);
            Assert.Equal(y, point.Y, 3);
        }
    }
}
