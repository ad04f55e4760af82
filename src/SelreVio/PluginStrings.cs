namespace SelreVio
{
    /// <summary>
    /// The strings the plug-ins use: assembly names, the dialog title, hatch, font and symbol
    /// names, the shared buffer's name, and the properties and texts of the marks.
    /// </summary>
    internal static class PluginStrings
    {
        // Prefixes of the assembly names that are resolved from the host's folders.
        internal const string System = "System";
        internal const string Newtonsoft = "Newtonsoft";
        internal const string NLog2 = "NLog2";
        internal const string NLog = "NLog";
        internal const string Webkit = "WebKit";
        internal const string Core = "Core";
        // Framework assemblies carry this version and are left to default loading.
        internal const string Version = "Version=4.0.0.0";
        internal const string Slash = @"\";
        internal const string Dll = ".dll";
        // The host's process name and the sub-folders of its install that hold assemblies.
        internal const string TS = "TeklaStructures";
        internal const string X64 = @"\x64";
        internal const string X64_OLD = @"\bin_x64";
        internal const string X32 = @"\x86";

        internal const string PluginAPTitle = "SelreVio";

        internal const string Solid = "SOLID";
        internal const string M_buffer_out = "CI_BUFFER_OUT";

        // The Pattern token that places a weld symbol.
        internal const string WeldSymbolToken = "1";

        internal const string ApplicationDataFolderPathName = "SelreVio mark failed";

        // The part's position type, read from PositionPropertyQuery, and its values.
        internal const string PositionPropertyQuery = "POSITION_TYPE";
        internal const string PositionPropertyRestraint = "RESTRAINT";
        internal const string PositionPropertyRestrained = "RESTRAINED";
        internal const string PositionPropertyPrefix = "PREFIX";
        internal const string PositionPropertyPostfix = "POSTFIX";
        internal const string AssemblyPositionPropertyRestraint = "ASSEMBLY_RESTRAINT";
        internal const string AssemblyPositionPropertyPrefix = "ASSEMBLY_PREFIX";
        internal const string AssemblyPositionPropertyPostfix = "ASSEMBLY_POSTFIX";

        // Report properties, also shown in marks as user-defined elements.
        internal const string AssemblyPositionQuery = "ASSEMBLY_POS";
        internal const string PositionPropertyNumberQuery = "PART_POS_NUMBER";
        internal const string AssemblyPositionNumberQuery = "ASSEMBLY_POS_NUMBER";
        internal const string CommonNamePropertyQuery = "COMMON_NAME";

        // Texts of the part and bolt marks; the formatted ones are measured for the layout.
        internal const string PositionPropertyNumber = "No.";
        internal const string PositionFormatted = "No.{0}";
        internal const string PositionPropertySimple = "O ";
        internal const string QuantityPrefixed = "x ";
        internal const string QuantityFormatted = " x ";
        internal const string HolesSuffix = " HOLES";
        internal const string BoltStarter = "HOLE ";
        internal const string BoltPropertyFormatted = "HOLE O{0}";
        internal const string NportalSymbolFont = "nportal";

        // User-defined attributes: the name read from the model, and the names the marks show.
        internal const string UserPropertyPrefixed = "USER_FIELD_";
        internal const string UserPropertyPrefixText = "ASSEMBLY.USER_FIELD_";
        internal const string AssemblyPositionPrefix = "ASSEMBLY.PREFIX";
        internal const string AssemblyName = "ASSEMBLY.NAME";
        internal const string MainMarkPrefix = "ASSEMBLY.MAINPART.PREFIX";
        internal const string MainMarkName = "ASSEMBLY.MAINPART.NAME";
        internal const string MainMarkUserPropertyPrefix = "ASSEMBLY.MAINPART.USER_FIELD_";

        // Suffixes of the drawing font name.
        internal const string FontStyleBold = " Bold";
        internal const string FontStyleItalic = " Italic";
        internal const string DefaultFontName = "Arial";
    }
}
