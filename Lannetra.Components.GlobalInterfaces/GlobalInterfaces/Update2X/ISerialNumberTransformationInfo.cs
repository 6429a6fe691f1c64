/*
 * Pairs an old serial number with a new one plus related customer fields, all as settable strings,
 * including date and flag values.
 */
namespace GlobalInterfaces.Update2X
{
    public interface ISerialNumberTransformationInfo
    {
        string OldSN { get; set; }
        string CustomerId { get; set; }
        string NewSN { get; set; }
        string DistributionChannel { get; set; }
        string MaterialNumber { get; set; }
        string Plz { get; set; }
        string CustomerBlocked { get; set; }
        string CreatedOn { get; set; }
    }
}
