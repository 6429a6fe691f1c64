// Stand-in for LxHhlp10, the host program's help DLL (COM). The host is not part of this project and
// Mono has no COM activation: LXHelpClass is a plain managed class whose CallHelp hands the HtmlHelp
// call on to the product's web help (Lannetra.Common.WebHelp, ProductHelpCallerFactory.HtmlHelpEmulation).
using System;
using Lannetra.Common.WebHelp;

namespace LxHhlp10
{
	public interface ILXHelp2
	{
		/// <summary>An HtmlHelp call: command 15 (HH_HELP_CONTEXT) opens the topic contextId of the CHM.</summary>
		void CallHelp(int hwnd, string chmPath, int command, int contextId);
	}

	public class LXHelpClass : ILXHelp2
	{
		public void CallHelp(int hwnd, string chmPath, int command, int contextId)
		{
			new ProductHelpCallerFactory().HtmlHelpEmulation(new IntPtr(hwnd), chmPath, command, contextId);
		}
	}
}
