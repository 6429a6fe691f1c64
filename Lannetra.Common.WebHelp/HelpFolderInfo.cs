/*
 * Holds a project's alias and map tables. Constructing it reads AliasChm.h and then Map.h at once,
 * so download or format errors surface here.
 */
namespace Lannetra.Common.WebHelp
{
    internal class HelpFolderInfo
    {

        public AliasHtable AliasHTable { get; }
        public MapHtable MapHTable { get; }
        public string MainProjectName { get; }

        public HelpFolderInfo(string projectName)
        {
            AliasHTable = new AliasHtable(projectName);
            MapHTable = new MapHtable(projectName);
            MainProjectName = projectName;
        }
    }
}
