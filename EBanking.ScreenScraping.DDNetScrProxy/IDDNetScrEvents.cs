/*
 * Declares the delegates shared by the module, the sink and the dialog provider. QueryForTanEvent
 * carries four XML strings and returns the host's answer, and IsTanUsedEvent marshals its flag as
 * a single byte.
 */
namespace EBanking.ScreenScraping.DDNetScrProxy
{
    public delegate void ActionStartedEvent(string sSegmentType);
    public delegate string QueryForTanEvent(
        string sBacContact,
        string sBacChallengeResponseData,
        string sBacTwoStepProcedureData,
        string sBacSegment);
    public delegate void IsTanUsedEvent([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIsUsed);

    interface IDDNetScrEvents
    {
        event ActionStartedEvent ActionStarted;
        event QueryForTanEvent QueryForTan;
        void FireActionStarted(string sSegmentType);
        string FireQueryForTan(string sBacContact, string sBacChallengeResponseData, string sBacTwoStepProcedureData, string sBacSegment);
    }
}
