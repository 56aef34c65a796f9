using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Factory tab with the card's four equipment slots; a slot opens PopPanel with what fits it.
/// </summary>
public class RobotEquipPanel : MonoBehaviour
{
    public UITexture[] equipimage;
    public GameObject[] marks;
    public UIImageButton closebtn;
    public GameCard card;
    public int solt;

    void Start()
    {
        UIEventListener.Get(closebtn.gameObject).onClick = OnBack;
        for (int i = 0; i < 4; i++)
        {
            UIEventListener.Get(equipimage[i].gameObject).onClick = OnSlot;
        }
    }

    /// <summary>
    /// Item ids of every equipment for the slot, joined with '|'.
    /// </summary>
    public static string EquipStr(int slot)
    {
        List<string> ids = new List<string>();
        foreach (config_item it in DataSet.item)
        {
            if (it.type == config_item.Ttype.EQUIP && DataSet.GetEquip(it.arg1).slot == slot)
            {
                ids.Add(it.id.ToString());
            }
        }
        return string.Join("|", ids.ToArray());
    }

    public void SetAct(bool b)
    {
        this.gameObject.SetActive(b);
    }

    public void CardInfo(GameCard c)
    {
        card = c;
        for (int i = 0; i < 4; i++)
        {
            equipimage[i].mainTexture = c.GetEquipID(i) != 0 ? ResourceManager.LoadIcon(DataSet.GetItem(c.GetEquipID(i)).icon) : null;
        }
    }

    /// <summary>
    /// Marks each slot for which the card can wear a higher-level equipment than the one it holds.
    /// </summary>
    public void UpdataMark()
    {
        for (int i = 0; i < 4; i++)
        {
            int level = card.GetEquipID(i) != 0 ? card.GetEquip(i).level : 0;
            bool better = false;
            foreach (int id in PopPanel.CardPartEquipmentsForTips(card, EquipStr(i)))
            {
                int lv = DataSet.GetEquip(DataSet.GetItem(id).arg1).level;
                if (lv <= card.level() && lv > level)
                {
                    better = true;
                }
            }
            marks[i].SetActive(better);
        }
    }

    void OnSlot(GameObject go)
    {
        for (int i = 0; i < 4; i++)
        {
            if (go == equipimage[i].gameObject)
            {
                solt = i;
            }
        }
        PopPanel.Open(solt).CardPartEquipments(card, EquipStr(solt), card.GetEquipID(solt));
    }

    void OnBack(GameObject go)
    {
        SetAct(false);
        UIFactory.Instance.btn0.GetComponent<UIToggle>().value = true;
        UIFactory.Instance.btn0.GetComponent<UIToggle>().startsChecked = true;
    }
}
