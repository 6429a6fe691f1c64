// The proxy's root namespace EBanking would hide the e-banking component's class EBanking in Banking.cs.
extern alias scr;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using scr::EBanking.ScreenScraping.DDNetScrProxy;

namespace Host
{
	/// <summary>
	/// scr info &lt;blz&gt; | scr run &lt;account-info.xml&gt; &lt;request.xml&gt;... [--tan TAN]: plays the native half of
	/// the screen-scraping proxy: it registers its two callbacks, creates BacNetModuleProxy with it and calls
	/// it. The banks are the DDBAC stand-in's bank file named by DDBAC_BANKFILE.
	/// </summary>
	internal static class ScreenScraping
	{
		public static unsafe int Run(string[] args)
		{
			int tanAt = Array.IndexOf(args, "--tan");
			string tan = tanAt >= 0 ? args[tanAt + 1] : "";
			string[] files = args.Where((arg, i) => i > 0 && (tanAt < 0 || (i != tanAt && i != tanAt + 1))).ToArray();

			ActionStartedCallback actionStarted = segmentType => Console.WriteLine("ActionStarted: " + segmentType);
			QueryForTanCallback queryForTan = (contact, challenge, procedure, segment) =>
			{
				Console.WriteLine("QueryForTan: " + XElement.Parse(challenge).Element("Challenge")?.Value + " -> TAN \"" + tan + "\"");
				return tan;
			};
			var native = new CDDNetScreenScrapingProxy
			{
				pfnActionStarted = Marshal.GetFunctionPointerForDelegate(actionStarted),
				pfnQueryForTan = Marshal.GetFunctionPointerForDelegate(queryForTan)
			};
			using (var proxy = new BacNetModuleProxy(&native))
			{
				switch (args.FirstOrDefault())
				{
					case "info":
						Console.WriteLine("Web-Scraper: " + proxy.GetWebScraperForBLZ(args[1]));
						bool found = false;
						Print(proxy.GetBankInformation(args[1], ref found));
						break;
					case "run":
						Print(proxy.SignOnDialog(IntPtr.Zero, File.ReadAllText(files[0])));
						foreach (string request in files.Skip(1))
						{
							Console.WriteLine("--- " + request);
							Print(proxy.ExecuteDialog(File.ReadAllText(request)));
						}
						Print(proxy.SignOffDialog());
						break;
					default:
						Console.Error.WriteLine("Aufruf: Host.exe scr info <blz> | scr run <account-info.xml> <request.xml>... [--tan TAN]");
						return 2;
				}
			}
			GC.KeepAlive(actionStarted);
			GC.KeepAlive(queryForTan);
			return 0;
		}

		private static void Print(string xml) => Console.WriteLine(XElement.Parse(xml));
	}
}
