/*
 * Declares a COM-visible window contract in which window handles are passed and returned as plain
 * ints.
 */
using System.Runtime.InteropServices;

namespace GlobalInterfaces.ServiceCenter
{
    [Guid("B104D9C1-30C3-4FEF-95A4-ADF86FCCC0B0")]
    [ComVisible(true)]
    public interface IServiceCenter
    {
        /// <summary>
        /// The manager is marshaled as a bare IUnknown, so any COM object can be passed.
        /// </summary>
        void SetContextHelpManager([MarshalAs(UnmanagedType.IUnknown)] object manager);
        void OpenBusinessPortal(int hwndOwner, string apiUrl, bool isModal = false);
        int GetHWnd();
        void ShowWindow(bool bShow);
        void CloseWindow();
    }
}
