// Stand-in for the native half of the screen-scraping proxy, the C++ class CDDNetScreenScrapingProxy
// (the host's COM object that creates BacNetModuleProxy and hands the module's events on to the host
// program). Compiled into EBanking.ScreenScraping.DDNetScrProxy. Here a plain struct holding the two
// callbacks (native function pointers) that the host registers; unset callbacks do nothing.
using System;
using System.Runtime.InteropServices;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
	[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
	public delegate void ActionStartedCallback(string sSegmentType);

	/// <summary>Returns the TAN, or null/empty for none.</summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
	public delegate string QueryForTanCallback(string sBacContact, string sBacChallengeResponseData, string sBacTwoStepProcedureData, string sBacSegment);

	[StructLayout(LayoutKind.Sequential)]
	public struct CDDNetScreenScrapingProxy
	{
		public IntPtr pfnActionStarted;
		public IntPtr pfnQueryForTan;

		public void FireActionStarted(string sSegmentType)
		{
			if (pfnActionStarted != IntPtr.Zero)
				Marshal.GetDelegateForFunctionPointer<ActionStartedCallback>(pfnActionStarted)(sSegmentType);
		}

		public string FireQueryForTan(string sBacContact, string sBacChallengeResponseData, string sBacTwoStepProcedureData, string sBacSegment)
		{
			if (pfnQueryForTan == IntPtr.Zero)
				return null;
			return Marshal.GetDelegateForFunctionPointer<QueryForTanCallback>(pfnQueryForTan)(sBacContact, sBacChallengeResponseData, sBacTwoStepProcedureData, sBacSegment);
		}
	}
}
