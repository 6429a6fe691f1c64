using System.Runtime.InteropServices;

namespace Lannetra.Common.WebHelp
{
    internal static class NativeMethods
    {
        public enum VirtualKeyStates
        {
            VK_SHIFT = 0x10,
            VK_CONTROL = 0x11,
        }

        [DllImport("user32.dll")]
        public static extern short GetKeyState(VirtualKeyStates nVirtKey);
    }
}
