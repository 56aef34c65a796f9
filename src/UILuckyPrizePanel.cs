/*
 * Runs a lucky-draw screen. Start wires the buttons, lays out the prizes on show and asks the
 * server for draw info. The info ack fills in the prize pool, the half-price count, the single
 * price, the money and the winners' log. A single or ten draw plays the machine animation for two
 * seconds when diamonds suffice, then sends the draw request. The draw ack restores the machine
 * and asks for info again, so the whole screen refreshes from the server. The logs button requests
 * the player's own draw logs, which GetSelfChouJiangLogsAck shows. Open and Close keep one panel
 * in the static Instance.
 */
using UnityEngine;
using static GamePlayer;

public class UILuckyPrizePanel : MonoBehaviour {
    public GameObject father;
    public GameObject son;
    public UIImageButton rulebtn;
    public UILabel acttime;
    public UIImageButton buyone;
    public UIImageButton buyten;
    public UIImageButton backbtn;
    public UIImageButton mybuylog;
    public UILabel halfbuycount;
    public UILabel acttimeshow;
    public UILabel superegg_diamond;
    public UILabel luckierlogs;
    public PopRolePanel rulepanel;
    public UILabel logs;
    public GameObject bubble;

    public PopChouJiangLogs mylogspanel;
    public UILabel gold;
    public UILabel diamond;
    public UILabel[] price;
    public GameObject machinebase;
    public GameObject machineanimation;

    /// <summary>
    /// Set by Open and cleared by Close and OnDestroy.
    /// </summary>
    public static UILuckyPrizePanel Instance;
	// Use this for initialization
	void Start () {
        UIEventListener.Get(rulebtn.gameObject).onClick = OnRules;
        UIEventListener.Get(buyone.gameObject).onClick = OnOne;
        UIEventListener.Get(buyten.gameObject).onClick = OnTen;
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
        UIEventListener.Get(mybuylog.gameObject).onClick = OnLogs;
        CreateItemsToShow();
        Engine.ShowWaitingUI();
        // The waiting UI shown here is hidden by OnGetLuckyChouJiangInfoAck.
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)Msg.Message.MSG_GET_LUCKYCHOUJIANGINFO, null);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnGetLuckyChouJiangInfoAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameWorld.Msg_s2c_GetLuckyChouJiangInfoAck ack = msg.BodyToObject<GameWorld.Msg_s2c_GetLuckyChouJiangInfoAck>();
        // An empty error means success; otherwise the error's text opens in a dialog and the
        // labels keep their old values.
        if (string.IsNullOrEmpty(ack.error))
        {
            superegg_diamond.text = string.Format("{0}", ack.storeDiamond);
            // Half-price draws left today are the daily maximum minus today's count. With a
            // maximum of 3 and 1 used, 2 remain and price[0] shows half the single price in green;
            // at 0 it shows the full price uncoloured.
            halfbuycount.text = string.Format(DataSet.text("ui_half_count_1"), DataSet.world.choujiang_max_half_diamond_count - LocalPlayer.onsale_choujiang_count_today);
            price[0].text = DataSet.world.choujiang_max_half_diamond_count - LocalPlayer.onsale_choujiang_count_today == 0 ? DataSet.world.luckyprize_choujiang_diamond.ToString() : string.Format("[00ff00]{0}", DataSet.world.luckyprize_choujiang_diamond / 2);
            UpdateMoney();

            luckierlogs.text = string.Empty;
            if (ack.Luckiers_logs != null)
            {
                for (int i = 0; i < ack.Luckiers_logs.Count; i++)
                {
                    luckierlogs.text += ack.Luckiers_logs[i] + "\n";
                    // The collider is resized after each appended line so the label's touch area
                    // keeps up with the growing text.
                    luckierlogs.GetComponent<UIWidget>().ResizeCollider();
                }
            }
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error));
        }
    }

    public void OnRules(GameObject go)
    {
        rulepanel.gameObject.SetActive(true);
        rulepanel.transform.Find("Label").GetComponent<UILabel>().text = DataSet.world.rule_Lucky_ChouJiang;
    }

    public void OnOne(GameObject go)
    {
        Engine.ShowWaitingUI();
        // Checks the same price that price[0] shows: half while half-price draws remain, full
        // otherwise. With enough diamonds the request is sent two seconds later so the animation
        // can play; without them it goes at once with no animation. Either way the waiting UI
        // stays until the info ack that follows the draw ack.
        if (DataSet.world.choujiang_max_half_diamond_count - LocalPlayer.onsale_choujiang_count_today != 0 )
        {
            if (Commom.EnoughDiamond(DataSet.world.luckyprize_choujiang_diamond / 2))
            {
                machinebase.SetActive(false);
                machineanimation.SetActive(true);
                // Invoke looks the method up by name, so renaming choujiang0 or choujiang1 breaks
                // these calls with no compile error.
                Invoke("choujiang0",2);
            }
            else
            {
                Invoke("choujiang0", 0);
            }
        }
        else
        {
            if (Commom.EnoughDiamond(DataSet.world.luckyprize_choujiang_diamond))
            {
                machinebase.SetActive(false);
                machineanimation.SetActive(true);
                Invoke("choujiang0",2);
            }
            else
            {
                Invoke("choujiang0", 0);
            }
        }
    }

    public void choujiang0()
    {
        GameWorld.Msg_c2s_LuckyChouJiang msg = new GameWorld.Msg_c2s_LuckyChouJiang();
        // Type 0 is the single draw; choujiang1 sends type 1 for the ten draw.
        msg.type = 0;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(),(int)Msg.Message.MSG_LUCKYCHOUJIANG,msg);
    }

    public void choujiang1()
    {
        GameWorld.Msg_c2s_LuckyChouJiang msg = new GameWorld.Msg_c2s_LuckyChouJiang();
        msg.type = 1;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)Msg.Message.MSG_LUCKYCHOUJIANG, msg);
    }

    public void OnTen(GameObject go)
    {
        Engine.ShowWaitingUI();
        // The ten draw costs nine times the full single price, the same sum price[1] shows; the
        // half price never applies here.
        if (Commom.EnoughDiamond(DataSet.world.luckyprize_choujiang_diamond * 9))
        {
            machinebase.SetActive(false);
            machineanimation.SetActive(true);
            Invoke("choujiang1",2);
        }
        else
        {
            Invoke("choujiang1", 0);
        }
    }

    public void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    public void OnLogs(GameObject go)
    {
        Engine.ShowWaitingUI();
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)Msg.Message.MSG_GET_SELF_CHOUJIANG_LOGS, null);
    }

    public void UpdateMoney()
    {
        gold.text = LocalPlayer.gold <= 1000000 ? LocalPlayer.gold.ToString() : string.Format(DataSet.text("ui_money_w_1"),LocalPlayer.gold / 10000);
        diamond.text = LocalPlayer.diamond.ToString();
    }

    public void CreateItemsToShow()
    {
        for (int i = 0, j = DataSet.world.luckychoujiang_item_show.Length; i < j; i++)
        {
            CallProps props = NGUITools.AddChild(father, son).GetComponent<CallProps>();
            // A grid of four columns, 90 units apart, and rows 70 apart: item 5 lands in column 1,
            // row 1, at (-45, -35).
            props.transform.localPosition = new Vector3(-135 + i % 4 * 90, 35 - i / 4 * 70);
            props.propsnum.gameObject.SetActive(false);
            props.transform.localScale = new Vector3(0.6f, 0.6f, 1);
            props.index = DataSet.world.luckychoujiang_item_show[i];
            props.PropsInfo();
        }
        acttimeshow.text = string.Format("[00ff00]{0}——{1}", DataSet.world.luckyprize_start_time, DataSet.world.luckyprize_end_time);
        price[0].text = DataSet.world.choujiang_max_half_diamond_count - LocalPlayer.onsale_choujiang_count_today == 0 ? DataSet.world.luckyprize_choujiang_diamond.ToString() : string.Format("[00ff00]{0}", DataSet.world.luckyprize_choujiang_diamond / 2);
        price[1].text = string.Format("{0}", DataSet.world.luckyprize_choujiang_diamond * 9);
        UpdateMoney();
    }

    public void OnLuckyChouJiangAck(Msg msg)
    {
        // The ack body is not read; showing the waiting UI again keeps input blocked until the
        // refreshed info arrives.
        Engine.ShowWaitingUI();
        machinebase.SetActive(true);
        machineanimation.SetActive(false);
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)Msg.Message.MSG_GET_LUCKYCHOUJIANGINFO, null);
    }

    public void GetSelfChouJiangLogsAck(Msg msg)
    {
        Engine.HideWaitingUI();
        Msg_s2c_GetSelfChouJiangLogsAck ack = msg.BodyToObject<Msg_s2c_GetSelfChouJiangLogsAck>();
        if (string.IsNullOrEmpty(ack.error))
        {
            mylogspanel.gameObject.SetActive(true);
            mylogspanel.logs.text = string.Empty;
            // Springs the log scroll panel back to (0,-30,0) each time the logs open, so they
            // start from that position.
            NGUITools.AddMissingComponent<SpringPanel>(mylogspanel.transform.Find("Panel").gameObject).target = new Vector3(0, -30, 0);
            NGUITools.AddMissingComponent<SpringPanel>(mylogspanel.transform.Find("Panel").gameObject).enabled = true;
            for (int i = 0; i < ack.player_choujiang_logs.Count; i ++)
            {
                mylogspanel.logs.text += ack.player_choujiang_logs[i] + "\n";
                // The collider is resized per line, as for the winners' log, so the text can be
                // dragged along its full length.
                mylogspanel.logs.GetComponent<UIWidget>().ResizeCollider();
            }
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error));
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public static UILuckyPrizePanel Open()
    {
        // Returns the open panel if there is one; otherwise it instantiates the UILuckyPrizePanel
        // prefab under the UI root, and that panel's Start then requests the draw info.
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UILuckyPrizePanel") as GameObject).GetComponent<UILuckyPrizePanel>();
        return Instance;
    }

    public static void Close()
    {
        // Calling Close with no panel open does nothing; the OnDestroy that follows the Destroy
        // sets Instance to null as well.
        if (Instance == null)
        {
            return;
        }
        if (Instance != null)
        {
            GameObject.Destroy(Instance.gameObject);
            Instance = null;
        }
    }
}
