/*
 * Lets the player browse super-evolution recipes from DataSet.super_evolution and request one from
 * the server. Start builds one toggle card per recipe; picking a card, or stepping with next or
 * previous, goes through Select and OnSelectCard into UpdateUI, which stores the recipe id in
 * _ev_id and fills in the target, materials, gold cost and model. The evolve button sends _ev_id
 * to the server, and OnSuperEvolutionAck shows either the result popup or an error dialog. Open
 * and Close keep a single instance in the static Instance field.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPanelSuperEvolution : MonoBehaviour {

	public Card_IQS target_card_prefab;
	public GameObject targets_root;
	private List<Card_IQS> targets = new List<Card_IQS>();
	public GameObject[] target_stars;
	public UILabel target_name;
	public Card_IQSN[] material_cards;

	public GameObject btnSuperEvolution;
	public GameObject btnClose;

	public UILabel label_gold;
	public UILabel label_description;
	public UITexture Model;

	GameObject IFType3;
	GameObject IFType4;
	public GameObject btnNext;
	public GameObject btnPrev;

	int _ev_id;
    /// <summary>
    /// A one-shot request for which recipe to show first. Start consumes it and resets it to 0.
    /// </summary>
    public static int selected_index = 0;


	public static UIPanelSuperEvolution Instance;
	void Awake()
	{
		IFType3=transform.Find ("IfType/IfType3").gameObject;
		IFType4=transform.Find ("IfType/IfType4").gameObject;

		Model.gameObject.AddComponent<HandBookDetailRantor>();
	}
    // Use this for initialization
    void Start()
    {

		for(int i=0;i<DataSet.super_evolution.Count;i++)
		{
			var ese=DataSet.super_evolution[i];
			var card=NGUITools.AddChild(targets_root,target_card_prefab.gameObject).GetComponent<Card_IQS>();
			card.Init(ese.id);
			UIEventListener.Get(card.gameObject).onClick=OnSelectCard;
			targets.Add (card);
		}
		targets_root.GetComponent<UIGrid>().Reposition();

        UIEventListener.Get(btnSuperEvolution).onClick = OnSuperEvolution;
		UIEventListener.Get (btnClose).onClick = OnClose;
		UIEventListener.Get (btnNext).onClick = OnNext;
		UIEventListener.Get (btnPrev).onClick = OnPrev;

        Select(selected_index);
        selected_index = 0;
	}

    /// <summary>
    /// Turns on the card's toggle and refreshes the details exactly as a click would.
    /// </summary>
    void Select(int index)
    {
        var card = targets[index];
        var cardToggle = card.GetComponent<UIToggle>();
        cardToggle.value = true;
        OnSelectCard(card.gameObject);
    }


	/// <summary>
	/// Treats _ev_id minus one as the current list position, steps back once and wraps around. For
	/// example, _ev_id 1 gives 0, then -1, which wraps to Count-1.
	/// </summary>
	void OnPrev(GameObject go)
	{
		int next_index=_ev_id-1;
		next_index--;
		if(next_index<0)next_index=DataSet.super_evolution.Count-1;
        Select(next_index);
	}

	/// <summary>
	/// Uses the same position as OnPrev and steps forward. When _ev_id equals Count, the index
	/// becomes Count and wraps to 0.
	/// </summary>
	void OnNext(GameObject go)
	{
		int next_index=_ev_id-1;
		next_index++;
		if(next_index>=DataSet.super_evolution.Count)next_index=0;
        Select(next_index);
	}

	void OnClose(GameObject go)
	{
		Close ();
		UIHandBookPanel.Open ();
	}

    /// <summary>
    /// An empty error means success: the robot popup opens, and a non-zero item_num is passed to it
    /// before NewRobotInfo runs. Any error string is looked up and shown in a dialog.
    /// </summary>
    public void OnSuperEvolutionAck(Msg msg)
    {
        Engine.HideWaitingUI();
        var body = msg.BodyToObject<GamePlayer.Msg_s2c_SuperEvolutionAck>();
        if (string.IsNullOrEmpty(body.error))
        {
            PopGetRobotPanel2.Open();
            if(body.item_num!=0)
            {
                PopGetRobotPanel2.Instance.ishave=true;
                PopGetRobotPanel2.Instance.state2num=body.item_num;
            }
            PopGetRobotPanel2.Instance.NewRobotInfo(body.card_id, body.card_star);
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(body.error),null,null);
        }
    }

	void OnSuperEvolution(GameObject go)
	{
		GamePlayer.Msg_c2s_SuperEvolution body = new GamePlayer.Msg_c2s_SuperEvolution ();
		body.se_id = _ev_id;
        // The waiting UI stays up until OnSuperEvolutionAck hides it.
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_SuperEvolution, body);
		Engine.ShowWaitingUI();
	}

	/// <summary>
	/// Type 2 shows IFType3 and type 3 shows IFType4. Every other type, including 1 or lower,
	/// leaves both hidden.
	/// </summary>
	void OnSelectCard(GameObject go)
	{
		Card_IQS card = go.GetComponent<Card_IQS>();
		UpdateUI (card.ev_id);
		if(card.type>1)
		{
			IFType3.SetActive (card.type == 2);
			IFType4.SetActive (card.type == 3);
		}else{
			IFType3.SetActive(false);
			IFType4.SetActive(false);
		}
	}
	


	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Always walks ten entries, so target_stars must hold at least ten.
	/// </summary>
	public void SetAllStarHide()
	{
		for(int i=0;i<10;i++)
		{
			target_stars[i].SetActive(false);
		}
	}

	/// <summary>
	/// Displays the recipe with this id and remembers it for the evolve request. star_target is
	/// 1-based, so a star_target of 5 lights target_stars[4].
	/// </summary>
	public void UpdateUI(int ev_id)
	{
		_ev_id = ev_id;
		var ese = DataSet.GetSuperEvolution(ev_id);
		SetAllStarHide ();
		target_stars[ese.star_target-1].gameObject.SetActive(true);
        target_name.text = DataSet.GetCard(ese.card_target).name;

		material_cards[0].Init (ese.card1, ese.star1);
		material_cards[1].Init (ese.card2, ese.star2);
		material_cards[2].Init (ese.card3, ese.star3);
		label_gold.text = string.Format (DataSet.text("ui_cost_jb_1"), ese.gold);
		label_description.text = ese.description;
		UIActorModle.Instance.ShowCardModel (ese.card_target);
	}

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Reuses the live instance if there is one; otherwise it loads the prefab under the UI root.
    /// </summary>
    public static UIPanelSuperEvolution Open()
    {
        if (Instance != null)
            return Instance;
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIPanelSuperEvolution") as GameObject).GetComponent<UIPanelSuperEvolution>();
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
