using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

using XtUi.Common;

namespace XTBackend2.Helper
	{
	public class BackendModuleManager
		{
		protected static BackendModuleManager _instance = null;

		protected List<ClientModuleHandler> _modules = new List<ClientModuleHandler>();

		protected static string _basePath = "";

		public static BackendModuleManager Instance {
			get {
				if (_instance == null) {
					_instance = new BackendModuleManager();
					}
				return _instance;
				}
			}

		public void Init( string basePath = "" )
			{
			if (basePath == "") {
				basePath = Directory.GetCurrentDirectory();
				}
			_basePath = basePath;

			// Subscribed before module Init so that dependencies the modules load can already be
			// found here.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler( CurrentDomain_AssemblyResolve );

			// The modules are found and initialised as the desktop finds them (Modules/**/*.xtmodule.dll below basePath).
			ClientModuleManager.Instance.Init( basePath );
			_modules = ClientModuleManager.Instance.GetModules().ToList();
			}

		private Assembly CurrentDomain_AssemblyResolve( object sender, ResolveEventArgs args ) {
			// Try to load by filename - split out the filename of the full assembly name
			// and append the base path of the original assembly (ie. look in the same dir)

			string filename = ( new AssemblyName( args.Name ) ).Name + ".dll";
			// Only the simple name is used, so a file with a different version or key still
			// matches.
			string asmFile = Path.Combine( _basePath, filename );
			if (File.Exists( asmFile )) {
				return Assembly.LoadFrom( asmFile );
				}

			string modulesPath = Path.Combine( _basePath, "Modules" );
			if (Directory.Exists( modulesPath )) {
				var modFolder = new DirectoryInfo( modulesPath );
				// Searches all subfolders; if several copies exist, the first one enumerated wins.
				var fileInfo = modFolder.EnumerateFiles( filename, SearchOption.AllDirectories );
				if (fileInfo.Any()) {
					return Assembly.LoadFrom( fileInfo.First().FullName );
					}
				}
			var folder = new DirectoryInfo( _basePath );
			var fileInfoP = folder.EnumerateFiles( filename, SearchOption.AllDirectories );
			if (fileInfoP.Any()) {
				return Assembly.LoadFrom( fileInfoP.First().FullName );
				}
			// Null tells the runtime this handler found nothing, so the load fails as usual.
			return null;
			}

		public void SetSessionData( object sessionData )
			{
			foreach (var item in _modules) {
				item.Mod.SetSessionData( sessionData );
				}
			}
		}
	}
