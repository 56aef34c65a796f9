/*
 * One selectable item tile in the EquipBroken panel. A tap adds one to the count to break, the
 * delete button removes one, and holding the tile repeats the add at a shrinking interval. Every
 * change is mirrored into cangetkn and eq2brokdic on EquipBroken.Instance, so that panel must be
 * open while tiles exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipToBroken : MonoBehaviour {

	public UIButton deletebtn;
	public UITexture icon;
	public UILabel num;

	/// <summary>
	/// index is the package item id; equipid is the equipment record whose kn is added per unit.
	/// </summary>
	public int index;
	public int equipid;

	int selectnum;

	/// <summary>
	/// Hold timers: alltime is the total held time, time drives each repeat, and speed is the
	/// repeat interval.
	/// </summary>
	float alltime;
	float time;
	bool held=false;
	float speed=0.1f;

	// Use this for initialization
	void Start () {
		UIEventListener.Get(deletebtn.gameObject).onClick = OnDel;
	}
	
	// Update is called once per frame
	void Update () {
		if(held)
		{
			alltime+=Time.deltaTime;
			time+=Time.deltaTime;
			// The first repeat comes after 1.1 s held; time then restarts at 1, so later repeats
			// come every speed seconds.
			if(time>1+speed)
			{
				if(selectnum<GamePlayer.LocalPlayer.Package.ItemNumber(index))
				{
					// The hold path updates cangetkn and the dictionary but not the panel's
					// preview label, which OnPress refreshes on release.
					int countkn=EquipBroken.Instance.cangetkn+=DataSet.GetEquip(equipid).kn;
					selectnum++;
					EquipBroken.Instance.eq2brokdic[index]=selectnum;
					Commom.Debug(countkn);
					time=1f;
				}
			}
			// From 3 to 4 s, 6 to 7 s and so on, speed drops by 0.015 each frame until it is no
			// longer positive; after that a repeat fires every frame.
			if(alltime>1)
			{
				if((int)alltime%3==0 && speed>0)
					speed-=0.015f;
			}
			num.text=string.Format("{0}/{1}",selectnum,GamePlayer.LocalPlayer.Package.ItemNumber(index));
		}
	}

	public void EquipInfo()
	{
		icon.mainTexture=ResourceManager.LoadIcon(DataSet.GetItem(index).icon);
		num.text=string.Format("{0}/{1}",selectnum,GamePlayer.LocalPlayer.Package.ItemNumber(index));
	}

	void OnDel(GameObject go)
	{
		// The count never goes below zero; at zero the id is dropped from eq2brokdic so Onbroken
		// does not send it.
		if(selectnum>0)
		{
			EquipBroken.Instance.cangetkn-=DataSet.GetEquip(equipid).kn;
			EquipBroken.Instance.wouldgetdiamp.text=string.Format(DataSet.text("ui_can_get_kn_1"),EquipBroken.Instance.cangetkn);
			Commom.Debug(EquipBroken.Instance.cangetkn);
			selectnum--;
			num.text=string.Format("{0}/{1}",selectnum,GamePlayer.LocalPlayer.Package.ItemNumber(index));
			if(! EquipBroken.Instance.eq2brokdic.ContainsKey(index))
			{
				EquipBroken.Instance.eq2brokdic.Add(index,selectnum);
				if(selectnum==0)
				{
					EquipBroken.Instance.eq2brokdic.Remove(index);
				}
			}
			else
			{
				EquipBroken.Instance.eq2brokdic[index]=selectnum;
				if(selectnum==0)
				{
					EquipBroken.Instance.eq2brokdic.Remove(index);
				}
			}
		}
	}

	void OnClick()
	{
		// The selection is capped at the amount owned.
		if(selectnum<GamePlayer.LocalPlayer.Package.ItemNumber(index))
		{
			EquipBroken.Instance.cangetkn+=DataSet.GetEquip(equipid).kn;
			EquipBroken.Instance.wouldgetdiamp.text=string.Format(DataSet.text("ui_can_get_kn_1"),EquipBroken.Instance.cangetkn);
			Commom.Debug(EquipBroken.Instance.cangetkn);
			selectnum++;
			num.text=string.Format("{0}/{1}",selectnum,GamePlayer.LocalPlayer.Package.ItemNumber(index));
			if(! EquipBroken.Instance.eq2brokdic.ContainsKey(index))
				EquipBroken.Instance.eq2brokdic.Add(index,selectnum);
			else
				EquipBroken.Instance.eq2brokdic[index]=selectnum;
		}
	}

	/// <summary>
	/// Release refreshes the panel preview and resets the hold timers to their starting values.
	/// </summary>
	void OnPress(bool p)
	{
		if (p) {
			held=true;
		}
		else
		{
			EquipBroken.Instance.wouldgetdiamp.text=string.Format(DataSet.text("ui_can_get_kn_1"),EquipBroken.Instance.cangetkn);
			held=false;
			time=0;
			alltime=0;
			speed=0.1f;
			return;
		}
	}
}
