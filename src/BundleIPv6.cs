/*
 * Asks the native store kit for an IPv6 form of a server address and reports which address and
 * socket family to use; by default it returns the given address over IPv4.
 */
using System;
using System.Net.Sockets;

public class BundleIPv6 : PureSingleton<BundleIPv6>
{
    public void GetIPType(string serverIp, string serverPorts, out string newServerIp, out AddressFamily mIPType)
    {
        mIPType = AddressFamily.InterNetwork;
        newServerIp = serverIp;

        try
        {
            string reply = MyStoreKit.GetIPv6(serverIp, serverPorts);
            if (!string.IsNullOrEmpty(reply))
            {
                // The reply is split on the literal "&&". Only when its second part is "ipv6" does
                // the first part replace the address, so "addr&&ipv6" gives "addr" with
                // InterNetworkV6. Any exception is logged and leaves the IPv4 defaults.
                string[] parts = System.Text.RegularExpressions.Regex.Split(reply, "&&");

                if (parts != null && parts.Length >= 2)
                {
                    string ipType = parts[1];
                    if (ipType == "ipv6")
                    {
                        newServerIp = parts[0];
                        mIPType = AddressFamily.InterNetworkV6;
                    }
                }
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("GetIPv6 error:" + e);
        }
    }
}
