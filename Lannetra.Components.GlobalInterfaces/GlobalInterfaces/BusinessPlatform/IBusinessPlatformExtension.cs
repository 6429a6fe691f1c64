/*
 * Declares a COM-visible dual interface, so clients can call these four members either through the
 * vtable or late-bound through IDispatch.
 */
using System;
using System.Runtime.InteropServices;

namespace GlobalInterfaces.BusinessPlatform
{
    [Guid("13F4B0B5-180B-49DF-BAB0-0C83DCB5D2F4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IBusinessPlatformExtension
    {
        bool ServiceCenterV2Enabled();

        void OpenBusinessPortal(int hwndOwner, string urlPortal);

        void LogOnWithUserSetToken(string email, string password);

        void Logout();
    }

}
