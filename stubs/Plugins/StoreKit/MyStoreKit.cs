// Stand-in for the iOS StoreKit bridge: payments are unavailable, no product loads and no purchase succeeds.
using System;
using System.Net;
using System.Net.Sockets;

public static class MyStoreKit
{
    public static event Action<string> transactionPurchasedEvent;
    public static event Action<string, string> transactionFailedEvent;
    public static event Action<StoreKitProduct[]> productsLoadedEvent;

    public static bool CanMakePayments()
    {
        return false;
    }

    public static void LoadProducts()
    {
        if (productsLoadedEvent != null)
            productsLoadedEvent(new StoreKitProduct[0]);
    }

    public static void BuyProductWithIdentifier(string identifier, int quantity)
    {
        if (transactionFailedEvent != null)
            transactionFailedEvent(identifier, "payments unavailable");
    }

    // "address&&ipv6" when the host is an IPv6 address, else "address&&ipv4".
    public static string GetIPv6(string host, string port)
    {
        IPAddress ip;
        bool v6 = IPAddress.TryParse(host, out ip) && ip.AddressFamily == AddressFamily.InterNetworkV6;
        return host + (v6 ? "&&ipv6" : "&&ipv4");
    }
}
