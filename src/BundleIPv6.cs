using System;
using System.Net.Sockets;

public class BundleIPv6 : PureSingleton<BundleIPv6>
{
    /// <summary>
    /// Defaults to the given address over IPv4; it switches only when the native lookup answers
    /// "address&amp;&amp;ipv6".
    /// </summary>
    public void GetIPType(string serverIp, string serverPorts, out string newServerIp, out AddressFamily mIPType)
    {
        mIPType = AddressFamily.InterNetwork;
        newServerIp = serverIp;

        try
        {
            string mStringTemp = MyStoreKit.GetIPv6(serverIp, serverPorts);
            if (!string.IsNullOrEmpty(mStringTemp))
            {
                string[] mArrayTemp = System.Text.RegularExpressions.Regex.Split(mStringTemp, "&&");

                // Replies with fewer than two parts, or any other type, keep the IPv4 defaults.
                if (mArrayTemp != null && mArrayTemp.Length >= 2)
                {
                    string ipType = mArrayTemp[1];
                    if (ipType == "ipv6")
                    {
                        newServerIp = mArrayTemp[0];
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
