/*
 * Static helpers shared by UI code. They map a quality index to a sprite name, format seconds as a
 * clock, build an equipment stat-bonus string, toggle a card's notification marks, check the local
 * player's diamonds and close a fixed set of panels. Config is read through DataSet and player
 * state through GamePlayer.LocalPlayer, while updatamarks writes to UIFactory.Instance.spritemark.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class Commom : MonoBehaviour
{
	public static string QtyMark(int c)
	{
		// Indices 0 to 8 map to sprite names; any other value gives an empty string.
		switch (c)
		{
		case 0:
			return "09说明界面_阶位C";
            case 1:
			return "09说明界面_阶位B";
		case 2:
            return "09说明界面_阶位A";
		case 3:
            return "09说明界面_阶位S";
		case 4:
            return "09说明界面_阶位SS";
        case 5:
            return "09说明界面_阶位SSS";
		case 6:
			return "09说明界面_阶位4S";
		case 7:
			return "09说明界面_阶位5S";
		case 8:
			return "09说明界面_阶位max";
		}
		return string.Empty;
	}

	public static string TimesCounter(float t)
	{
		// t is truncated to whole seconds before it is split. For 3725.9 that is 3725, giving 1
		// hour, 3725 % 3600 / 60 = 2 minutes and 5 seconds, so "01:02:05". D2 pads to two digits
		// but does not cap hours above 99.
		int hours = (int)t / 3600;
		int minutes = (int)t % 3600 / 60;
		int seconds = (int)t % 3600 % 60;
		return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
	}

	public static string GetDiamondValue(int itemId)
	{
		// The item's arg1 is used as the equip id. Each nonzero bonus appends its label text and
		// then the value, in this fixed order and with no separator added, so an equip without
		// bonuses yields an empty string.
		config_item item = DataSet.GetItem(itemId);
		string text = string.Empty;
		config_equip equip = DataSet.GetEquip(item.arg1);
		if (equip.maxhpPlus != 0)
		{
			text = text + DataSet.text("ui_hp_add_color") + equip.maxhpPlus;
		}
		if (equip.atkPlus != 0)
		{
			text = text + DataSet.text("ui_atk_add_color") + equip.atkPlus;
		}
		if (equip.enPlus != 0)
		{
			text = text + DataSet.text("ui_nl_add_color") + equip.enPlus;
		}
		if (equip.hitPlus != 0)
		{
			text = text + DataSet.text("ui_mz_add_color") + equip.hitPlus;
		}
		if (equip.evaPlus != 0)
		{
			text = text + DataSet.text("ui_sb_add_color") + equip.evaPlus;
		}
		if (equip.criticalPlus != 0)
		{
			text = text + DataSet.text("ui_bj_add_color") + equip.criticalPlus;
		}
		if (equip.pdefPlus != 0)
		{
			text = text + DataSet.text("ui_wf_add_color") + equip.pdefPlus;
		}
		if (equip.mdefPlus != 0)
		{
			text = text + DataSet.text("ui_ff_add_color") + equip.mdefPlus;
		}
		if (equip.movement != 0)
		{
			text = text + DataSet.text("ui_ydl_add_color") + equip.movement;
		}
		if (equip.hp_recover != 0)
		{
			text = text + DataSet.text("ui_hp_recover_add_color") + equip.hp_recover;
		}
		if (equip.en_recover != 0)
		{
			text = text + DataSet.text("ui_nl_recover_add_color") + equip.en_recover;
		}
		if (equip.rage_recover != 0)
		{
			text = text + DataSet.text("ui_ql_recover_add_color") + equip.rage_recover;
		}
		return text;
	}

	public static void updatamarks(GameCard c)
	{
		// Marks 1 to 3 are hidden first, so each call recomputes them; mark 1 is only hidden here,
		// and index 0 is left as is.
		UIFactory.Instance.spritemark[1].SetActive(false);
		UIFactory.Instance.spritemark[2].SetActive(false);
		UIFactory.Instance.spritemark[3].SetActive(false);
        // Mark 2 shows when the card is under 5 stars and the player holds at least the star-up
        // count of the GetCardSS item, or when the card can advance.
        if ((c.star() < 5 && GamePlayer.LocalPlayer.Package.ItemNumber(c.GetCardSS()) >= c.GetAddStarItemCount()) || c.CanAdvance())
        {
            UIFactory.Instance.spritemark[2].SetActive(true);
        }
        bool hasBetterEquip = false;
        // Current equip level per slot, with 0 for an empty slot, so any candidate with a positive
        // level beats it.
        int level = (c.GetEquipID(0) != 0) ? DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(0)).arg1).level : 0;
        int level2 = (c.GetEquipID(1) != 0) ? DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(1)).arg1).level : 0;
        int level3 = (c.GetEquipID(2) != 0) ? DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(2)).arg1).level : 0;
        int level4 = (c.GetEquipID(3) != 0) ? DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(3)).arg1).level : 0;
        int[] array = new int[]
        {
            level,
            level2,
            level3,
            level4
        };
        for (int i = 0; i < 4; i++)
        {
            string text = RobotEquipPanel.EquipStr(i);
            List<int> list = PopPanel.CardPartEquipmentsForTips(c, text);
            int count = list.Count;
            for (int j = 0; j < count; j++)
            {
                // A candidate counts only if its level is no higher than the card's and beats the
                // slot's current level. With card level 30 and slot level 20, a level 25 candidate
                // sets the flag but a level 35 one does not.
                if (DataSet.GetEquip(DataSet.GetItem(list[j]).arg1).level <= c.level())
                {
                    if (DataSet.GetEquip(DataSet.GetItem(list[j]).arg1).level > array[i])
                    {
                        hasBetterEquip = true;
                    }
                }
            }
        }
        if (hasBetterEquip)
        {
            UIFactory.Instance.spritemark[3].SetActive(true);
        }
    }

    public static bool EnoughDiamond(int dia)
	{
		// An equal balance counts as enough.
		return GamePlayer.LocalPlayer.diamond >= dia;
	}

	public static void Debug(string s)
	{
	}

	public static void Debug(int s)
	{
	}

	public static void Debug(float s)
	{
	}

	public static void Close()
	{
		MainTable.Close();
		UISharePanel.Close();
		UIPanelSuperEvolution.Close();
		UIRelics.Close();
		UIDiamondSystemPanel.Close();
		TopUpPanel.Close();
		UIDaySignPanel.Close();
		NationalDay.Close();
		UIWorldBoss.Close();
		UIFirstTopUpPanel.Close();
		UIVipShopPanel.Close();
		UIHandBookPanel.Close();
		UISuperMirrorPanel.Close();
		UILuckyPrizePanel.Close();
		UIFuliPanel.Close();
		UIFriendsPanel.Close();
		UIPilotPanel.Close();
		SystemSetPanel.Close();
		UICarbon.Close();
		UIFighting.Close();
		UIJJC.Close();
		GainCardPanel.Close();
		ShopPanel.Close();
		UIVFighting.Close();
		UIFactory.Close();
		UILaboratory.Close();
		TaskPanel.Close();
		UIPanelGroup.Close();
		UIPanelMailBox.Close();
		UIUnion.Close();
		TradePanel.Close();
		BuyAttentionPanel.Close();
	}
}

/// <summary>
/// Plain set of integer card stats with no behaviour of its own.
/// </summary>
public class CardValues
{
    public int quarity;

    public int hp;

    public int en;

    public int atk;

    public int dex;

    public int sp;

    public int step;

    public int def1;

    public int def2;

    public int eva;

    public int spirit;
}
