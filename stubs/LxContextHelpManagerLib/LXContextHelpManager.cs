// Stand-in for LxContextHelpManagerLib, the host program's COM type library (context help manager).
// The host is not part of this project and Mono has no COM activation: `new LXContextHelpManager()`
// creates the plain managed class below (via [CoClass]), which answers the application values from
// the running program's appSettings (e.g. Host.exe.config: <add key="MaterialNr" value="..."/>).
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

		/// <summary>Replaces each tag "#name#" (the closing '#' may be missing at the end) with the application value "name".</summary>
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
		public string GetApplicationValue(string key)
		{
			return ConfigurationManager.AppSettings[key] ?? string.Empty;
		}

		public string ReplaceTags(string text)
		{
			return Regex.Replace(text, @"#(\w+)#?", m => GetApplicationValue(m.Groups[1].Value));
		}
	}
}
