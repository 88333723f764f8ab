/*
 * Discovers, loads and holds the client modules of the application and passes calls on to them.
 * Init scans a Modules folder under a base path for *.xtmodule.dll files, creates every class
 * implementing IClientModule, wraps it in a ClientModuleHandler, initializes it and keeps it in
 * load order. An AssemblyResolve handler finds the modules' dependencies in the same folders.
 * Later calls for logout, persistence, sessions, commands, UI and close checks go to each module
 * in that order, and DeInit tears the set down so Init can run again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using CommonStrings;
using DalteRen.Modules;

namespace XtUi.Common
{
    public class ClientModuleManager
    {
        protected static ClientModuleManager _instance;
        protected static string _basePath;
        /// <summary>
        /// Created on first access and shared from then on within the AppDomain.
        /// </summary>
        public static ClientModuleManager Instance
        {
            get
            {
                if (_instance == null) _instance = new ClientModuleManager();

                return _instance;
            }
        }

        protected List<ClientModuleHandler> _modules = new List<ClientModuleHandler>();
        public void Init(string basePath = "")
        {
            // An empty base path means the current working directory, so Init() looks in the
            // Modules subfolder of wherever the process was started.
            if (basePath == "") basePath = Directory.GetCurrentDirectory();
            _basePath = basePath;
            var moduleDirInfo = new DirectoryInfo(Path.Combine(basePath, "Modules"));
            // _basePath is stored even on this early return. A missing Modules folder or modules
            // already loaded leaves the set unchanged, so a repeated Init does not load twice.
            if (!moduleDirInfo.Exists || _modules.Any())
                return;

            // Hooked before any loading, so dependencies the module assemblies need are searched
            // for by CurrentDomain_AssemblyResolve.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            var files = moduleDirInfo.EnumerateFiles("*.xtmodule.dll", SearchOption.AllDirectories);
            foreach (var file in files)
            {
                try
                {
                    System.Diagnostics.Trace.TraceInformation("Loading Assembly " + file.FullName);
                    var assemblyLoaded = Assembly.LoadFile(file.FullName);
                    foreach (Type type in assemblyLoaded.GetTypes())
                    {
                        if (type.IsClass && type.GetInterfaces().Contains(typeof(IClientModule)))
                        {
                            // Activator.CreateInstance needs a public parameterless constructor;
                            // an abstract class or one without it throws and ends the loop for
                            // this file.
                            var mod = new ClientModuleHandler((IClientModule)Activator.CreateInstance(type));
                            System.Diagnostics.Trace.TraceInformation("Initalizing Client Module " + ((IModule)mod.Mod).GetModuleID());
                            mod.Init();
                            _modules.Add(mod);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged and shown but only ends this file: modules from it added
                    // before the failure stay, and the next file is tried.
                    System.Diagnostics.Trace.TraceError("Exception initalizing assembly " + file.FullName + ": " + ex.ToString());
                    ShowError(string.Format(Strings.Error_ModuleInitializationException, file.FullName) + ex.ToString(), Strings.Error);
                }
            }
        }

        // A method of its own, so that Init runs where WPF is missing (the COM backend under Mono) until a module fails
        private static void ShowError(string text, string caption) => MessageBox.Show(text, caption);

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            DirectoryInfo modulesDirectory = new DirectoryInfo(Path.Combine(_basePath, "Modules"));
            // Only the simple name is used, so a full name with version and culture, such as Foo
            // with any version, becomes Foo.dll and whichever version is found is accepted.
            string fileName = (new AssemblyName(args.Name)).Name + ".dll";
            var assemblyFiles = modulesDirectory.EnumerateFiles(fileName, SearchOption.AllDirectories);

            if (assemblyFiles.Any())
                return Assembly.LoadFrom(assemblyFiles.First().FullName);
            else
            {
                // fallback search in the base directory
                DirectoryInfo mainDirectory = new DirectoryInfo(_basePath);
                // The base directory is also searched recursively, which covers Modules again; the
                // first match wins.
                assemblyFiles = mainDirectory.EnumerateFiles(fileName, SearchOption.AllDirectories);

                if (assemblyFiles.Any())
                    return Assembly.LoadFrom(assemblyFiles.First().FullName);
            }

            // Null lets the runtime report the load failure itself.
            return null;
        }

        public void DeInit()
        {
            foreach (var mod in _modules)
            {
                ((IModule)mod.Mod).DeInit();
            }
            // Clearing the list and removing the handler lets a later Init load afresh.
            _modules.Clear();

            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
        }

        public void HandleLogout()
        {
            foreach (var mod in _modules)
            {
                // These broadcast methods call modules in load order without a catch, so an
                // exception in one module skips the rest and reaches the caller.
                mod.Mod.HandleLogout();
            }
        }


        public void LoadPersist()
        {
            foreach (var mod in _modules)
            {
                mod.Mod.LoadPersist();
            }
        }

        public void SavePersist()
        {
            foreach (var mod in _modules)
            {
                mod.Mod.SavePersist();
            }
        }

        public void HandleSessions()
        {
            foreach (var mod in _modules)
            {
                mod.Mod.HandleSessions();
            }
        }

        public void SetSessionData(object sessionData)
        {
            foreach (var mod in _modules)
            {
                mod.Mod.SetSessionData(sessionData);
            }
        }


        public IEnumerable<ClientCommandHandler> GetCommands(CommandType cmdType)
        {
            List<ClientCommandHandler> cmds = new List<ClientCommandHandler>();
            foreach (var mod in _modules)
            {
                // Commands are concatenated module by module in load order.
                cmds.AddRange(mod.GetCommands(cmdType));
            }

            return cmds;

        }

        public IEnumerable<IModuleUI> GetModuleUI(UIType uiType)
        {
            List<IModuleUI> uiElements = new List<IModuleUI>();
            foreach (var mod in _modules)
            {
                uiElements.AddRange(mod.GetModuleUI(uiType));
            }
            return uiElements;
        }

        public IEnumerable<ClientCommandHandler> GetCommands(params CommandType[] cmdTypes)
        {
            // Results are grouped by type first: for types A and B, every module's A commands come
            // before any B commands.
            return cmdTypes.SelectMany(cmdType => GetCommands(cmdType)).ToList();
        }

        public IEnumerable<IModuleUI> GetModuleUI(params UIType[] uiTypes)
        {
            return uiTypes.SelectMany(uiType => GetModuleUI(uiType)).ToList();
        }

        public IEnumerable<ClientModuleHandler> GetModules()
        {
            // Returns the internal list itself, not a copy.
            return _modules;
        }

        public string DenyClose()
        {
            string ret = string.Empty;

            try
            {
                foreach (var mod in _modules)
                {
                    var subRet = mod.Mod.DenyClose();

                    if (!string.IsNullOrWhiteSpace(subRet))
                    {
                        // Each non-blank message ends with a newline, so two objecting modules
                        // give two lines followed by the close-anyway question; an empty result
                        // means no module objects.
                        ret += subRet + Environment.NewLine;
                    }
                }

                if (!string.IsNullOrWhiteSpace(ret))
                {
                    ret += Strings.Request_CloseApplicationAnyway;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Exception in DenyClose: " + ex.Message);
                // Any exception gives an empty string, the same result as no module objecting.
                return string.Empty;
            }

            return ret;
        }
    }
}
