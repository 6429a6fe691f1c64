/*
 * Dispatches helper subcommands, each calling one global-helper area and printing what comes back.
 * The when guards on the case labels require enough arguments, so a subcommand that is short of
 * arguments skips its case. That case, or an unknown subcommand, reaches the usage message with
 * exit code 2.
 */
using System;
using System.Net;
using Lannetra.Components.GlobalHelper;
using Lannetra.Components.GlobalHelper.SystemInfo;

namespace Host
{
	/// <summary>
	/// helper &lt;init|os|environment &lt;product&gt;|credential &lt;save|get|delete&gt; &lt;key&gt; [password]|signature &lt;file&gt;|activation &lt;manifest&gt;&gt;:
	/// calls Lannetra.Components.GlobalHelper as the host's components do.
	/// </summary>
	internal static class Helper
	{
		public static int Run(string[] args)
		{
			switch (args.Length > 0 ? args[0] : "")
			{
				case "init":
					// The protocol is printed before and after Initialize, so any change it makes
					// to ServicePointManager shows.
					Console.WriteLine("SecurityProtocol vorher:  " + ServicePointManager.SecurityProtocol);
					Initialization.Initialize();
					Console.WriteLine("SecurityProtocol nachher: " + ServicePointManager.SecurityProtocol);
					return 0;
				case "os":
					Console.WriteLine("ProductName (Registry): " + OS.Registry.ProductName);
					Console.WriteLine("RealProductName: " + OS.RealProductName);
					Console.WriteLine("RealVersion: " + OS.RealVersion);
					Console.WriteLine("FullRealProductName: " + OS.GetFullRealProductName());
					Console.WriteLine("IsServer: " + OS.IsServer);
					Console.WriteLine("ServicePack: " + OS.ServicePack);
					Console.WriteLine("IsWin10OrHigher: " + OS.IsWin10OrHigher);
					Console.WriteLine("IsWin11OrHigher: " + OS.IsWin11OrHigher);
					Console.WriteLine("IsRemoteDesktopSession: " + TerminalServer.IsRemoteDesktopSession());
					Console.WriteLine("IsTerminalServicesSession: " + TerminalServer.IsTerminalServicesSession);
					return 0;
				case "environment" when args.Length > 1:
					Console.WriteLine("InstallationType: " + ApplicationEnvironment.GetInstallationType(args[1]));
					Console.WriteLine("DataPath: " + (ApplicationEnvironment.GetDataPath(args[1]) ?? "(keiner)"));
					Console.WriteLine("IsProductionVersion: " + ApplicationEnvironment.IsProductionVersion());
					Console.WriteLine("IsLannetraEnvironment: " + ApplicationEnvironment.IsLannetraEnvironment());
					return 0;
				case "credential" when args.Length > 2:
					// The saver is built with a fixed name and entropy text, so save, get and
					// delete all address the same store.
					var saver = new WindowsCredentialsSaver("Host", "Host-Entropie");
					try
					{
						switch (args[1])
						{
							// Without a password argument, an empty string is saved.
							case "save": Console.WriteLine("SavePassword: " + saver.SavePassword(args[2], args.Length > 3 ? args[3] : "")); return 0;
							// A null result prints as "null".
							case "get": Console.WriteLine("GetPassword: " + (saver.GetPassword(args[2]) ?? "null")); return 0;
							case "delete": Console.WriteLine("DeletePassword: " + saver.DeletePassword(args[2])); return 0;
						}
					}
					catch (ApplicationException e)
					{
						// Only ApplicationException is caught; its message is printed and the exit
						// code is 1.
						Console.WriteLine(e.Message);
						return 1;
					}
					// An unknown credential action leaves the inner switch and reaches the usage
					// message.
					break;
				case "signature" when args.Length > 1:
					Console.WriteLine("IsSignatureValid: " + SignatureCheck.IsSignatureValid(args[1]));
					return 0;
				case "activation" when args.Length > 1:
					// IsValid is read before Close releases the context.
					var context = new Lannetra.Components.GlobalHelper.ActivationContext(1, args[1], typeof(Helper).Assembly);
					Console.WriteLine("IsValid: " + context.IsValid);
					context.Close();
					return 0;
			}
			Console.Error.WriteLine("Aufruf: Host.exe helper <init|os|environment <Produkt>|credential <save|get|delete> <Schlüssel> [Passwort]|signature <Datei>|activation <Manifest>>");
			return 2;
		}
	}
}
