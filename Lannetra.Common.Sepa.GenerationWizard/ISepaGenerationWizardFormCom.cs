namespace Lannetra.Common.Sepa.GenerationWizard
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The COM entry through which the host opens the wizard.
    /// </summary>
    [ComVisible(true)]
    [Guid("3F6B0E52-7C1D-4A8E-9B27-5D0C8E41A6F3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISepaGenerationWizardFormCom
    {
        void ShowDialog(Int32 parentWindowHandle, String context, String applicationShortName);
    }
}
