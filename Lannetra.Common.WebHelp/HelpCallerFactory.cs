/*
 * COM-creatable wrapper, reached by its ProgId, that forwards both calls to HelpCaller.Instance.
 * Every COM client therefore shares one repetition check and one last result.
 */
using System;
using System.Runtime.InteropServices;

namespace Lannetra.Common.WebHelp
{
    [Guid("743635FB-C868-488B-A673-221972D10809")]
    [ComVisible(true)]
    [ProgId("Lannetra.Common.WebHelp.HelpCallerFactory")]
    public class HelpCallerFactory : IHelpCallerFactory
    {
        public HelpCaller.HelpTargetLocation ShowHelp(string chmFileName, string target, bool isTargetHelpPage)
        {
            return HelpCaller.Instance.ShowHelp(chmFileName, target, isTargetHelpPage);
        }
        public int HtmlHelpEmulation(IntPtr hWndCaller, string chmFilePath, int HhCommand, int data)
        {
            return HelpCaller.Instance.HtmlHelpEmulation(hWndCaller, chmFilePath, HhCommand, data);
        }
    }
}
