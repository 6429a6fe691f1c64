// Stand-in for LxContextHelpManagerLib, the host program's COM type library (context help manager).
// The host is not part of this project and Mono has no COM activation: `new LXContextHelpManager()`
// creates the plain managed class below (via [CoClass]), which answers the application values from
// the running program's appSettings (e.g. Host.exe.config: <add key="MaterialNr" value="..."/>).
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace LxContextHelpManagerLib
{
	[ComImport, Guid("E0A6B1C2-6F4D-4C1B-9A53-2B7D4E8F1A60")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ILXContextHelpManager
	{
		/// <summary>A value of the running application ("MaterialNr", "ApplicationNr", "ApplicationRegName", "ActiveUserName", "ProVersion", ...).</summary>
		[DispId(1)]
		string GetApplicationValue(string key);

		/// <summary>Replaces each tag "#name#" with the application value "name" (#product#, #version#, #application#, #components#: MaterialNr, Version, ApplicationNr, Components).</summary>
		[DispId(2)]
		string ReplaceTags(string text);
	}

	[ComImport, Guid("E0A6B1C2-6F4D-4C1B-9A53-2B7D4E8F1A60")]
	[CoClass(typeof(LXContextHelpManagerClass))]
	public interface LXContextHelpManager : ILXContextHelpManager
	{
	}

	[Guid("68820346-BD05-464D-A421-72A87D11D1F5")]
	[ClassInterface(ClassInterfaceType.None)]
	public class LXContextHelpManagerClass : LXContextHelpManager
	{
		// The host fills the smart-link tags with its product values.
		private static readonly Dictionary<string, string> TagKeys = new Dictionary<string, string>
		{
			["product"] = "MaterialNr", ["version"] = "Version", ["application"] = "ApplicationNr", ["components"] = "Components"
		};

		public string GetApplicationValue(string key)
		{
			// Read from the file: under Mono, System.Web (HttpUtility, used by the AVV approval) swaps the configuration
			// system, after which ConfigurationManager.AppSettings is empty.
			return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key]?.Value ?? string.Empty;
		}

		public string ReplaceTags(string text)
		{
			return Regex.Replace(text, @"#(\w+)#", m => GetApplicationValue(TagKeys.TryGetValue(m.Groups[1].Value, out var key) ? key : m.Groups[1].Value));
		}
	}
}
