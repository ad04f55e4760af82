/*
 * Gives every plugin here a shared Model instance and installs an assembly resolver once per
 * process. The static constructor fixes the host DLL name prefixes, finds candidate host folders
 * from the running host process, and then hooks AppDomain.AssemblyResolve. Because of this order,
 * the folders are known before the first lookup.
 */
#nullable disable
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assembly = System.Reflection.Assembly;
using System.Diagnostics;
using Support;
using Tekla;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Drawing.UI;
using Tekla.Structures.Drawing.Tools;
using Tekla.Structures.Drawing;

namespace SelreVio
{
    public abstract class SelreVioBase : DrawingPluginBase
    {
        private protected readonly Model model = new Model();

        #region HelperMethod
        private const string HostFolderName = "TeklaStructures";
        private static string[] basic_uris;
        private static string[] _hostDlls;

        static SelreVioBase()
        {
            _hostDlls = new string[]
            {
                PluginStrings.System,
                PluginStrings.Newtonsoft,
                PluginStrings.NLog2,
                PluginStrings.NLog,
                PluginStrings.Webkit,
                PluginStrings.Core
            };

            GetTeklaBasicUri();
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Requests whose name contains PluginStrings.Version are declined at once.
            if (args.Name.Contains(PluginStrings.Version))
                return null;

            if (_hostDlls.Any(x => args.Name.StartsWith(x)))
            {
                // The simple name is the part of the full display name before the first comma.
                var t = args.Name.Split(',');

                if (basic_uris == null) return null;

                Assembly assembly = null;
                // Folders are probed in order, and the first existing file is the one loaded.
                foreach (var uri in basic_uris)
                {
                    var p = uri + PluginStrings.Slash + t[0] + PluginStrings.Dll;
                    if (File.Exists(p))
                        assembly = Assembly.LoadFile(p);

                    if (assembly != null)
                        break;
                }

                return assembly;
            }

            return null;
        }

        private static void GetTeklaBasicUri()
        {
            // With no matching process, basic_uris stays null and the resolver returns null for
            // every request.
            var processes = Process.GetProcessesByName(PluginStrings.TS);
            var process = processes.FirstOrDefault();

            if (process == null) return;

            var module = process.MainModule;
            // The module file name is replaced by the host folder name, so folder\Host.exe becomes
            // folder\TeklaStructures; the suffixed variants are probed after it.
            var init_uri = module.FileName.Replace(module.ModuleName, HostFolderName);

            basic_uris = new[]
            {
                init_uri ?? HostFolderName,
                init_uri + PluginStrings.X64,
                init_uri + PluginStrings.X64_OLD,
                init_uri + PluginStrings.X32
            };
        }
        #endregion
    }
}
