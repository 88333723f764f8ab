/*
 * Static helpers kept hidden from COM: one turns exceptions into ErrInfo, the other redirects
 * loads of one assembly by short name to a given version and public key token.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using XTBackend2.Classes;

namespace XTBackend2.Helper
{
    [ComVisible(false)]
    public static class BackendTools
    {
        public static ErrInfo AssignExceptionToErrInfo(Exception ex, int errNo = 42)
        {
            // Puts the message in the description and ex.ToString(), with stack trace, in the last
            // field. Every caller in these classes uses the default number 42.
            return new ErrInfo(errNo, ex.Message, 0, ex.ToString());
        }

        public static void RedirectAssembly(string shortName, Version targetVersion, string publicKeyToken)
        {
            ResolveEventHandler handler = null;

            handler = (sender, args) =>
            {
                var requestedAssembly = new AssemblyName(args.Name);
                // Requests for any other assembly return null, so other resolvers or the normal
                // load failure handle them.
                if (requestedAssembly.Name != shortName)
                    return null;

                requestedAssembly.Version = targetVersion;
                // Parses the token through a throwaway name string to get its bytes; the "x" is
                // only the name needed for parsing.
                requestedAssembly.SetPublicKeyToken(new AssemblyName("x, PublicKeyToken=" + publicKeyToken).GetPublicKeyToken());
                requestedAssembly.CultureInfo = System.Globalization.CultureInfo.InvariantCulture;

                // The handler removes itself before loading. It therefore acts once, and a failing
                // Load cannot call it again recursively.
                AppDomain.CurrentDomain.AssemblyResolve -= handler;

                return Assembly.Load(requestedAssembly);
            };
            // This must be registered before the first failed attempt to load that assembly.
            AppDomain.CurrentDomain.AssemblyResolve += handler;
        }
    }


}
