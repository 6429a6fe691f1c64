/*
 * Gives COM callers a single call that creates the wizard, shows it modally over the caller's
 * window, and disposes it when the dialog closes.
 */
namespace Lannetra.Common.Sepa.GenerationWizard
{
   using System;
   using System.Diagnostics.CodeAnalysis;
   using System.Runtime.InteropServices;

   [ComVisible(true)]
   [Guid("94D1C5A7-849C-4175-A870-139968BBC0B5")]
   [ClassInterface(ClassInterfaceType.None)]
   public class SepaGenerationWizardFormCom : ISepaGenerationWizardFormCom
   {
      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Not all .Net exceptions are translated to HRESULTS correctly. So we force a E_FAIL result here!")]
      public void ShowDialog(Int32 parentWindowHandle, String context, String applicationShortName)
      {
         using (SepaGenerationWizardForm sepaForm = new SepaGenerationWizardForm(context, applicationShortName))
         {
            try
            {
               // The caller's Int32 handle is wrapped so the native window becomes the dialog's
               // owner.
               sepaForm.ShowDialog(new Win32WindowHandle(new IntPtr(parentWindowHandle)));
            }
            catch (Exception)
            {
               // Every exception raised while showing is reported to the COM caller as E_FAIL
               // rather than under its own code.
               Marshal.ThrowExceptionForHR(unchecked((int)0x80004005), new IntPtr(-1));
            }
         }
      }
   }
}
