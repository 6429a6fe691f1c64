using System;

namespace Lannetra.Components.AVVApprovement.Model
{
    /// <summary>
    /// One approval as stored in the approvals file (XmlSerializer) or read from the registry.
    /// </summary>
    public class ApprovedContract
    {
        public ApprovedContract()
        {
        }

        public ApprovedContract(Contract contract)
        {
            Id = contract.Id;
        }

        public string Id { get; set; }
        public string ApprovingWindowsUser { get; set; }
        public string ApprovingUser { get; set; }
        public string ApprovingMachine { get; set; }
        public DateTime ApprovalTimestamp { get; set; }
    }
}
