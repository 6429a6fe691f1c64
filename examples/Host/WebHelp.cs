using System;
using Lannetra.Common.WebHelp;

namespace Host
{
	/// <summary>
	/// help &lt;chm[::page]&gt; &lt;topic-or-page&gt; [page] and help-html &lt;chm&gt; &lt;command&gt; &lt;data&gt;: the host's
	/// help calls through the COM entry ProductHelpCallerFactory. The help source comes from the
	/// registry (HKCU Software\Tallatix\UI\WebHelp), the product values from Host.exe.config.
	/// </summary>
	internal static class WebHelp
	{
		public static int Run(string[] args)
		{
			HelpCaller.Instance.ShowHelpWebPageAction = url => Console.WriteLine(url);
			var location = new ProductHelpCallerFactory().ShowHelp(args[0], args[1], args.Length > 2 && args[2] == "page");
			Console.WriteLine(location);
			return 0;
		}

		public static int RunHtmlHelp(string[] args)
		{
			var opened = false;
			HelpCaller.Instance.ShowHelpWebPageAction = url => { Console.WriteLine(url); opened = true; };
			new ProductHelpCallerFactory().HtmlHelpEmulation(IntPtr.Zero, args[0], int.Parse(args[1]), int.Parse(args[2]));
			// ProductHelpCallerFactory.HtmlHelpEmulation returns nothing to the host.
			if (!opened)
			{
				Console.WriteLine("keine Webseite geöffnet");
			}
			return 0;
		}
	}
}
