namespace Lannetra.Components.AVVApprovement.Model
{
    public enum ApprovalStates
    {
        NotApproved,
        Approved,
        NotRequiredYet,
        ApprovedOneVersionBack,
        ApprovedMultipleVersionsBack,
    }
}
