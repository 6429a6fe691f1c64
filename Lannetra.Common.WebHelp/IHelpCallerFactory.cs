using System;
using System.Runtime.InteropServices;

namespace Lannetra.Common.WebHelp
{
    [ComVisible(true), Guid("5C0B7E2A-3D41-4F0B-8E6A-9A1C2F4B7D13")]
    public interface IHelpCallerFactory
    {
        HelpCaller.HelpTargetLocation ShowHelp(string chmFileName, string target, bool isTargetHelpPage);
        int HtmlHelpEmulation(IntPtr hWndCaller, string chmFilePath, int HhCommand, int data);
    }
}
