/*
 * Reads one colour, measure or font from ManagedUISettings by enum name and prints it. Too few
 * arguments or an unknown kind exit with code 2.
 */
using System;
using System.Drawing;
using Tallatix.UI;

namespace Host
{
	/// <summary>
	/// uisettings &lt;color|measure|font&gt; &lt;name&gt; [default-colour]: asks ManagedUISettings for one UI value
	/// as the host's components do.
	/// </summary>
	internal static class UISettings
	{
		public static int Run(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("Aufruf: Host.exe uisettings <color|measure|font> <Name> [Standardfarbe, z.B. #FFFFFF]");
				return 2;
			}
			var settings = new ManagedUISettings();
			switch (args[0])
			{
				case "color":
					// Enum.Parse is case-sensitive here and throws ArgumentException for a name
					// not in LxColor.
					var color = (LxColor)Enum.Parse(typeof(LxColor), args[1]);
					// The default colour comes from the third argument and falls back to white
					// when it is absent.
					var defaultColor = ColorTranslator.FromHtml(args.Length > 2 ? args[2] : "#FFFFFF");
					Console.WriteLine($"GetColor({color}) = {settings.GetColor(color)}");
					Console.WriteLine($"GetColor({color}, {defaultColor}) = {settings.GetColor(color, defaultColor)}");
					return 0;
				case "measure":
					var measure = (LxMeasure)Enum.Parse(typeof(LxMeasure), args[1]);
					Console.WriteLine($"GetMeasure({measure}) = {settings.GetMeasure(measure)}");
					return 0;
				case "font":
					var font = (LxFont)Enum.Parse(typeof(LxFont), args[1]);
					try
					{
						// A null font prints "null".
						Console.WriteLine($"GetFont({font}) = {settings.GetFont(font)?.ToString() ?? "null"}");
						return 0;
					}
					catch (OutOfMemoryException e) // libgdiplus 6.1 (Mono): Font.FromHfont fails for every font
					{
						// The exception message is printed and the exit code is 1.
						Console.WriteLine($"GetFont({font}): {e.Message}");
						return 1;
					}
			}
			Console.Error.WriteLine("Unbekannt: " + args[0]);
			return 2;
		}
	}
}
