/*
 * Builds a new HelpFolderInfo on every call, so each request re-reads the project's AliasChm.h and
 * Map.h.
 */
using HMG.Core.Diagnostics.LoggingV4;

namespace Lannetra.Common.WebHelp
{
    internal static class HelpFolderProvider
    {
        private static Logger HmgLogger { get; } = LogManager.GetCurrentClassLogger();

        public static HelpFolderInfo GetHelpFolderInfo(string projectName)
        {
            return new HelpFolderInfo(projectName);
        }
    }
}
