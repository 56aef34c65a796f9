using System.Collections;
using UnityEngine;

/// <summary>
/// Team popup of a level, opened from NewCallGate. Slots 0-4 take the player's own mechs (CallRobot
/// rows), slot 5 a borrowed alliance mech (CallUnionrobot rows), as in PopVFightingSetGroup6. rtid is
/// GamePlayer.Group itself, the team that CallRobot.Signal marks.
/// </summary>
public class PopFightPanel : MonoBehaviour {
    public GameObject father;
    public GameObject son;
    public ArrayList robotObj = new ArrayList();

    public UIImageButton btnback;
    public UIImageButton[] robotset;
    public UISprite[] kuang;
    public UITexture[] image;
    public BitmapFont[] showlevel;
    public UILabel power;

    public long[] rtid = new long[6];
    public GameCard card;
    public CardInfo barracksrobotinfo;
    public int lvpower;

    public static PopFightPanel Instance;

    void Start()
    {
        UIEventListener.Get(btnback.gameObject).onClick = OnBack;
        UIEventListener.VoidDelegate[] sets = { OnSet1, OnSet2, OnSet3, OnSet4, OnSet5, OnSet6 };
        for (int i = 0; i < robotset.Length; i++)
        {
            UIEventListener.Get(robotset[i].gameObject).onClick = sets[i];
        }
        power.text = lvpower.ToString();
        for (int i = 0; i < GamePlayer.LocalPlayer.Package.cards.Count; i++)
        {
            CallRobot cr = NGUITools.AddChild(father, son).GetComponent<CallRobot>();
            cr.transform.localPosition = new Vector3(0, 210 - 120 * i, 0);
            cr.RobotInfo(GamePlayer.LocalPlayer.Package.cards[i]);
            robotObj.Add(cr);
        }
        RefreshGroup();
    }

    public void OnBack(GameObject go)
    {
        Close();
    }

    /// <summary>
    /// Team badge on the rows of slots 0-4 (the guard, trade and fallen badges stay), then the slots.
    /// </summary>
    public void RefreshGroup()
    {
        for (int i = 0; i < robotObj.Count; i++)
        {
            CallRobot cr = robotObj[i] as CallRobot;
            if (System.Array.IndexOf(rtid, cr.card.GetID(), 0, 5) >= 0)
            {
                cr.groupsign.gameObject.SetActive(true);
                cr.groupsign.spriteName = "06战斗出击标头信息底图";
            }
            else if (cr.groupsign.spriteName != "20联盟_卡片守营中标志" &&
                     cr.groupsign.spriteName != "20联盟_卡片贸易中标志" &&
                     cr.groupsign.spriteName != "21V作战_已阵亡标志")
            {
                cr.groupsign.gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < 5; i++)
        {
            GameCard gc = ObjectManager.Find<GameCard>(rtid[i]);
            if (gc != null)
                SlotShow(i, gc.BaseData(), gc.level());
            else
                SlotShow(i, null, 0);
        }
    }

    void SlotShow(int p, config_card cc, int level)
    {
        if (p >= kuang.Length)
            return;
        kuang[p].gameObject.SetActive(cc != null);
        kuang[p].color = cc != null ? Util.quality_color(cc.quality) : Color.white;
        image[p].mainTexture = cc != null ? ResourceManager.LoadIcon(cc.icon1) : null;
        showlevel[p].number = level;
    }

    /// <summary>
    /// The picked card moves here from any other slot; with no pick a click empties the slot.
    /// </summary>
    void OnSet(int p)
    {
        if (card != null)
        {
            for (int i = 0; i < 5; i++)
            {
                if (rtid[i] == card.GetID())
                    rtid[i] = 0;
            }
            rtid[p] = card.GetID();
            card = null;
        }
        else if (rtid[p] != 0)
            rtid[p] = 0;
        else
            return;
        RefreshGroup();
    }

    public void OnSet1(GameObject go) { OnSet(0); }
    public void OnSet2(GameObject go) { OnSet(1); }
    public void OnSet3(GameObject go) { OnSet(2); }
    public void OnSet4(GameObject go) { OnSet(3); }
    public void OnSet5(GameObject go) { OnSet(4); }

    public void OnSet6(GameObject go)
    {
        if (barracksrobotinfo != null)
        {
            rtid[5] = barracksrobotinfo.id;
            SlotShow(5, DataSet.GetCard(barracksrobotinfo.baseId), barracksrobotinfo.level);
            barracksrobotinfo = null;
        }
        else
        {
            rtid[5] = 0;
            SlotShow(5, null, 0);
        }
    }

    public static PopFightPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("PopFightPanel") as GameObject).GetComponent<PopFightPanel>();
        Instance.rtid = GamePlayer.LocalPlayer.Group;
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
