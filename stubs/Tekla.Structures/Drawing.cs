// Stand-in for the CAD program's Open API (Tekla.Structures.Drawing, .UI and .Tools): drawing
// objects are recorded as they are inserted, picks come from a queue that the host side fills.
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Drawing.UI;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Plugins;
using static System.FormattableString;

namespace Tekla.Structures.Drawing
{
    /// <summary>
    /// Holds only the values the plug-ins use, as do FrameTypes, ArrowheadPositions and
    /// ArrowheadTypes, whereas the Open API enums define more, such as dashed line types.
    /// </summary>
    public enum LineTypes { SolidLine }

    // The plug-ins pass colour numbers, so no colour is named.
    public enum DrawingColors { }

    public enum DrawingHatchColors { }

    public enum FrameTypes { None, Rectangular }

    public enum ArrowheadPositions { End, Start }

    public enum ArrowheadTypes { NoHead, ClosedDot, THorizontalArrow }

    public class DrawingHandler
    {
        /// <summary>
        /// Always true in this stub, even with no drawing open, whereas the Open API reports
        /// whether a connection to a running Tekla Structures has been made.
        /// </summary>
        public bool GetConnectionStatus() => true;

        public Picker GetPicker() => new Picker();
    }

    public abstract class DrawingObject
    {
        /// <summary>
        /// Every object inserted and every view modified, in order, so the host can print what a
        /// run drew.
        /// </summary>
        public static readonly List<DrawingObject> Recorded = new List<DrawingObject>();

        /// <summary>
        /// Only adds the object to Recorded and always returns true, whereas the Open API places
        /// the object in the drawing and returns false when that fails.
        /// </summary>
        public bool Insert()
        {
            Recorded.Add(this);
            return true;
        }
    }

    public class ViewBase : DrawingObject
    {
    }

    public class View : ViewBase
    {
        public ViewAttributes Attributes = new ViewAttributes();
        /// <summary>
        /// The drawing objects of the model objects that the view shows, filled by the host side.
        /// </summary>
        public List<ModelObject> ModelObjects = new List<ModelObject>();

        /// <summary>
        /// Records the view and always returns true without changing anything, whereas the Open API
        /// writes the view's changed attributes, such as its scale, back to the drawing.
        /// </summary>
        public bool Modify()
        {
            Recorded.Add(this);
            return true;
        }

        public IEnumerator<DrawingObject> GetModelObjects(Identifier identifier) =>
            ModelObjects.Where(o => o.ModelIdentifier.ID == identifier.ID).GetEnumerator();

        public override string ToString() => Invariant($"Modify view, scale {Attributes.Scale}");

        public class ViewAttributes
        {
            public double Scale = 1;
        }
    }

    public class ModelObject : DrawingObject
    {
        public Identifier ModelIdentifier;

        public ModelObject(Identifier modelIdentifier) => ModelIdentifier = modelIdentifier;
    }

    public class Part : ModelObject
    {
        public Part(Identifier modelIdentifier) : base(modelIdentifier) { }
    }

    public class PointList : List<Point>
    {
    }

    public class PointPlacing
    {
    }

    public class PreferredPlacingTypes
    {
        public static PreferredPlacingTypes PointPlacingType() => new PreferredPlacingTypes();
    }

    public class LineTypeAttributes
    {
        public LineTypes Type;
        public DrawingColors Color;
    }

    public class HatchAttributes
    {
        public string Name;
        public DrawingHatchColors Color, BackgroundColor;
        public bool DrawBackgroundColor;
    }

    public class ArrowheadAttributes
    {
        public ArrowheadPositions ArrowPosition;
        public ArrowheadTypes Head;
        public double Width, Height;
    }

    /// <summary>
    /// The attributes of lines, polygons and circles; each reads the parts that it has.
    /// </summary>
    public class GraphicAttributes
    {
        public LineTypeAttributes Line = new LineTypeAttributes();
        public HatchAttributes Hatch = new HatchAttributes();
        public ArrowheadAttributes Arrowhead = new ArrowheadAttributes();
    }

    public class Frame
    {
        public FrameTypes Type;
        public DrawingColors Color;
    }

    public class Line : DrawingObject
    {
        public Point StartPoint, EndPoint;
        public GraphicAttributes Attributes = new GraphicAttributes();

        /// <summary>
        /// The view argument is ignored here, as it is in the Polygon, Circle, Text and Symbol
        /// constructors, whereas the Open API creates each of these objects in that view.
        /// </summary>
        public Line(ViewBase view, Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public override string ToString()
        {
            var a = Attributes;
            return Invariant($"Line {StartPoint} -> {EndPoint}, {a.Line.Type} colour {a.Line.Color}, arrowhead {a.Arrowhead.Head} {a.Arrowhead.Width} x {a.Arrowhead.Height} at {a.Arrowhead.ArrowPosition}");
        }
    }

    public class Polygon : DrawingObject
    {
        public PointList Points;
        public GraphicAttributes Attributes = new GraphicAttributes();
        public List<double> Bulges = new List<double>();

        public Polygon(ViewBase view, PointList points) => Points = points;

        public override string ToString()
        {
            var a = Attributes;
            return Invariant($"Polygon {string.Join(" ", Points)}, {a.Line.Type} colour {a.Line.Color}, hatch {a.Hatch.Name} colour {a.Hatch.Color} background {a.Hatch.BackgroundColor} drawn {a.Hatch.DrawBackgroundColor}, bulges [{string.Join(" ", Bulges.Select(b => b.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)))}]");
        }
    }

    public class Circle : DrawingObject
    {
        public Point CenterPoint;
        public double Radius;
        public GraphicAttributes Attributes = new GraphicAttributes();

        public Circle(ViewBase view, Point centerPoint, double radius)
        {
            CenterPoint = centerPoint;
            Radius = radius;
        }

        public override string ToString() => Invariant($"Circle centre {CenterPoint} radius {Radius:0.###}, colour {Attributes.Line.Color}");
    }

    public class FontAttributes
    {
        public string Name;
        public double Height;
        public DrawingColors Color;
        public bool Italic, Bold;

        public FontAttributes() { }

        public FontAttributes(DrawingColors color, double height, string name, bool italic, bool bold)
        {
            Color = color;
            Height = height;
            Name = name;
            Italic = italic;
            Bold = bold;
        }

        public override string ToString() => Invariant($"{Name} {Height} colour {Color}{(Bold ? " bold" : "")}{(Italic ? " italic" : "")}");
    }

    public class Text : DrawingObject
    {
        public string TextString;
        public Point InsertionPoint;
        public PointPlacing Placing;
        public TextAttributes Attributes = new TextAttributes();

        public Text(ViewBase view, Point insertionPoint, string textString)
        {
            InsertionPoint = insertionPoint;
            TextString = textString;
        }

        public override string ToString()
        {
            var a = Attributes;
            return Invariant($"Text \"{TextString}\" at {InsertionPoint}, angle {a.Angle:0.###}, font {a.Font}, frame {a.Frame.Type} colour {a.Frame.Color}, transparent {a.TransparentBackground}");
        }

        public class TextAttributes
        {
            public FontAttributes Font = new FontAttributes();
            public double Angle;
            public bool TransparentBackground = true;
            public Frame Frame = new Frame();
            public PreferredPlacingTypes PreferredPlacing;
        }
    }

    public class SymbolInfo
    {
        public string SymbolFile;
        public int SymbolIndex;

        public SymbolInfo(string symbolFile, int symbolIndex)
        {
            SymbolFile = symbolFile;
            SymbolIndex = symbolIndex;
        }

        public override string ToString() => $"{SymbolFile}@{SymbolIndex}";
    }

    public class Symbol : DrawingObject
    {
        public Point InsertionPoint;
        public SymbolInfo SymbolInfo;
        public SymbolAttributes Attributes;

        public Symbol(ViewBase view, Point insertionPoint, SymbolInfo symbolInfo, SymbolAttributes attributes)
        {
            InsertionPoint = insertionPoint;
            SymbolInfo = symbolInfo;
            Attributes = attributes;
        }

        public override string ToString() => Invariant($"Symbol {SymbolInfo} at {InsertionPoint}, angle {Attributes.Angle:0.###}, height {Attributes.Height}, colour {Attributes.Color}");

        public class SymbolAttributes
        {
            public double Angle, Height;
            public DrawingColors Color;
        }
    }

    public class Mark : DrawingObject
    {
        public ModelObject ModelObject;
        public Point InsertionPoint;
        public PointPlacing Placing;
        public MarkAttributes Attributes = new MarkAttributes();

        public Mark(ModelObject modelObject) => ModelObject = modelObject;

        public override string ToString() => $"Mark on object {ModelObject?.ModelIdentifier.ID} at {InsertionPoint}, frame {Attributes.Frame.Type}, transparent {Attributes.TransparentBackground}: {string.Join(", ", Attributes.Content)}";

        public class MarkAttributes
        {
            public Frame Frame = new Frame();
            public List<object> Content = new List<object>();
            public bool TransparentBackground = true;
        }
    }

    public class TextElement
    {
        public string Value;
        public FontAttributes Font;

        public TextElement(string value) => Value = value;

        public override string ToString() => $"text \"{Value}\"";
    }

    public class UserDefinedElement
    {
        public string Name;
        public FontAttributes Font;

        public UserDefinedElement(string name) => Name = name;

        public override string ToString() => $"attribute {Name}";
    }

    public class SymbolElement
    {
        public SymbolInfo SymbolInfo;
        public DrawingColors Color;
        public double Height;

        public SymbolElement(SymbolInfo symbolInfo, DrawingColors color, double height)
        {
            SymbolInfo = symbolInfo;
            Color = color;
            Height = height;
        }

        public override string ToString() => Invariant($"symbol {SymbolInfo} colour {Color} height {Height}");
    }

    public class SpaceElement
    {
        public override string ToString() => "space";
    }

    public class PropertyElement
    {
        public PropertyElementType Type;
        public FontAttributes Font;

        public PropertyElement(PropertyElementType type) => Type = type;

        public override string ToString() => $"property {Type}";

        public class PropertyElementType
        {
            private readonly string _name;

            private PropertyElementType(string name) => _name = name;

            public override string ToString() => _name;

            public static class PartMarkPropertyElementTypes
            {
                public static PropertyElementType Material() => new PropertyElementType("Material");
            }

            public static class BoltMarkPropertyElementTypes
            {
                public static PropertyElementType HoleDiameter() => new PropertyElementType("HoleDiameter");
            }
        }
    }
}

namespace Tekla.Structures.Drawing.UI
{
    public class Picker
    {
        /// <summary>
        /// The picks that the host side queued, handed out in order: each a Point or a
        /// DrawingObject, with the view it was made in.
        /// </summary>
        public static readonly Queue<(object Pick, ViewBase View)> Queued = new Queue<(object, ViewBase)>();

        /// <summary>
        /// The prompt is ignored and the next queued pick is returned at once, whereas the Open API
        /// shows the prompt and waits for the user to pick.
        /// </summary>
        public void PickPoint(string prompt, out Point point, out ViewBase view)
        {
            var next = Next();
            point = (Point)next.Pick;
            view = next.View;
        }

        public void PickObject(string prompt, out DrawingObject drawingObject, out ViewBase view)
        {
            var next = Next();
            drawingObject = (DrawingObject)next.Pick;
            view = next.View;
        }

        // With no pick left the user has cancelled, and a cancelled pick throws.
        private static (object Pick, ViewBase View) Next() =>
            Queued.Count > 0 ? Queued.Dequeue() : throw new InvalidOperationException("The pick was cancelled.");
    }
}

namespace Tekla.Structures.Drawing.Tools
{
    using InputDefinition = DrawingPluginBase.InputDefinition;

    public static class InputDefinitionFactory
    {
        public static InputDefinition CreateInputDefinition(ViewBase view, Point point) => new InputDefinition(view, point);

        public static InputDefinition CreateInputDefinition(ViewBase view, DrawingObject drawingObject) => new InputDefinition(view, drawingObject);

        public static ViewBase GetView(InputDefinition input) => input.View;

        public static Point GetPoint(InputDefinition input) => (Point)input.Input;

        public static DrawingObject GetDrawingObject(InputDefinition input) => (DrawingObject)input.Input;
    }
}
