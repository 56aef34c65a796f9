using UnityEngine;

/// <summary>
/// Goods row of ShopPanel. shoptype is the shop that the buy popup (PopBuyPanel) buys from: 0-3 the
/// ShopN objects, -1 the crystal shop.
/// </summary>
public class CallGoods : MonoBehaviour {
    public static int shoptype;
}
