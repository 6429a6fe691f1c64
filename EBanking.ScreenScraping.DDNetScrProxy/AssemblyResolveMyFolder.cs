/*
 * Resolves assemblies the runtime fails to find by loading a same-named .dll from the folder
 * holding the executing assembly. Attach subscribes the handler to the current AppDomain and
 * Detach removes it; in between, each failed load request in the domain reaches LoadFromMyFolder.
 */
using System;
using System.IO;
using System.Reflection;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
    public sealed class AssemblyResolveMyFolder
    {
        private AssemblyResolveMyFolder()
        {
        }

        public static void Attach()
        {
            AppDomain.CurrentDomain.AssemblyResolve += LoadFromMyFolder;
        }

        public static void Detach()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= LoadFromMyFolder;
        }


        private static Assembly LoadFromMyFolder(object sender, ResolveEventArgs args)
        {
            AssemblyName requestingAssemblyName = new AssemblyName(args.Name);
            string assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            string assemblyPath = Path.Combine(assemblyFolder, requestingAssemblyName.Name + ".dll");
            if (!File.Exists(assemblyPath))
            {
                // Returning null lets the load fail in the normal way.
                return null;
            }

            return Assembly.LoadFile(assemblyPath);
        }
    }
}
