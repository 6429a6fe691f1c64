/*
 * Decides once, in the static constructor, whether a test framework is loaded, by prefix-matching
 * the full names of assemblies already in the AppDomain. Assemblies loaded after first access do
 * not change IsInUnitTest.
 */
using System;
using System.Linq;

namespace Lannetra.Components.AVVApprovement
{
    internal static class UnitTestDetector
    {
        static UnitTestDetector()
        {
            var testAssemblyNames = new[] { "Microsoft.VisualStudio.QualityTools.UnitTestFramework", "Microsoft.VisualStudio.TestPlatform" };

            IsInUnitTest = AppDomain.CurrentDomain.GetAssemblies().Any(a =>
            {
                foreach (var name in testAssemblyNames)
                {
                    if (a.FullName.StartsWith(name))
                    {
                        return true;
                    }
                }
                return false;
            });
        }

        public static bool IsInUnitTest { get; private set; }
    }
}
