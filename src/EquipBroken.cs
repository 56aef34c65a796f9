/*
 * A panel for breaking owned items from UILaboratory.IDN(2) and IDN(8) into kn. CreateEquipBag
 * makes one EquipToBroken tile per item, and those tiles write into eq2brokdic and cangetkn on the
 * shared Instance. Onbroken turns the dictionary into parallel id and count arrays and sends one
 * BreakEquip request. OnBrokenEquipsAck then reports the kn total, clears the selection and
 * rebuilds the tiles.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipBroken : MonoBehaviour {

	public GameObject fatheer;
	public GameObject son;
	public UIImageButton backbtn;
	public UIImageButton  brokenbtn;
	public UILabel wouldgetdiamp;
	public UILabel diamp;
	public int cangetkn;
	public static EquipBroken Instance;

	List<EquipToBroken> etbobj =new List<EquipToBroken>();

	/// <summary>
	/// Maps item id to the count chosen for breaking; tiles remove a key when its count returns to
	/// zero.
	/// </summary>
	public Dictionary<int,int> eq2brokdic =new Dictionary<int, int>(); 

	void Start () {
		UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
		UIEventListener.Get(brokenbtn.gameObject).onClick = OnBroken;

		CreateEquipBag ();
		EqBrokenInfo ();
	}

	void Update () {

	}

	void OnBack(GameObject go)
	{
		Close();
	}

	public void OnBroken(GameObject go)
	{
		UIDialog.Open(DataSet.text("ui_OnBroken"), new string[]{DataSet.text("ui_ok"),DataSet.text("ui_cancel")}
		              , Onbroken);
	}
	
	/// <summary>
	/// Collects item ids from 1 up to the package item array length in ascending order, so keys 3
	/// and 7 give equips [3,7] with their counts.
	/// </summary>
	public void Onbroken(string button)
	{
		if(button==DataSet.text("ui_ok"))
		{
			List<int> eids=new List<int>();
			List<int> nums=new List<int>();
			eids.Clear();
			nums.Clear();
			for (int i = 0,ilen=GamePlayer.LocalPlayer.Package.items.Length; i < ilen; i++) {
				if(eq2brokdic.ContainsKey(i+1))
				{
					eids.Add(i+1);
					nums.Add(eq2brokdic[i+1]);
				}
			}
		
			// The two lists grow together, so count is the number of selected ids; zero shows a
			// dialog and sends nothing.
			int count=eids.Count==nums.Count?eids.Count:0;
			if(count==0)
			{
				UIDialog.Open(DataSet.text("ui_not_select_eq"));
				return;
			}
			
			// The waiting UI stays up until OnBrokenEquipsAck hides it.
			Engine.ShowWaitingUI();
			GamePlayer.Msg_c2s_BreakEquip msg=new GamePlayer.Msg_c2s_BreakEquip();
			msg.equips=eids.ToArray();
			msg.numbers=nums.ToArray();
			Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_BreakEquip, msg);
		}
		else if(button==DataSet.text("ui_cancel"))
		{
			return;
		}
	}

	public void CreateEquipBag()
	{
		if(etbobj.Count != 0)
		{
			for (int i = 0; i < etbobj.Count; i++) {
				EquipToBroken dg=etbobj[i];
				Destroy(dg.gameObject);
			}
			etbobj.Clear();
		}
		List<UILaboratory.IDAndNum> equips= UILaboratory.IDN(2);
		List<UILaboratory.IDAndNum> boxes= UILaboratory.IDN(8);
		equips.AddRange(boxes);

		int count =equips.Count;
		for (int i = 0; i <count; i++) {
			EquipToBroken etb=NGUITools.AddChild(fatheer,son).GetComponent<EquipToBroken>();
			// Four columns and rows 140 apart: tile 6 sits at (70, -5).
			etb.transform.localPosition = new Vector3(-210+i%4*140,135-i/4*140);
			etb.index=equips[i].id;
			etb.name = "Item" + equips[i].id;
			etb.equipid=DataSet.GetItem(equips[i].id).arg1;
			etb.EquipInfo();
			etbobj.Add(etb);
			if(count<8)
				etb.GetComponent<UIDragScrollView>().enabled=false;
		}
	}

	public void EqBrokenInfo()
	{
		diamp.text=string.Format("{0}",GamePlayer.LocalPlayer.kn);
		// Resets the preview text to 0 kn; cangetkn itself is cleared separately in the ack.
		wouldgetdiamp.text=string.Format(DataSet.text("ui_can_get_kn_1"),0);
	}

	public void OnBrokenEquipsAck(Msg msg)
	{
		Engine.HideWaitingUI();
		GamePlayer.Msg_s2c_BreakEquipAck ack=msg.BodyToObject<GamePlayer.Msg_s2c_BreakEquipAck>();
		if(string.IsNullOrEmpty(ack.error)){
			// The dialog shows cangetkn before it is zeroed below, so this order matters.
			UIDialog.Open( string.Format(DataSet.text("ui_broken_success_get_1"),cangetkn));
			diamp.text=string.Format("{0}",GamePlayer.LocalPlayer.kn);
			EqBrokenInfo();
			cangetkn=0;
			// Rebuilding creates fresh tiles with zero selections, matching the cleared
			// dictionary.
			CreateEquipBag ();
			eq2brokdic.Clear();
		}else{
			UIDialog.Open(DataSet.GetErrorString(ack.error));
		}
	}

	public static EquipBroken Open()
	{
		if (Instance != null)
			return Instance;
		
		Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, (GameObject)Resources.Load("EquipBrokenPanel")).GetComponent<EquipBroken>();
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
