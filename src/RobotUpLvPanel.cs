/*
 * Card level-up panel driven by three exp item buttons (item ids 42, 43 and 44). Pressing a button
 * eats one item at once, and while the button is held Update keeps eating more. Each eat takes the
 * item from the local package and adds its arg1 experience to the card. When the hold ends or an
 * eat fails, EatEnd puts the local count back and sends one upgrade request for the whole batch.
 * OnUpLevelAck then refreshes the views or shows the error.
 */
using UnityEngine;
using System.Collections.Generic;

public class RobotUpLvPanel : MonoBehaviour {

	public GameCard card ;
	public UISprite expbar;
	public UILabel expaddval;
	public BitmapFont level;
	public UITexture[] pillimage;
	public UILabel[] pillnum;
	public UILabel[] pilldecription;
	public UIImageButton[] btnuse;
	public UIImageButton closebtn;

	/// <summary>
	/// The item fed in the current hold and how many of it have been eaten locally. Both are reset
	/// on each press.
	/// </summary>
	private int _selected_item_id;
	private int _selected_item_count;

	public GameObject bkclick;
	
	int		selected_item_left_count()
	{
		return GamePlayer.LocalPlayer.Package.ItemNumber(_selected_item_id) - _selected_item_count;
	}
	void Start () {
        UIEventListener.Get(closebtn.gameObject).onClick = OnBack;
        // onLevelUp is hooked before the first CardInfo call. CardInfo hooks it again for whatever
        // card it is given.
        card.onLevelUp = OnCardLevelUp;
        CardInfo(card);
        UIEventListener.Get(btnuse[0].gameObject).onPress = OnUseTinyExp;
        UIEventListener.Get(btnuse[1].gameObject).onPress = OnUseMidExp;
        UIEventListener.Get(btnuse[2].gameObject).onPress = OnUseBigExp;
        UIEventListener.Get(bkclick.gameObject).onClick = OnBKclick;
	}

	/// <summary>
	/// Returns false when the card cannot take more experience or the item count is zero or less,
	/// which ends the hold in Update.
	/// </summary>
	private bool EatExp()
	{
		if (!card.CanGetExp())
		{
			return false;
		}
		if (GamePlayer.LocalPlayer.Package.ItemNumber(_selected_item_id) <= 0)
		{
			return false;
		}
		GamePlayer.LocalPlayer.Package.items[_selected_item_id - 1]--;
		card.AddExp(DataSet.GetItem(_selected_item_id).arg1) ;
		CardInfo(card);
		_selected_item_count++;
		return true;
	}

	private void EatEnd()
	{
		if (press)
		{
			GamePlayer.Msg_c2s_UpgradeCard msg = new GamePlayer.Msg_c2s_UpgradeCard();
			msg.card = card.GetID();
			msg.item = _selected_item_id;
			msg.number = _selected_item_count;
			// Adds back what EatExp took locally, and the request reports the whole count in
			// msg.number.
			GamePlayer.LocalPlayer.Package.items[_selected_item_id - 1] += _selected_item_count;
			Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_UpgradeCard, msg);
			Engine.ShowWaitingUI();
			press = false;
			time = 0;
			toltime = 0;
		}
	}
		
	/// <summary>
	/// Hold timers. time adds up frame time during a hold, toltime moves the repeat threshold, and
	/// EatEnd zeroes both.
	/// </summary>
	private float time;
	private float toltime;
	private bool press;

	void Update () {
		if (press)
		{
			time += Time.deltaTime;
			// After the immediate eat on press, repeats start once time passes 0.5s and then come
			// every 0.2s: at 0.5, 0.7, 0.9 and so on.
			if (time > toltime + 0.5f)
			{
				if (EatExp() == false)
				{
					EatEnd();
				}
				// Advances by a fixed step rather than resetting, so a slow frame can make the
				// next frames each spend one item to catch up. A hold that ended keeps EatEnd's 0.
				else
					toltime = toltime + 0.2f;
			}
		}
	}

	void OnBKclick(GameObject go)
	{
		SetAct(false);
		UIFactory.Instance.btn0.GetComponent<UIToggle>().value = true;
		UIFactory.Instance.btn0.GetComponent<UIToggle>().startsChecked = true;
	}

	public void OnBack (GameObject go)
	{
		SetAct(false);
		UIFactory.Instance.btn0.GetComponent<UIToggle>().value = true;
		UIFactory.Instance.btn0.GetComponent<UIToggle>().startsChecked = true;
	}

	/// <summary>
	/// Button states are set even when card is null. The card fields below update only for a
	/// non-null card.
	/// </summary>
	public void CardInfo(GameCard card)
	{
		btnuse[0].isEnabled = (GamePlayer.LocalPlayer.Package.ItemNumber(42) != 0);
		btnuse[0].transform.Find("Background").GetComponent<UISprite>().color = GamePlayer.LocalPlayer.Package.ItemNumber(42) != 0?Color.white:Color.gray;
		btnuse[1].isEnabled = (GamePlayer.LocalPlayer.Package.ItemNumber(43) != 0);
		btnuse[1].transform.Find("Background").GetComponent<UISprite>().color = GamePlayer.LocalPlayer.Package.ItemNumber(43) != 0?Color.white:Color.gray;
		btnuse[2].isEnabled = (GamePlayer.LocalPlayer.Package.ItemNumber(44) != 0);
		btnuse[2].transform.Find("Background").GetComponent<UISprite>().color = GamePlayer.LocalPlayer.Package.ItemNumber(44) != 0?Color.white:Color.gray;
		if (card == null) return;
		this.card = card;
		card.onLevelUp = OnCardLevelUp;
		// Bar fill is the current exp over the exp needed for the next level, so 30 of 120 gives
		// 0.25.
		expbar.fillAmount = (float)card.exp / (float)card.GetLevelUpExp();
		expaddval.text = string.Empty;
		level.number = card.level();
		pillimage[0].mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(42).icon);
		pillimage[1].mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(43).icon);
		pillimage[2].mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(44).icon);
		pillnum[0].text = GamePlayer.LocalPlayer.Package.ItemNumber(42).ToString();
		pillnum[1].text = GamePlayer.LocalPlayer.Package.ItemNumber(43).ToString();
		pillnum[2].text = GamePlayer.LocalPlayer.Package.ItemNumber(44).ToString();
        pilldecription[0].text = string.Format("{0}", DataSet.GetItem(42).description);
        pilldecription[1].text = string.Format("{0}", DataSet.GetItem(43).description);
        pilldecription[2].text = string.Format("{0}", DataSet.GetItem(44).description);
	}

	/// <summary>
	/// Sends one item 42 straight to the server without touching the local package or the hold
	/// state.
	/// </summary>
	public void GuideUseExp()
	{
		Engine.ShowWaitingUI();
		GamePlayer.Msg_c2s_UpgradeCard msg = new GamePlayer.Msg_c2s_UpgradeCard();
		msg.card = card.GetID();
		msg.item = 42;
		msg.number = 1;
		Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_UpgradeCard, msg);
	}

	/// <summary>
	/// Pressing down starts a hold for item 42 unless the card is at its limit. Releasing sends a
	/// request only if a hold was running, so a refused press sends nothing.
	/// </summary>
	public void OnUseTinyExp(GameObject go, bool b)
	{
		if (b == true)
		{
			if (card.CanGetExp() == false)
			{
				UIDialog.Open(DataSet.text("ui_max_lv"), null, null);
				return;
			}
			press = true;
			_selected_item_count = 0;
			_selected_item_id = 42;
			EatExp();
		}
		else
		{
			if (!press)
				return;
			EatEnd();
		}
	}
	public void OnUseMidExp(GameObject go, bool b)
	{
		if (b == true)
		{
			if (card.CanGetExp() == false)
			{
				UIDialog.Open(DataSet.text("ui_max_lv"), null, null);
				return;
			}
			press = true;
			_selected_item_count = 0;
			_selected_item_id = 43;
			EatExp();
		}
		else
		{
			if (!press)
				return;
			EatEnd();
		}
	}	
	public void OnUseBigExp(GameObject go, bool b)
	{
		if (b == true)
		{
			if (card.CanGetExp() == false)
			{
				UIDialog.Open(DataSet.text("ui_max_lv"), null, null);
				return;
			}
			press = true;
			_selected_item_count = 0;
			_selected_item_id = 44;
			EatExp();
		}
		else
		{
			if (!press)
				return;
			EatEnd();
		}
	}
		
	public void SetAct(bool b)
	{
		this.gameObject.SetActive(b);
		if(b == true)
		{
			CardInfo(UIFactory.Instance.card);
		}
		else
		{
			return;
		}
	}

	/// <summary>
	/// An empty result string means success. Any other value is looked up as an error key.
	/// </summary>
	public void OnUpLevelAck(Msg msg)
	{
		Engine.HideWaitingUI();
		GamePlayer.Msg_s2c_UpgradeCardAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_UpgradeCardAck>();
		if (string.IsNullOrEmpty(ack.result))
		{
			UIFactory.Instance.UpdataData();
			CardInfo(card);
			updatamarks(card);
		}
		else
		{
			UIDialog.Open(DataSet.GetErrorString(ack.result), null, null);
		}		
	}

	void OnCardLevelUp(GameCard card)
	{
		Debug.Log("OnCardLevelUp");
		// Lowers _level by one to read the previous level's maxhp and atk, then restores it, so
		// the differences can be shown as gains.
		card._level = card.level() - 1;
		int hp = card.maxhp();
		int atk = card.atk();
		card._level = card._level + 1;
		
		UIFactory.Instance.AddAttributeChanged(string.Format (DataSet.text ("ui_hp_add_1"), card.maxhp()-hp));
		UIFactory.Instance.AddAttributeChanged(string.Format (DataSet.text ("ui_atk_add_1"), card.atk()-atk));
		GameObject levelup = (GameObject)Object.Instantiate(Resources.Load("FX/FX_LevelUp"));
		// The level-up effect is parented to the attacker of the current GameMap, cast to
		// GameMapFactory.
		levelup.transform.parent = ((GameMapFactory)GameMap.Instance).attacker.transform;
		levelup.transform.localPosition = Vector3.zero;
		levelup.transform.localScale = Vector3.one;
		levelup.transform.localRotation = Quaternion.identity;
		UIFactory.Instance.CardInfo(card);
		CardInfo(card);
		updatamarks(card);
	}
	
	/// <summary>
	/// spritemark[2] is shown when the card can gain a star with enough items, or can advance.
	/// spritemark[3] is shown when some listed equipment for a slot is usable at the card's level
	/// and is higher than the equipped piece.
	/// </summary>
	public void updatamarks(GameCard c)
	{
		UIFactory.Instance.spritemark[1].SetActive(false);
		UIFactory.Instance.spritemark[2].SetActive(false);
		UIFactory.Instance.spritemark[3].SetActive(false);
		if ((c.star() < 5 && GamePlayer.LocalPlayer.Package.ItemNumber(c.GetCardSS()) >= c.GetAddStarItemCount()) || c.CanAdvance())
		{
			UIFactory.Instance.spritemark[2].SetActive(true);
		}
		bool need = false;
		// Level of the equipped item in each of the four slots, with 0 for an empty slot, so any
		// usable equipment beats an empty slot.
		int[] equiplevel = new int[]{
			c.GetEquipID(0) != 0?DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(0)).arg1).level:0,
			c.GetEquipID(1) != 0?DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(1)).arg1).level:0,
			c.GetEquipID(2) != 0?DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(2)).arg1).level:0,
			c.GetEquipID(3) != 0?DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(3)).arg1).level:0
		};
		for (int i = 0, imax = 4; i < imax; ++i)
		{
			string eqtype = RobotEquipPanel.EquipStr(i);
			List<int> list = PopPanel.CardPartEquipmentsForTips(c, eqtype);
			
			for (int j = 0, jmax = list.Count; j < jmax; ++j)
			{
				if (DataSet.GetEquip(DataSet.GetItem(list[j]).arg1).level <= c.level() && DataSet.GetEquip(DataSet.GetItem(list[j]).arg1).level > equiplevel[i])
				{
					need = true;
				}
			}
		}
		if (need)
		{
			UIFactory.Instance.spritemark[3].SetActive(true);
		}		
	}
}
