namespace DalteRen
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Redirects a failed assembly load to the assembly of the same simple name, whatever its version
    /// </summary>
    public static class FunctionsAssemblyResolver
    {
        public static void RedirectAssemblies()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                string name = new AssemblyName(args.Name).Name;
                Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".dll");
                return loaded ?? (File.Exists(file) ? Assembly.LoadFrom(file) : null);
            };
        }
    }
}
