using UnityEngine;

/// <summary>
/// Factory tab for adding a star and advancing: the card's soul stone with the count held and the
/// count the next star needs; the star button spends them (P 9), the advance button spends the
/// card's suit parts (P 7); a success shows the card before and after in RobotComparison.
/// </summary>
public class RobotEvolvePanel : MonoBehaviour
{
    public UITexture ssimage;
    public UILabel ssnum;
    public UIImageButton closebtn;
    public UIImageButton starbtn;
    public UIImageButton advancebtn;
    public UILabel goldcost;
    public GameCard card;
    CardValues before;

    void Start()
    {
        UIEventListener.Get(closebtn.gameObject).onClick = OnBack;
        UIEventListener.Get(starbtn.gameObject).onClick = OnAddStar;
        UIEventListener.Get(advancebtn.gameObject).onClick = OnAdvance;
    }

    public void SetAct(bool b)
    {
        this.gameObject.SetActive(b);
    }

    public void CardInfo(GameCard c)
    {
        card = c;
        int have = GamePlayer.LocalPlayer.Package.ItemNumber(c.GetCardSS());
        ssimage.mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(c.GetCardSS()).icon);
        ssnum.text = c.star() < c.GetCardMaxStar() ? string.Format("{0}/{1}", have, c.GetAddStarItemCount()) : have.ToString();
        goldcost.text = c.add_star_gold.ToString();
        advancebtn.gameObject.SetActive(c.NeedAdvance());
    }

    /// <summary>
    /// The card's values as RobotComparison compares them.
    /// </summary>
    static CardValues Values(GameCard c)
    {
        CardValues v = new CardValues();
        v.quarity = c.quality();
        v.hp = c.maxhp();
        v.en = c.maxen();
        v.atk = c.atk();
        v.dex = c.hit();
        v.sp = c.critical();
        v.step = c.movement();
        v.def1 = c.pdef();
        v.def2 = c.mdef();
        v.eva = c.eva();
        v.spirit = c.maxsp();
        return v;
    }

    void OnAddStar(GameObject go)
    {
        before = Values(card);
        GamePlayer.Msg_c2s_AddStar msg = new GamePlayer.Msg_c2s_AddStar();
        msg.card = card.GetID();
        msg.item = card.GetCardSS();
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_AddStar, msg);
        Engine.ShowWaitingUI();
    }

    void OnAdvance(GameObject go)
    {
        before = Values(card);
        GamePlayer.Msg_c2s_AdvanceCard msg = new GamePlayer.Msg_c2s_AdvanceCard();
        msg.card = card.GetID();
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_AdvanceCard, msg);
        Engine.ShowWaitingUI();
    }

    public void OnAddStarAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GamePlayer.Msg_s2c_AddStarAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_AddStarAck>();
        Refresh(ack.result);
    }

    public void OnEvolveAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GamePlayer.Msg_s2c_AdvanceCardAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_AdvanceCardAck>();
        Refresh(ack.result);
    }

    /// <summary>
    /// An empty result redraws the card from the synced data; anything else is an error key.
    /// </summary>
    void Refresh(string result)
    {
        if (string.IsNullOrEmpty(result))
        {
            UIFactory.Instance.UpdataData();
            UIFactory.Instance.CardInfo(card);
            UIFactory.Instance.UpdateMoney();
            UIFactory.Instance.FrushRobots();
            CardInfo(card);
            Commom.updatamarks(card);
            RobotComparison.Open().ValuesInfo(before, card);
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(result), null, null);
        }
    }

    void OnBack(GameObject go)
    {
        SetAct(false);
        UIFactory.Instance.btn0.GetComponent<UIToggle>().value = true;
        UIFactory.Instance.btn0.GetComponent<UIToggle>().startsChecked = true;
    }
}
