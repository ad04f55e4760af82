// Stand-in for the CAD program's Open API (Tekla.Structures.Model): the model answers from the
// objects that the host side holds.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Tekla.Structures.Model
{
    public class Model
    {
        /// <summary>
        /// The model's objects by ID, filled by the host side.
        /// </summary>
        public static readonly Dictionary<int, ModelObject> Objects = new Dictionary<int, ModelObject>();

        public ModelObject SelectModelObject(Identifier identifier) =>
            Objects.TryGetValue(identifier.ID, out var modelObject) ? modelObject : null;
    }

    public abstract class ModelObject
    {
        public Identifier Identifier = new Identifier();
        public Dictionary<string, object> ReportProperties = new Dictionary<string, object>();
        public Dictionary<string, object> UserProperties = new Dictionary<string, object>();

        public bool GetReportProperty(string name, ref string value) => Get(ReportProperties, name, ref value);

        public bool GetReportProperty(string name, ref double value)
        {
            if (!ReportProperties.TryGetValue(name, out var found))
                return false;
            value = Convert.ToDouble(found, CultureInfo.InvariantCulture);
            return true;
        }

        public bool GetUserProperty(string name, ref string value) => Get(UserProperties, name, ref value);

        private static bool Get(Dictionary<string, object> properties, string name, ref string value)
        {
            if (!properties.TryGetValue(name, out var found))
                return false;
            value = Convert.ToString(found, CultureInfo.InvariantCulture);
            return true;
        }
    }

    public class Material
    {
        public string MaterialString;
    }

    public class NumberingSeries
    {
        public string Prefix;
    }

    public class Part : ModelObject
    {
        public string Name;
        public Material Material = new Material();
        public NumberingSeries PartNumber = new NumberingSeries();
        public List<ModelObject> Bolts = new List<ModelObject>();
        public Assembly Assembly;

        public IEnumerator<ModelObject> GetBolts() => Bolts.GetEnumerator();

        /// <summary>
        /// Returns whatever the Assembly field holds, so it can be null here, whereas in the Open
        /// API every part belongs to an assembly.
        /// </summary>
        public Assembly GetAssembly() => Assembly;
    }

    public class BoltArray : ModelObject
    {
        public double BoltSize;
        public double Tolerance;
    }

    public class Assembly : ModelObject
    {
        public string Name;
        public NumberingSeries AssemblyNumber = new NumberingSeries();
        public ModelObject MainPart;

        public ModelObject GetMainPart() => MainPart;
    }
}
