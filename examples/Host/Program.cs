using System;
using System.Linq;

namespace Host
{
	/// <summary>
	/// Plays the host program: each command creates one part's classes the way the host does, calls
	/// them with the arguments given and prints what comes back (or shows the window).
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static int Main(string[] args)
		{
			switch (args.FirstOrDefault())
			{
				case "controls": return Controls.Run(args.Skip(1).ToArray());
				case "help": return WebHelp.Run(args.Skip(1).ToArray());
				case "help-html": return WebHelp.RunHtmlHelp(args.Skip(1).ToArray());
				case "avv": return Avv.Run(args.Skip(1).ToArray());
				case "uisettings": return UISettings.Run(args.Skip(1).ToArray());
				case "helper": return Helper.Run(args.Skip(1).ToArray());
				case "survey": return SurveyButton.Run(args.Skip(1).ToArray());
				case "ebanking": return Banking.Run(args.Skip(1).ToArray());
				case "scr": return ScreenScraping.Run(args.Skip(1).ToArray());
				case "sepa": return Sepa.Run(args.Skip(1).ToArray());
			}
			Console.Error.WriteLine("Aufruf: Host.exe <Befehl> ... (Befehle: siehe README.md)");
			return 2;
		}
	}
}
