/*
 * Returns the first IPv4 address that DNS lists for this machine's host name, or null if there is
 * none; IPv6 addresses are skipped.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace vs.com.dalbero.gardenor.fdr.util
{
    class NetworkHelper
    {
        public static String GetLocalIPAddress()
        {
            IPHostEntry host;
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            return null;
        }
    }
}
