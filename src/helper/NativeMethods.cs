/*
 * P/Invoke of user32 keybd_event; dwFlags selects press or release, so a full keystroke takes two
 * calls.
 */
using System;
using System.Runtime.InteropServices;

namespace vs.com.dalbero.gardenor.helper
{
    /// <summary>
    /// 模擬按鍵(user32)，用於喚醒螢幕
    /// </summary>
    class NativeMethods
    {
        [DllImport("user32.dll")]
        public static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, IntPtr dwExtraInfo);
    }
}
