using System.Collections.Generic;

namespace Lannetra.Common.WebHelp
{
    internal interface IHelpConfigurationFileSource
    {
        IEnumerable<string> ReadAllLines(string fileRelativePath);
    }
}
