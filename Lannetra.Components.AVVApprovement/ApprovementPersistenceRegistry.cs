using System;
using System.Collections.Generic;
using System.Security;
using Lannetra.Components.AVVApprovement.Model;
using Microsoft.Win32;

namespace Lannetra.Components.AVVApprovement
{
    /// <summary>
    /// Access to the registry; null stands for the real registry.
    /// </summary>
    public interface IRegistryProvider
    {
    }

    /// <summary>
    /// Approvals under HKCU SOFTWARE\Tallatix\AVVApprovement\Approvements, apart from the settings in
    /// SOFTWARE\Tallatix\AVVApprovement: one value per contract id holding the approval time.
    /// </summary>
    public class ApprovementPersistenceRegistry
    {
        private const string AvvKeyPath = @"SOFTWARE\Tallatix\AVVApprovement\Approvements";

        public ApprovementPersistenceRegistry(IRegistryProvider registry)
        {
        }

        public IEnumerable<ApprovedContract> GetAllApprovements()
        {
            var approvements = new List<ApprovedContract>();
            using (var avvKey = Registry.CurrentUser.OpenSubKey(AvvKeyPath))
            {
                if (avvKey == null)
                {
                    return approvements;
                }
                foreach (var name in avvKey.GetValueNames())
                {
                    if (DateTime.TryParse(avvKey.GetValue(name) as string, out var timestamp))
                    {
                        approvements.Add(new ApprovedContract { Id = name, ApprovalTimestamp = timestamp });
                    }
                }
            }
            return approvements;
        }

        public string GetApprovementValue(string avvId)
        {
            using (var avvKey = Registry.CurrentUser.OpenSubKey(AvvKeyPath))
            {
                return avvKey?.GetValue(avvId) as string;
            }
        }

        public void SetApprovementValue(string avvId)
        {
            using (var avvKey = Registry.CurrentUser.CreateSubKey(AvvKeyPath))
            {
                avvKey.SetValue(avvId, DateTime.Now.ToString("O"));
            }
        }

        public void DeleteApprovementValue(string avvId)
        {
            try
            {
                using (var avvKey = Registry.CurrentUser.OpenSubKey(AvvKeyPath, true))
                {
                    avvKey?.DeleteValue(avvId, false);
                }
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is SecurityException)
            {
                throw new InvalidOperationException("Keine Berechtigung zum Löschen der Zustimmung " + avvId, e);
            }
        }
    }
}
