using System.Runtime.InteropServices;

namespace Win32
{
    public static class User
    {
        /// <summary>
        /// Synthesizes a key stroke for the virtual-key code bVk; dwFlags 2 (KEYEVENTF_KEYUP)
        /// releases the key.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
    }
}
