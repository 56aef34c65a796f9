/*
 * Builds and tracks the grid of UIMercenary entries for the union screen and forwards clicks on
 * them through onSelectMercenary.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMercenaryList : MonoBehaviour {
	public UIGrid MercenaryListRoot;
	public UIMercenary mercenaryPrefab;
	public delegate void EventSelectMercenary(UIMercenary mc);
	public EventSelectMercenary onSelectMercenary;

	private List<UIMercenary> list;


	public List<UIMercenary> MercenaryList
	{
		get{return list;}
	}
	void Awake()
	{
		// Created in Awake so that MercenaryList and the update methods have a list before Start
		// runs.
		list = new List<UIMercenary>();
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void UpdateMercenaryState(GameUnion.MercenaryInfo mc)
	{
		foreach(UIMercenary m in list)
		{
			// Matches by card id and re-runs Init on the first match only; with no match nothing
			// changes.
			if(m.mc.card.id == mc.card.id)
			{
				m.Init(mc);
				return;
			}
		}
	}

	public void UpdateMercenaryList()
	{
		for(int i=0;i<list.Count;i++)
		{
			GameObject.Destroy(list[i].gameObject);
		}

		list.Clear();
		List<GameUnion.MercenaryInfo> mcs = UIUnion.Instance.GetMercenaryList();
		for(int i=0;i<mcs.Count;i++)
		{


			// Members below Colonel see only the mercenaries they own; higher ranks see all of
			// them.
			if(UIUnion.Instance.LocalMember.level < (int)GameUnion.LevelType.Colonel && mcs[i].owner.pi.id != GamePlayer.LocalPlayer.GetID())
			{
				continue;
			}
			UIMercenary t = NGUITools.AddChild(MercenaryListRoot.gameObject,mercenaryPrefab.gameObject).GetComponent<UIMercenary>();
			t.Init(mcs[i]);
			list.Add(t);
			UIEventListener.Get(t.gameObject).onClick = OnSelected;
		}

		// Asks the UIGrid to lay out the new children.
		MercenaryListRoot.repositionNow = true;
	}

	void OnSelected(GameObject go)
	{
		if(onSelectMercenary != null)
		{
			onSelectMercenary(go.GetComponent<UIMercenary>());
		}
	}

	public UIMercenary GetSelected()
	{


		// Takes the active toggle of group 1, so the mercenary toggles must use that group; with
		// none active, nothing is selected.
		UIToggle toggle = UIToggle.GetActiveToggle(1);
		return toggle != null ? toggle.GetComponent<UIMercenary>() : null;
	}
}
