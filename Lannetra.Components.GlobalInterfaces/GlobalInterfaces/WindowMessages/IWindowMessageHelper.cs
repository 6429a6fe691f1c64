using System;
using System.Collections;

namespace GlobalInterfaces.WindowMessages
{
    /// <summary>
    /// C# Wrapper Class for WindowMessages
    /// </summary>
    public interface IWindowMessageHelper
    {
        /// <summary>
        /// Sends a WM_ Message to a Windows by given HWND
        /// </summary>
        /// <param name="hWnd">HWND from window</param>
        /// <param name="Msg">Message Id</param>
        /// <param name="wParam">additional params</param>
        /// <param name="lParam">additional params (LPARAM)</param>
        /// <returns>Depends on wParam and lParam</returns>
        int SendWindowsMessage(int hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// Handles are exchanged as int here and as IntPtr in GetWindowText, so callers convert
        /// between the two.
        /// </summary>
        int GetWindowId(string className, string windowName);
        ArrayList GetWindows();
        string GetWindowText(IntPtr hWnd);
        /// <summary>
        /// The return value reports whether the window was found and brought to the front.
        /// </summary>
        bool BringToFront(int hWnd);
        bool BringToFrontByTitle(string title);
    }
}
