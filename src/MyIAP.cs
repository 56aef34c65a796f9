/*
 * Runs iOS in-app purchases through MyStoreKit events and hands receipts to the game server.
 * AddDelegate must run before any purchase so that the three store events reach this singleton.
 * BuyProduct records the order and requests the product list; the list handler buys one unit only
 * if the order's identifier is listed. The purchase handler saves the receipt to a local file and
 * then sends a deliver message. CheckIAPReceipt resends a saved receipt, and ClearIAPReceipt
 * deletes it.
 */
using System.IO;

using UnityEngine;
using LitJson;

/// <summary>
/// Product data delivered by productsLoadedEvent; only identifier is compared when deciding whether
/// to buy.
/// </summary>
public struct StoreKitProduct
{
	public string localizedTitle;
	public string localizedDescription;
	public string priceSymbol;
	public string localPrice;
	public string identifier;
	
	/// <summary>
	/// Formats title and description, then symbol and price separated by a space, then identifier.
	/// </summary>
	public override string ToString ()
	{
		return string.Format ("{0}, {1}, {2} {3}, {4}", (object)localizedTitle, (object)localizedDescription, (object)priceSymbol, (object)localPrice, (object)identifier);
	}
}

public class MyIAP : PureSingleton<MyIAP>
{
	/// <summary>
	/// Store identifier of the order being bought. Only one purchase is tracked at a time, so a new
	/// BuyProduct overwrites both this field and buying_order_id.
	/// </summary>
	string _identifier = string.Empty;
	int buying_order_id; // 要购买的产品
	
	/// <summary>
	/// Each call adds another subscription, so calling it twice makes every handler run twice per
	/// event.
	/// </summary>
	public void AddDelegate()
	{
		MyStoreKit.transactionPurchasedEvent += TakesADelegateIosPaySuccess;
		MyStoreKit.transactionFailedEvent += TakesADelegateIosPayFail;
		MyStoreKit.productsLoadedEvent += ProductsloaedEvent;
	}
	
	public void TransactionComplete()
	{
	}
	
	/// <summary>
	/// 购买一个产品
	/// </summary>
	/// <param name="mBuying_order_id"></param>
	public void BuyProduct( int mBuying_order_id )
	{
		buying_order_id = mBuying_order_id;
		// The order's ios_id becomes the identifier that is later matched against the loaded
		// product list.
		_identifier = DataSet.GetOrder(mBuying_order_id).ios_id;
		Debug.Log ("开始请求购买"+_identifier );
		OutLog.Log("开始请求购买", _identifier);
		// When payments are not allowed, the call ends here with no waiting UI and no dialog.
		if (MyStoreKit.CanMakePayments())
		{
			OutLog.Log("请求产品列表", _identifier);
			UIWaiting.Show(DataSet.world.ios_transaction_time);
			
			MyStoreKit.LoadProducts ();
		}
	}

	#region iOS 交易成功回调
	void TakesADelegateIosPaySuccess(string identifier)
	{
		OutLog.Log("支付成功", identifier);
		
		OutLog.Log("支付完成，请求发货");
		// The reported string is split on '|' and its second field becomes the receipt. The order
		// id comes from the field saved by BuyProduct, not from the store.
		string[] messages = identifier.Split('|');		
		GameWorld.Msg_c2s_iosDeliverOrder body = new GameWorld.Msg_c2s_iosDeliverOrder();
		body.order_id = buying_order_id;
		body.receipt = messages[1];
		
		// The receipt is saved to disk before sending, so CheckIAPReceipt can resend it if
		// delivery does not complete.
		SaveIAPReceipt(body);
		SendIOSDeliverOrder(body);
	}
	#endregion

	#region iOS 交易失败
	void TakesADelegateIosPayFail(string identifier, string msg)
	{
		OutLog.Log("支付失败", identifier, msg);
		Engine.HideWaitingUI();
		UIDialog.Open(DataSet.text("ui_pay_fail"));
	}
	#endregion

	#region 获取产品列表完成
	void ProductsloaedEvent(StoreKitProduct[] products)
	{
		OutLog.Log("获取到产品列表" + products);
		// An empty list and a list without the requested identifier both hide the waiting UI and
		// open a dialog; only a match buys, always with quantity 1.
		if (products.Length > 0)
		{
			if (IsBuy(products))
			{
				MyStoreKit.BuyProductWithIdentifier(_identifier, 1);	
			}
			else
			{
				Engine.HideWaitingUI();	
				UIDialog.Open("非法交易请求，未找到匹配产品");
			}
		}
		else
		{
			Engine.HideWaitingUI();
			OutLog.Log("产品列表为空" + products);
			UIDialog.Open("产品列表为空");
		}
	}
	#endregion

	/// <summary>
	/// 返回此次请求的产品为可交易产品
	/// </summary>
	/// <returns><c>true</c>, if buy was ised, <c>false</c> otherwise.</returns>
	/// <param name="products">Products.</param>
	private bool IsBuy(StoreKitProduct[] products)
	{
		foreach (StoreKitProduct product in products)
		{
			if (product.identifier == _identifier)
			{
				return true;	
			}
		}
		return false;
	}

	private void SendIOSDeliverOrder(GameWorld.Msg_c2s_iosDeliverOrder body)
	{
		// Resets the top-up timeout counter before sending message 99 with the order body.
		TopUpPrizeUtils.overTimeCount = 0;
		Client.Instance.SendMessage( GameWorld.Instance.GetID(), 99, body);
	}


	/// <summary>
	/// 检查本地是否有积压交易
	/// </summary>
	public void CheckIAPReceipt()
	{
		OutLog.Log("检查本地是否有收据未处理");
		GameWorld.Msg_c2s_iosDeliverOrder receipt = GetReceiptData();
		
		// A null result means there was no file or it could not be read, so nothing is sent.
		if (receipt != null)
		{
			OutLog.Log("有未处理的收据，发送服务端处理",Util.ToString(receipt));
			UIWaiting.Show(DataSet.world.ios_transaction_time);
			SendIOSDeliverOrder(receipt);
		}
	}
	
	/// <summary>
	/// 临时存储IOS交易
	/// </summary>
	/// <param name="receipt"></param>
	public void SaveIAPReceipt(GameWorld.Msg_c2s_iosDeliverOrder receipt)
	{
		// Overwrites the file, so only the latest receipt is kept; the receipt is stored in the
		// form produced by Util.Encode.
		File.WriteAllText(this.DataPath, Util.Encode(Util.ToString(receipt)));
		OutLog.Log("保存收据");
	}
	
	public void ClearIAPReceipt()
	{
		File.Delete (this.DataPath);	
		OutLog.Log("清理收据");
	}
	
	/// <summary>
	/// 获取本地保存的交易信息
	/// </summary>
	/// <returns></returns>
	public  GameWorld.Msg_c2s_iosDeliverOrder GetReceiptData()
	{
		// Any exception, such as a missing file or a decode or parse failure, returns null.
		try 
		{
			var doc = File.ReadAllText (this.DataPath);
			var data = Util.ToObject<GameWorld.Msg_c2s_iosDeliverOrder>( Util.Decode (doc) );
			return data;
		}
		catch (System.Exception)
		{
			return null;
		}
	}

	string DataPath
	{
		get
		{
			// Plain concatenation, with no separator inserted between local_datapath and the file
			// name.
			return Engine.local_datapath + "IAPReceipt.txt";
		}
	}
}
