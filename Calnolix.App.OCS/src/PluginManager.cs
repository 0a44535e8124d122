using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Calnolix.Interop;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Keeps the assemblies in the plug-in folder that contain a FirmwareProgrammer type and
    /// creates programmers by assembly name.
    /// </summary>
    public static class PluginManager
    {
        private static List<Assembly> PluginList = new  List<Assembly>();

        /// <summary>
        /// Called from main, must be initialized outside of using namespace in the beginning
        /// of main, the globals can not be initialized.
        /// </summary>
        /// <param name="path"></param>
        public static void LoadPlugins(string path)
        { 
            Assembly asm;

            // A missing folder throws here rather than leaving the list empty.
            if (!Directory.Exists(path))
            {
                throw new Exception("Could not load plug-ins, path does not exist: " + path);
            }

            DirectoryInfo dir = new DirectoryInfo(path);
            FileInfo[] files = dir.GetFiles();
            try
            {
                foreach (FileInfo file in files)
                {
                    // The extension check is case-sensitive, so "X.DLL" is skipped.
                    if (file.Extension == ".dll")
                    {
                        // if the assembly is a medium to plugin as FirmwareProgrammer then store it
                        if ((asm = LoadProgrammer(file.FullName)) != null)
                        {
                            // Calling this twice adds the same assembly twice, and GetProgrammer
                            // uses the first match.
                            PluginList.Add(asm);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }

        }

        /// <summary>
        /// Private function to check if an assembly is actually what it should be.
        /// </summary>
        /// <param name="path"> Expects full path to assembly</param>
        /// <returns></returns>
        private static Assembly LoadProgrammer(string path)
        {
            Assembly asm = null;
            // A file that is no loadable assembly, such as a native DLL, is no plug-in, and
            // neither is an assembly whose types cannot be loaded.
            try
            {
                asm = Assembly.LoadFrom(path);
            }
            catch (Exception)
            {
                return null;
            }

 
            // Walk through each type in the assembly looking for our class
            try
            {
                foreach (Type type in asm.GetTypes())
                {
                    // We need to make sure it implements FirmwareProgrammer
                    if (typeof(FirmwareProgrammer).IsAssignableFrom(type))
                    {
                        return asm;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Matches the simple name (the text before the first comma of FullName), ignoring case. It
        /// creates the first type assignable to FirmwareProgrammer. Activator needs a public
        /// parameterless constructor and throws otherwise. A null or empty name, or no match,
        /// throws rather than returning null.
        /// </summary>
        public static FirmwareProgrammer GetProgrammer(string prgName)
        {
            FirmwareProgrammer plugin = null;
            if (prgName == null || prgName == "")
            {
                throw new Exception("Error loading module, modulename not specified!");
            }
            foreach (Assembly asm in PluginList)
            {
                // compare name without version info
                if (asm.FullName.Substring(0, asm.FullName.IndexOf(','))
                    .Equals(prgName, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (Type type in asm.GetTypes())
                    {
                        // We need to make sure it implements FirmwareProgrammer
                        if (typeof(FirmwareProgrammer).IsAssignableFrom(type))
                        {
                            // We return a new instance of the the programmer
                            try
                            {
                                plugin = (FirmwareProgrammer)Activator.CreateInstance(type);
                                return plugin;
                            }
                            catch (Exception exc)
                            {
                                throw exc;
                            }
                        }
                    }
                }
            }
            throw new Exception("Error loading module, specified module does not exist!");
        }
    }
}
