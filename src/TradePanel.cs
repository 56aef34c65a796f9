/*
 * Lists the player's own caravans with their records and lets one be chosen as attacker. Refresh
 * destroys and rebuilds every row from the local player's data, selecting the first caravan when
 * none is chosen, and marks each record as seen. A search reply stores the target in found and
 * enables the rob button. A successful rob reply disables it again, shows the gold won or the
 * loss, and rebuilds the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The trade caravans: the player's own in flight with their records, the search for another
/// player's caravan and the attack on it by the chosen own caravan.
/// </summary>
public class TradePanel : MonoBehaviour {
    public static TradePanel Instance;

    public UIImageButton backbtn;
    public UIImageButton searchbtn;
    public UIImageButton robbtn;
    public UIGrid planegrid;
    public GameObject planeson;
    public UIGrid loggrid;
    public GameObject logson;
    public UILabel searchcount;
    public UILabel targetname;
    public UILabel targetfc;
    /// <summary>
    /// The attacking caravan, which defaults to the first one when Refresh finds none chosen.
    /// </summary>
    public GamePlane selected;
    /// <summary>
    /// The id of the target from the last successful search; it is also sent with each new search
    /// request.
    /// </summary>
    public long found;
    /// <summary>
    /// Holds both the caravan rows and the record rows, so a single loop destroys them all.
    /// </summary>
    List<GameObject> rows = new List<GameObject>();

    void Start()
    {
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
        UIEventListener.Get(searchbtn.gameObject).onClick = OnSearch;
        UIEventListener.Get(robbtn.gameObject).onClick = OnRob;
        robbtn.isEnabled = false;
        searchcount.text = GamePlayer.LocalPlayer.search_plane_count.ToString();
        Refresh();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Rebuilds the caravans (cards carried, seconds of flight left) and their records, which are
    /// then seen.
    /// </summary>
    public void Refresh()
    {
        foreach (GameObject row in rows)
        {
            Destroy(row);
        }
        rows.Clear();
        List<GamePlane> planes = GamePlayer.LocalPlayer.Planes;
        int logs = 0;
        if (selected == null && planes.Count > 0)
        {
            selected = planes[0];
        }
        for (int i = 0; i < planes.Count; i++)
        {
            GamePlane plane = planes[i];
            GameObject row = NGUITools.AddChild(planegrid.gameObject, planeson);
            row.name = "plane" + i;
            row.transform.Find("Cards").GetComponent<UILabel>().text = plane.cards.Length.ToString();
            row.transform.Find("Time").GetComponent<UILabel>().text = plane.flyTime.ToString();
            row.transform.Find("Selected").gameObject.SetActive(plane == selected);
            // plane is a fresh local on every pass, so each row's click selects its own caravan
            // and then rebuilds the list.
            UIEventListener.Get(row).onClick = go =>
            {
                selected = plane;
                Refresh();
            };
            rows.Add(row);
            foreach (GameArenaLog log in plane.logs)
            {
                GameObject l = NGUITools.AddChild(loggrid.gameObject, logson);
                // The counter runs across all caravans, so record names stay unique as log0, log1
                // and so on.
                l.name = "log" + logs++;
                l.transform.Find("Date").GetComponent<UILabel>().text = log.date;
                l.transform.Find("Attacker").GetComponent<UILabel>().text = log.attackerName;
                l.transform.Find("Target").GetComponent<UILabel>().text = log.targetName;
                l.transform.Find("Victory").gameObject.SetActive(log.victory);
                // A record counts as seen once it has been drawn.
                log.check = true;
                rows.Add(l);
            }
        }
        // Setting repositionNow asks each grid to lay out the new children.
        planegrid.repositionNow = true;
        loggrid.repositionNow = true;
    }

    void OnSearch(GameObject go)
    {
        Engine.ShowWaitingUI();
        GameWorld.Msg_c2s_SearchPlane msg = new GameWorld.Msg_c2s_SearchPlane();
        msg.plane_id = found;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_SearchPlane, msg);
    }

    void OnRob(GameObject go)
    {
        if (selected == null)
        {
            return;
        }
        Engine.ShowWaitingUI();
        GameWorld.Msg_c2s_AttackPlane msg = new GameWorld.Msg_c2s_AttackPlane();
        msg.my_planeId = selected.GetID();
        msg.planeId = found;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_AttackPlane, msg);
    }

    void OnSearchAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameWorld.Msg_s2c_SearchPlaneAck ack = msg.BodyToObject<GameWorld.Msg_s2c_SearchPlaneAck>();
        // The remaining search count is updated even when the search failed.
        searchcount.text = ack.search_count.ToString();
        if (!string.IsNullOrEmpty(ack.error))
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error));
            return;
        }
        found = ack.pi.id;
        targetname.text = ack.playerInfo.name;
        targetfc.text = ack.fc.ToString();
        // Only a successful search enables the rob button.
        robbtn.isEnabled = true;
    }

    void OnRobBoatAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameWorld.Msg_s2c_AttackPlaneAck ack = msg.BodyToObject<GameWorld.Msg_s2c_AttackPlaneAck>();
        if (!string.IsNullOrEmpty(ack.error))
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error));
            return;
        }
        // After a successful rob, another search is needed before the next attack.
        robbtn.isEnabled = false;
        // Gold above 0 counts as a win and fills the win text; otherwise the loss text is shown.
        UIDialog.Open(ack.gold > 0 ? string.Format(DataSet.text("ui_rob_win_1"), ack.gold) : DataSet.text("ui_rob_lose"));
        Refresh();
    }

    void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    public static TradePanel Open()
    {
        // A panel that is already open is returned with its selection and target unchanged.
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("TradePanel") as GameObject).GetComponent<TradePanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
