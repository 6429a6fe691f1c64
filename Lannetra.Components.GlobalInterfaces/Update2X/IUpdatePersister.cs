/*
 * Declares a store of per-serial update request entries, read back as IUpdate20RequestData.
 * Entries are added in memory with all their fields at once, while later changes go to disk keyed
 * by serial number, either as an updated flag, a named property with a string value, or the next
 * request date. Serialize and the two deserialize methods move the whole set between memory and
 * storage.
 */
using System.Collections.Generic;
using GlobalInterfaces.OfflineNews;

namespace Lannetra.Components.GlobalInterfaces.Update2X
{
    public interface IUpdatePersister
    {
        string LocalStoragePath { get; set; }
        string RemoteStorageFile { get; set; }
        string LxUser { get; set; }
        string CurrentVersion { get; set; }
        bool IgnoreNextRequestDate { get; set; }
        void AddInMemory(string productName, string serialNumber, string materialNumber, bool isExtensionSerial, string jev, string currentVersion, bool isUpdated);
        void UpdateOnDisk(string serialNumber, bool isUpdated);
        void UpdateOnDisk(string serialNumber, string propertyName, string value);
        IUpdate20RequestData GetEntryForSerial(string serialNumber);
        void SetNextRequestDateOnDisk(string serialNumber, string nextRequestDate);
        void Serialize();
        void DeserializeAndTriggerRequests();
        bool CheckIsDoneAndCreatePage3IfDone(IUpdate20RequestData data);
        IEnumerable<IUpdate20RequestData> Deserialize();
        bool HasThisComponentUpdated(string dataJev, string shortmat);
    }
}
