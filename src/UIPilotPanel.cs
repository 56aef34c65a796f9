/*
 * Lists one pilot row per card in the player's package and shows the chosen pilot's details.
 * UIPilotInfo sets pilot, draws its rank, attributes, proposed training and skills, and refreshes
 * the matching row. Every button sends its request to that pilot's id and shows the waiting
 * screen. The answer handlers pass their error through Refresh, which hides the waiting screen and
 * then either redraws pilot from the synced data or shows the error.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The pilots: a row (CallPilot) for the pilot of each of the player's robots, and the chosen
/// pilot with its rank, trained points, the points a training proposes and its two skills. Its
/// buttons train (D 2, gold or diamonds), keep the training (D 4), learn or raise a skill (D 0),
/// promote (D 6) and open the break-through panel, which sends D 8.
/// </summary>
public class UIPilotPanel : MonoBehaviour {
    public UITexture pilotimage;
    public UILabel pilotname;
    public UISprite pilotdegree;
    public UILabel degreename;
    public UILabel robotname;
    public GameObject grid;
    public CallPilot son;
    public List<CallPilot> rows = new List<CallPilot>();
    public UILabel[] attributes;
    public UILabel[] trains;
    public UILabel[] skillname;
    public UIImageButton[] btnskillup;
    public UIImageButton btngoldtrain;
    public UIImageButton btndiamondtrain;
    public UIImageButton btnsave;
    public UIImageButton btnpromote;
    public UIImageButton btnbreak;
    public UIImageButton btnback;
    /// <summary>
    /// The pilot that every button acts on; only UIPilotInfo sets it.
    /// </summary>
    public GameDriver pilot;

    void Start()
    {
        foreach (GameCard c in GamePlayer.LocalPlayer.Package.cards)
        {
            CallPilot row = NGUITools.AddChild(grid, son.gameObject).GetComponent<CallPilot>();
            // Each row holds the driver of its own card.
            row.PilotInfo(c.driver);
            row.name = "Pilot" + rows.Count;
            rows.Add(row);
        }
        grid.GetComponent<UIGrid>().Reposition();
        UIEventListener.Get(btnskillup[0].gameObject).onClick = OnSkillUp;
        UIEventListener.Get(btnskillup[1].gameObject).onClick = OnSkillUp;
        UIEventListener.Get(btngoldtrain.gameObject).onClick = OnTrain;
        UIEventListener.Get(btndiamondtrain.gameObject).onClick = OnTrain;
        UIEventListener.Get(btnsave.gameObject).onClick = OnSave;
        UIEventListener.Get(btnpromote.gameObject).onClick = OnPromote;
        UIEventListener.Get(btnbreak.gameObject).onClick = OnBreak;
        UIEventListener.Get(btnback.gameObject).onClick = OnBack;
        // The first row's pilot is shown at start, so the package needs at least one card.
        UIPilotInfo(rows[0].pilot);
    }

    /// <summary>
    /// Shows gd as the selected pilot, as its CallPilot row does.
    /// </summary>
    public void UIPilotInfo(GameDriver gd)
    {
        pilot = gd;
        pilotimage.mainTexture = ResourceManager.LoadIcon(gd.icon());
        pilotname.text = gd.name();
        pilotdegree.spriteName = gd.GetMR().icon;
        degreename.text = gd.GetMR().name;
        robotname.text = gd.card.GetName();
        // Each attribute is the trained bonus plus the base value. Example: skill_plus 12 with
        // original_skill 30 shows 42.
        int[] points = { gd.skill_plus + gd.original_skill, gd.defense_plus + gd.original_defense, gd.hit_plus + gd.original_hit, gd.eva_plus + gd.original_eva };
        // The tp_ values are what a training proposes; they are shown with a sign.
        int[] proposed = { gd.tp_skill_plus, gd.tp_defense_plus, gd.tp_hit_plus, gd.tp_eva_plus };
        for (int i = 0; i < 4; i++)
        {
            attributes[i].text = points[i].ToString();
            trains[i].text = Util.toSignedString(proposed[i]);
        }
        Skill[] skills = { gd.skill1(), gd.skill2() };
        for (int i = 0; i < 2; i++)
        {
            // A skill not yet learned is shown in grey through an NGUI colour tag.
            skillname[i].text = skills[i].learn() ? skills[i].name() : "[808080]" + skills[i].name();
        }
        // The break-through button appears only when the pilot's break-through id is not 0.
        btnbreak.gameObject.SetActive(gd.BreakThroughId() != 0);
        foreach (CallPilot row in rows)
        {
            // Only the row of the pilot being shown is refreshed.
            if (row.pilot == gd)
            {
                row.Fresh();
            }
        }
    }

    void OnSkillUp(GameObject go)
    {
        GameDriver.Msg_c2s_SkillLevelUp msg = new GameDriver.Msg_c2s_SkillLevelUp();
        // The button pressed picks the first or second skill, and that skill's id is sent.
        msg.skill_id = (go == btnskillup[0].gameObject ? pilot.skill1() : pilot.skill2()).GetID();
        Client.Instance.SendMessage(pilot.GetID(), (int)GameDriver.MsgType.eMT_c2s_SkillLevelUp, msg);
        Engine.ShowWaitingUI();
    }

    void OnTrain(GameObject go)
    {
        GameDriver.Msg_c2s_Training msg = new GameDriver.Msg_c2s_Training();
        // Type 1 trains with diamonds, type 0 with gold.
        msg.type = go == btndiamondtrain.gameObject ? 1 : 0;
        Client.Instance.SendMessage(pilot.GetID(), (int)GameDriver.MsgType.eMT_c2s_Training, msg);
        Engine.ShowWaitingUI();
    }

    void OnSave(GameObject go)
    {
        Client.Instance.SendMessage(pilot.GetID(), (int)GameDriver.MsgType.eMT_c2s_Save, null);
        Engine.ShowWaitingUI();
    }

    void OnPromote(GameObject go)
    {
        Client.Instance.SendMessage(pilot.GetID(), (int)GameDriver.MsgType.eMT_c2s_JinSheng, new GameDriver.Msg_c2s_JinSheng());
        Engine.ShowWaitingUI();
    }

    void OnBreak(GameObject go)
    {
        // The pilot reaches the break-through panel through a static field, which is set before
        // the panel opens.
        DiverBreakGameDriver.Pilot = pilot;
        UIDiverBreakThroughPanel.Open();
    }

    void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    public void OnSkillUpAck(Msg msg)
    {
        Refresh(msg.BodyToObject<GameDriver.Msg_s2c_SkillLevelUpAck>().error);
    }

    public void OnDevelopAck(Msg msg)
    {
        Refresh(msg.BodyToObject<GameDriver.Msg_s2c_TrainingAck>().error);
    }

    public void OnSaveAck()
    {
        // A save answer carries no body here, so it always counts as a success.
        Refresh(string.Empty);
    }

    public void OnJinShengAck(Msg msg)
    {
        Refresh(msg.BodyToObject<GameDriver.Msg_s2c_JinShengAck>().error);
    }

    /// <summary>
    /// An empty error redraws the pilot from the synced data; anything else is an error key.
    /// </summary>
    void Refresh(string error)
    {
        Engine.HideWaitingUI();
        if (string.IsNullOrEmpty(error))
        {
            UIPilotInfo(pilot);
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(error), null, null);
        }
    }

    void OnDestroy()
    {
        // Clears the static reference however the panel gets destroyed.
        Instance = null;
    }

    public static UIPilotPanel Instance;

    public static UIPilotPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIPilotPanel") as GameObject).GetComponent<UIPilotPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
