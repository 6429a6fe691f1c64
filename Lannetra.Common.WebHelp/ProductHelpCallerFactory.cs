/*
 * COM entry point for help calls: clients create ProductHelpCallerFactory by its ProgId and call
 * it through IProductHelpCallerFactory. Each method delegates to the shared
 * ProductHelpCaller.Instance, so all factory objects share one caller and its one-time provider
 * setup.
 */
using System;
using System.Runtime.InteropServices;

namespace Lannetra.Common.WebHelp
{
    [ComVisible(true), Guid("EEF7F87E-D8DC-4F81-96DA-7A57C0EADFA8")]
    public interface IProductHelpCallerFactory
    {
        ProductHelpCallerFactory.HelpTargetLocation ShowHelp(string chmFileName, string target, bool isTargetHelpPage);
        void HtmlHelpEmulation(IntPtr hWndCaller, string chmFilePath, int HhCommand, int data);
    }

    [ComVisible(true), Guid("002A2AA9-8AC0-430B-8703-61E0EE77FA9C"), ProgId("Lannetra.Common.WebHelp.ProductHelpCallerFactory")]
    public class ProductHelpCallerFactory : IProductHelpCallerFactory
    {
        [ComVisible(true), Guid("FFC30C46-BE33-4687-B58A-9B9AACDC2373")]
        public enum HelpTargetLocation
        {
            /// <summary>
            /// Unknown is the zero value and so the enum's default. ShowHelp counts it, like Local,
            /// as a failed call.
            /// </summary>
            Unknown,
            Web,
            Local
        }

        public ProductHelpCallerFactory.HelpTargetLocation ShowHelp(string chmFileName, string target, bool isTargetHelpPage)
        {
            return ProductHelpCaller.Instance.ShowHelp(chmFileName, target, isTargetHelpPage);
        }

        public void HtmlHelpEmulation(IntPtr hWndCaller, string chmFilePath, int HhCommand, int data)
        {
            // The int from the emulation is dropped because this interface method returns void.
            ProductHelpCaller.Instance.HtmlHelpEmulation(hWndCaller, chmFilePath, HhCommand, data);
        }
    }
}
