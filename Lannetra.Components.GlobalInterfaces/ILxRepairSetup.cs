/*
 * Declares a single boolean query about showing a dialog after certificate failure.
 */
namespace Lannetra.Components.GlobalInterfaces
{
    public interface ILxRepairSetup
    {
        bool ShowDialogAfterZertificateFail();
    }
}
