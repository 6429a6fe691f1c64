// Stand-in for HMG.Core.Diagnostics.LoggingV4 (a logging library outside this project, not served by
// any registry): its Logger is an NLog logger, so NLog's configuration (NLog.config) decides where
// the messages go.
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace HMG.Core.Diagnostics.LoggingV4
{
	public class Logger : NLog.Logger
	{
	}

	public static class LogManager
	{
		/// <summary>A logger named after the class that calls this.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Logger GetCurrentClassLogger()
		{
			var caller = new StackFrame(1, false).GetMethod()?.DeclaringType;
			return NLog.LogManager.LogFactory.GetLogger<Logger>(caller?.FullName ?? "HMG");
		}
	}
}
