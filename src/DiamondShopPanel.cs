/*
 * A singleton shop panel that lists the player's Shop5 goods as tiles and reports the result of a
 * purchase. Open creates it once under the UI root, Start wires the back button and builds the
 * tiles, and OnBuyAck handles the server's buy reply, reading the static baoshiid to name the item
 * in the analytics event.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiamondShopPanel : MonoBehaviour {

	public GameObject father;
	public GameObject son;
	public UIImageButton backbtn;
	public UILabel diamp;
	public static int baoshiid;
	public static DiamondShopPanel Instance;

	List<DiamGoods> dgobj =new List<DiamGoods>();

	void Start () {
		UIEventListener.Get(backbtn.gameObject).onClick = OnBack;

		CreateDiamGoods();
	}

	void Update () {

	}

	void OnBack(GameObject go)
	{
		Close ();
	}

	public void CreateDiamGoods()
	{
		// Previous tiles are destroyed first so repeated calls do not stack duplicates.
		if(dgobj.Count != 0)
		{
			for (int i = 0; i < dgobj.Count; i++) {
				DiamGoods dg=dgobj[i];
				Destroy(dg.gameObject);
			}
			dgobj.Clear();
		}

		diamp.text = string.Format("{0}",GamePlayer.LocalPlayer.kn);

		int count = GamePlayer.LocalPlayer.Shop5.goods.Length;
		for (int i = 0; i < count; i++) {
			DiamGoods dg=NGUITools.AddChild(father,son).GetComponent<DiamGoods>();
			// Four columns 200 apart and rows 180 apart: item 5 lands at (-100, -50).
			dg.transform.localPosition = new Vector3(-300+i%4*200,130-i/4*180);
			dg.index=i;
			dg.name = "Item" + DataSet.GetShop(GamePlayer.LocalPlayer.Shop5.goods[i]).itemId;
			dg.DiamGoodsInfo();
			dgobj.Add(dg);
			// With fewer than twelve goods, drag-scrolling is turned off on every tile.
			if(count<12)
				dg.GetComponent<UIDragScrollView>().enabled=false;
		}
	}

	public void OnBuyAck(Msg msg)
	{
		Engine.HideWaitingUI();
		
		GameShop.Msg_c2s_BuyItemAck ack=msg.BodyToObject<GameShop.Msg_c2s_BuyItemAck>();
		if(string.IsNullOrEmpty(ack.error)){
			Dictionary<string,object> item=new Dictionary<string,object>();
			// Integer division buckets the level into tens: level 37 gives "30~40".
			string level =string.Format("{0}~{1}",(GamePlayer.LocalPlayer.level/10*10),((GamePlayer.LocalPlayer.level/10)+1)*10);
			item.Add("等级",level);
			item.Add("玩家名", GamePlayer.LocalPlayer.name);
			TalkingDataGA.OnEvent(string.Format("购买宝石:{0}", DataSet.GetItem(baoshiid).name), item);
			// Cleared once the event is reported.
			baoshiid = 0;
			UIDialog.Open(DataSet.text("ui_buy_success_at_store"));
			PopBuyPanel.Close();
			diamp.text = string.Format("{0}",GamePlayer.LocalPlayer.kn);
		}else{
			UIDialog.Open(DataSet.GetErrorString(ack.error));
		}
	}

	/// <summary>
	/// Returns the open panel if there is one; otherwise loads the prefab under the UI root.
	/// </summary>
	public static DiamondShopPanel Open()
	{
		if (Instance != null)
			return Instance;
		
		Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, (GameObject)Resources.Load("CrystalShopPanel")).GetComponent<DiamondShopPanel>();
		return Instance;
	}

	public static void Close()
	{
		if (Instance == null)
			return;
		
		Destroy(Instance.gameObject);
		Instance = null;
	}
}
