namespace Lannetra.Components.GlobalInterfaces.Update2X
{
    /// <summary>
    /// Read-only view of one persisted update entry, keyed by ProductRegName. NextRequestDate uses
    /// yyyyMMdd, for example 20240131, so a plain string comparison of two dates also orders them
    /// by time. Jev holds at most 8 characters and is empty when unset. RequiresLfPreview defaults
    /// to true and Page3Generated to false. Once IsUpdated is true, the entry needs no further Jev,
    /// Zu or page3 requests.
    /// </summary>
    public interface IUpdate20RequestData
    {
        /// <summary>
        /// Request specific combination for the corresponding XamlPart folder. Used as key in the dictionary.
        /// </summary>
        string ProductRegName { get; }
        /// <summary>
        /// Serial number filled into XamlPart tag.
        /// </summary>
        string SerialNumber { get; }
        /// <summary>
        /// Material number.
        /// </summary>
        string MaterialNumber { get; }
        /// <summary>
        /// Jev truncated to max. 8 characters. Empty if not set.
        /// </summary>
        string Jev { get; }
        /// <summary>
        /// True if ZU was successful performed, false if not eg Jev set. Default: false.
        /// </summary>
        bool IsZu { get; }
        /// <summary>
        /// Current version of component.
        /// </summary>
        string CurrentVersion { get; }
        /// <summary>
        /// Format: yyyyMMdd. Date when to request the next time against server.
        /// </summary>
        string NextRequestDate { get; }
        /// <summary>
        /// When Jev or ZU is set a LF preview has to be generated. Default: true.
        /// </summary>
        bool RequiresLfPreview { get; }
        /// <summary>
        /// When a LF preview data was generated Page3Generated has to be set to true. Default: false;
        /// </summary>
        bool Page3Generated { get; }
        /// <summary>
        /// True if entry is updated and requires no more any Jev, Zu or page3 requests.
        /// </summary>
        bool IsUpdated { get; }
        /// <summary>
        /// Date when ZU Time for component is up and option expires. ZU is not allowed to install anymore.
        /// </summary>
        bool IsZuTerminated { get; }
        /// <summary>
        /// True if entry was added by an extension serial.
        /// </summary>
        bool IsExtensionSerial { get; }
        /// <summary>
        /// Path calculated by Update20Service.ServiceRequestBuilder.
        /// </summary>
        string NewsJsonPath { get; }
    }
}
