/*
 * Records which contract Ids a user has approved, in an XML file, a registry store, or both. The
 * registry store always exists, and the file store is added only when a path is given. Single
 * lookups ask the file first and fall back to the registry, listing merges both, writes go only to
 * the file when there is one, and deletes touch both. Ids ending in "/VersionN" are also matched
 * against older versions, and the result tells how many versions back the stored approval lies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.IO;
using Lannetra.Components.AVVApprovement.Model;

namespace Lannetra.Components.AVVApprovement
{
    public class ApprovementPersistence
    {
        public ApprovementPersistenceRegistry PersistenceRegistry { get; }
        public ApprovementPersistenceFile PersistenceFile { get; }

        public ApprovementPersistence(IRegistryProvider registry=null)
        {
            this.PersistenceRegistry = new ApprovementPersistenceRegistry(registry);
        }

        public ApprovementPersistence(string filePath, IRegistryProvider registry = null) : this(registry)
        {
            this.PersistenceFile = new ApprovementPersistenceFile(filePath);
        }

        /// <summary>
        /// Merges both stores by contract Id. OrderBy is stable and file entries come after
        /// registry ones, so when timestamps are equal the file entry is the one kept.
        /// </summary>
        public IEnumerable<ApprovedContract> GetAllApprovements()
        {
            var approvementsInFile = PersistenceFile?.GetAllApprovements() ?? Enumerable.Empty<ApprovedContract>();
            var approvementsInRegistry = PersistenceRegistry.GetAllApprovements();

            // Get the last approvement written for every contract.
            return approvementsInRegistry
                .Concat(approvementsInFile)
                .GroupBy(contract => contract.Id)
                .Select(group => group
                                    .OrderBy(contract => contract.ApprovalTimestamp)
                                    .Last());
        }

        /// <summary>
        /// Tries the requested Id first, then each older version. A hit on the first Id returns the
        /// stored value. A hit further down returns "&lt;" plus the versions skipped. Example: for
        /// "X/Version3" with only "X/Version1" stored, steps 0 and 1 miss, step 2 hits and "&lt;2"
        /// is returned.
        /// </summary>
        public string GetApprovementValue(string avvId)
        {
            string approvement = null;
            int steps = 0;

            foreach (var versionedAvvId in GetAvvIdVersions(avvId))
            {
                // Only a null from the file falls back to the registry. An empty string counts as
                // a miss for this version.
                approvement = this.PersistenceFile?.GetApprovementValue(versionedAvvId) ?? this.PersistenceRegistry.GetApprovementValue(versionedAvvId);
                if (!string.IsNullOrEmpty(approvement))
                    return (steps == 0) ? approvement : "<" + steps;
                steps++;
            }

            return null;
        }

        /// <summary>
        /// Counts down from N to 1 by rewriting the digits after "/Version", and drops any
        /// whitespace after them. Example: "A/Version3 " yields "A/Version3", "A/Version2",
        /// "A/Version1". "/Version0" and null yield nothing; an Id without the suffix is yielded
        /// unchanged.
        /// </summary>
        private IEnumerable<string> GetAvvIdVersions(string avvId)
        {
            if (avvId == null)
                yield break;

            var match = Regex.Match(avvId, @"/Version(\d+)\s*$");
            if (match.Success && match.Groups.Count > 1)
            {
                int versionNumber = int.Parse(match.Groups[1].Value);
                while (versionNumber > 0)
                {
                    yield return avvId.Substring(0, match.Groups[1].Index) + versionNumber;
                    versionNumber--;
                }
            }
            else
            {
                yield return avvId;
            }
        }

        public void DeleteApprovementValue(string avvId)
        {
            try
            {
                this.PersistenceRegistry.DeleteApprovementValue(avvId);
            }
            catch (InvalidOperationException)
            {
                // Do not attempt to delete the approvement due to missing rights (i.e. if disabled by GPO).
                // This way allow to accept new conditions when a user already has the right for the file only.
            }
            this.PersistenceFile?.DeleteApprovementValue(avvId);
        }

        /// <summary>
        /// With a file store, the contract and user details go only to the file. Otherwise the
        /// registry receives just the contract Id.
        /// </summary>
        public void SetApprovementValue(Contract contract, string userName = null)
        {
            if (this.PersistenceFile != null)
                this.PersistenceFile.SetApprovementValue(contract, userName);
            else
                this.PersistenceRegistry.SetApprovementValue(contract.Id);
        }
    }

    /// <summary>
    /// Every call reloads the whole XML list from FilePath, and every change writes the whole list
    /// back.
    /// </summary>
    public class ApprovementPersistenceFile
    {
        string FilePath { get; }

        public ApprovementPersistenceFile(string path)
        {
            this.FilePath = path;
        }

        /// <summary>
        /// Returns the first matching entry's timestamp in round-trip "O" format.
        /// </summary>
        public string GetApprovementValue(string avvId)
        {
            var contract = LoadApprovements().FirstOrDefault(a => a.Id == avvId);
            if (contract == null) return null;
            return contract.ApprovalTimestamp.ToString("O");
        }

        /// <summary>
        /// Removes every entry with the Id, and writes the file only when at least one matched.
        /// </summary>
        public void DeleteApprovementValue(string avvId)
        {
            var approvements = LoadApprovements();

            if (approvements.Any(a => a.Id == avvId))
            {
                var filteredApprovements = approvements.Where(a => a.Id != avvId).ToList();
                this.SaveApprovements(filteredApprovements);
            }
        }

        /// <summary>
        /// Appends a new entry without removing earlier entries that have the same Id.
        /// </summary>
        public void SetApprovementValue(Contract contract, string userName = null)
        {
            var approvedContract = new ApprovedContract(contract)
            {
                ApprovingWindowsUser = Environment.UserName,
                ApprovingUser = userName,
                ApprovingMachine = Environment.MachineName,
                ApprovalTimestamp = DateTime.Now
            };
            var approvements = LoadApprovements();
            approvements.Add(approvedContract);
            this.SaveApprovements(approvements);
        }

        /// <summary>
        /// Exceptions during the write are swallowed. If a backup exists, it is moved back over the
        /// target. The final delete then finds no .bak, and File.Delete ignores a missing file.
        /// </summary>
        private void SaveApprovements(List<ApprovedContract> approvements)
        {
            string backupFilePath = this.FilePath + ".bak";

            // The backup copy lets a failed write be rolled back; it replaces a .bak left from an
            // earlier interrupted save.
            if (File.Exists(this.FilePath))
            {
                File.Copy(this.FilePath, backupFilePath, true);
                File.Delete(this.FilePath);
            }

            try
            {
                var serializer = new XmlSerializer(typeof(List<ApprovedContract>));
                // CreateNew succeeds because the old file was deleted just above. FileShare.Read
                // lets readers open it while it is written.
                using (var stream = new FileStream(this.FilePath, FileMode.CreateNew, FileAccess.Write, FileShare.Read))
                {
                    serializer.Serialize(stream, approvements);
                }
            }
            catch (System.Exception)
            {
                if (File.Exists(backupFilePath))
                {
                    // The stream may already have created a partial file, which the backup replaces.
                    File.Delete(this.FilePath);
                    File.Move(backupFilePath, this.FilePath);
                }
            }

            File.Delete(backupFilePath);
        }

        /// <summary>
        /// A missing file, or content the XmlSerializer rejects with InvalidOperationException,
        /// gives an empty list.
        /// </summary>
        private List<ApprovedContract> LoadApprovements()
        {
            if (!File.Exists(this.FilePath))
                return new List<ApprovedContract>();

            try
            {
                var serializer = new XmlSerializer(typeof(List<ApprovedContract>));
                using (var stream = new FileStream(this.FilePath, FileMode.Open))
                {
                    return serializer.Deserialize(stream) as List<ApprovedContract>;
                }
            }
            catch (InvalidOperationException)
            {
                return new List<ApprovedContract>();
            }
        }

        public IEnumerable<ApprovedContract> GetAllApprovements()
        {
            return LoadApprovements();
        }
    }
}
