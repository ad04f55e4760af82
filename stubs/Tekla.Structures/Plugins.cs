// Stand-in for the CAD program's Open API (Tekla.Structures.Plugins): the attributes the host
// reads and the base class of drawing plug-ins.
using System;
using System.Collections.Generic;
using Tekla.Structures.Drawing;

namespace Tekla.Structures.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public string Name;

        public PluginAttribute(string name) => Name = name;
    }

    /// <summary>
    /// Names the full type name of the plug-in's dialog.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginUserInterfaceAttribute : Attribute
    {
        public string Description;

        public PluginUserInterfaceAttribute(string description) => Description = description;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class UpdateModeAttribute : Attribute
    {
        public DrawingPluginBase.UpdateMode Mode;

        public UpdateModeAttribute(DrawingPluginBase.UpdateMode mode) => Mode = mode;
    }

    /// <summary>
    /// Binds a data field to the stored attribute of that name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StructuresFieldAttribute : Attribute
    {
        public string AttributeName;

        public StructuresFieldAttribute(string attributeName) => AttributeName = attributeName;
    }

    public abstract class DrawingPluginBase
    {
        public enum UpdateMode
        {
            DRAWING_OPENED,
            INPUT_CHANGED
        }

        /// <summary>
        /// One pick: the view it was made in and the point or drawing object picked.
        /// </summary>
        public class InputDefinition
        {
            internal readonly ViewBase View;
            internal readonly object Input;

            internal InputDefinition(ViewBase view, object input)
            {
                View = view;
                Input = input;
            }
        }

        public abstract List<InputDefinition> DefineInput();

        public abstract bool Run(List<InputDefinition> input);

        // The host leaves a field with no stored value at int.MinValue, or empty for a string.
        public bool IsDefaultValue(int value) => value == int.MinValue;

        public bool IsDefaultValue(double value) => value == int.MinValue;

        public bool IsDefaultValue(string value) => string.IsNullOrEmpty(value);
    }
}
