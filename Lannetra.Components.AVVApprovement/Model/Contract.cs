using System;

namespace Lannetra.Components.AVVApprovement.Model
{
    /// <summary>
    /// The contract (AVV) named by the meta tags of the service page.
    /// </summary>
    public class Contract
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string ContractPath { get; set; }
        public DateTime RequiredFrom { get; set; }
    }
}
