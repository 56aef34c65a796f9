/*
 * A singleton popup listing owned IDN(8) items whose arg2 matches the static diamtype for one
 * card, equipment slot and gem slot. Open stores those values and the slot's current id before
 * Start runs. Start builds the CallProps tiles and enables diamtoken only when that id is above
 * zero. DelegateDiamOnEquip sends a LockDiamond request with the static ItemID, OnDiamToken sends
 * the same request with id 0, and Close clears both statics.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopDiamBag : MonoBehaviour {

	public GameObject father;
	public GameObject son;
	public UIImageButton backbtn;
	public UIImageButton diamtoken;
	public static int diamtype;

	GameCard card;
	int eqpos;
	int soltpos;
	int diamondid;
	List<CallProps> PropsObj=new List<CallProps>();

	public static int ItemID;
	public static PopDiamBag Instance;

	void Start () {
		UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
		UIEventListener.Get(diamtoken.gameObject).onClick = OnDiamToken;

		CreateDiam();
		if(diamondid>0)
		{
			diamtoken.isEnabled=true;
		}
		else
		{
			diamtoken.isEnabled=false;
		}
	}

	void Update () {

	}

	public void DelegateDiamOnEquip()
	{
		Engine.ShowWaitingUI();
		GameCard.Msg_c2s_LockDiamond msg =new GameCard.Msg_c2s_LockDiamond();
		msg.equip_slot=eqpos;
		msg.diamond_slot=soltpos;
		msg.diamond_id=ItemID;
		Client.Instance.SendMessage(card.GetID(), (int)GameCard.MsgType.eMT_c2s_LockDiamond, msg);
	}

	void OnBack(GameObject go)
	{
		Close();
	}

	public void OnDiamToken(GameObject go)
	{
		Engine.ShowWaitingUI();
		GameCard.Msg_c2s_LockDiamond msg =new GameCard.Msg_c2s_LockDiamond();
		msg.equip_slot=eqpos;
		msg.diamond_slot=soltpos;
		msg.diamond_id=0;
		Client.Instance.SendMessage(card.GetID(), (int)GameCard.MsgType.eMT_c2s_LockDiamond, msg);
	}

	public void CreateDiam()
	{
		if(PropsObj.Count != 0)
		{
			for (int i = 0; i < PropsObj.Count; i++) {
				CallProps PD=PropsObj[i];
				Destroy(PD.gameObject);
			}
			PropsObj.Clear();
		}

		List<UILaboratory.IDAndNum> boxes= UILaboratory.IDN(8);
		List<UILaboratory.IDAndNum> diams=new List<UILaboratory.IDAndNum>();

		int boxCount=boxes.Count;
		for (int j = 0; j < boxCount; j++) {
			// Only items whose arg2 equals diamtype are kept; with diamtype 0, only items with
			// arg2 0 remain.
			if(DataSet.GetItem(boxes[j].id).arg2==diamtype)
				diams.Add(boxes[j]);
		}
		int count =diams.Count;
		for (int i = 0; i < count; i++) {
			CallProps PD=NGUITools.AddChild(father,son).GetComponent<CallProps>();
			// Five columns 120 apart and rows 110 apart: tile 7 sits at (-10, -10).
			PD.transform.localPosition = new Vector3(-250+i%5*120,100-i/5*110);
			PD.index=diams[i].id;
			PD.name = "Item" + diams[i].id;
			PD.PropsInfo();
			PropsObj.Add(PD);
			if(boxCount<12)
				PD.GetComponent<UIDragScrollView>().enabled=false;
		}
	}

	/// <summary>
	/// If a popup is already open it is returned without applying the new arguments.
	/// </summary>
	public static PopDiamBag Open(GameCard c,int equipSlot,int gemSlot,int id)
	{
		if (Instance != null)
			return Instance;
		
		Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, (GameObject)Resources.Load("CrystalBagPanel")).GetComponent<PopDiamBag>();
		Instance.card=c;
		Instance.eqpos=equipSlot;
		Instance.soltpos=gemSlot;
		Instance.diamondid=id;
		return Instance;
	}
	
	public static void Close()
	{
		// The statics are cleared even when no popup is open.
		diamtype=0;
		ItemID=0;
		if (Instance == null)
			return;
		
		Destroy(Instance.gameObject);
		Instance = null;
	}
}
