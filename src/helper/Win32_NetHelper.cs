/*
 * P/Invoke of wininet InternetGetConnectedState, which returns whether a connection exists and
 * writes connection-type flags into lpdwFlags.
 */
using System.Runtime.InteropServices;

namespace vs.com.dalbero.gardenor.helper
{
    /// <summary>
    /// 網路連線狀態(wininet)
    /// </summary>
    class Win32_NetHelper
    {
        [DllImport("wininet.dll")]
        public static extern bool InternetGetConnectedState(ref uint lpdwFlags, uint dwReserved);
    }
}
