/*
 * Shows a pilot's breakthrough: its skills beside those for its BreakThroughId, the item and count
 * it needs, and four condition lines. Awake reads the pilot from DiverBreakGameDriver.Pilot and
 * fills the item view. Start gives both skill views their pilots, colors the conditions and
 * enables the breakthrough button only when all four conditions hold. OnBreakThrough sends the
 * request, and OnTuPAck copies the new skill IDs onto the pilot's skills and refreshes
 * UIPilotPanel. Open and Close keep one static Instance.
 */
using UnityEngine;

public class UIDiverBreakThroughPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; it is separate from Instance, which Open sets and OnDestroy clears.
    /// </summary>
    public static UIDiverBreakThroughPanel instance; 
    public UIImageButton BackBtn;

    public UIDiverBreakSkill DiverSkill1;
    public DiverSkill DiverSkill2;
    

    public UIImageButton DiamondShopBtn; 

    private GameDriver driver;
    private string s;
    public static UIDiverBreakThroughPanel Instance;

    /// <summary>
    /// ID of the needed item, -1 until Awake sets it; OnPress shows nothing while it is -1.
    /// </summary>
    int Id = -1;
    /// <summary>
    /// 2 treats Id as an item, 1 treats it as a card, and any other value shows no tip; this class
    /// only ever holds 2.
    /// </summary>
    int IsCard = 2;

    public GameObject NeedItem;
    public UILabel[] Tupo;

    private void Awake()
    {
        instance = this;
        // The child lookups run in Awake, so both skill views are ready before Start gives them
        // their pilots.
        DiverSkill1.InitDiverBreakSkill(DiverSkill1.gameObject,true);
        DiverSkill2.InitDiverBreakSkill(DiverSkill2.gameObject, false);
        // The pilot must be set in DiverBreakGameDriver.Pilot before this panel is created.
        driver = DiverBreakGameDriver.Pilot;
        GameCard gacard = ObjectManager.Find<GameCard>(driver.BreakThroughId());
        NeedItem.transform.Find("ItemIcon").GetComponent<UITexture>().mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(driver.BreakThroughItemId()).icon);
        NeedItem.transform.Find("Label").GetComponent<UILabel>().text = driver.BreakThroughItemNum().ToString();
        Id = driver.BreakThroughItemId();
        UIEventListener.Get(BackBtn.gameObject).onClick = BackButton;
        UIEventListener.Get(DiamondShopBtn.gameObject).onClick = OnBreakThrough;
        UIEventListener.Get(NeedItem).onPress = OnPress;
    }

    void Start()
    {
        DiverSkill1.InitGameDriver(driver);
        DiverSkill2.InitGameDriver(driver.BreakThroughId());
        ThroughCondition();
        DiamondShopSet();
    }

    public void OnPress(GameObject go, bool pressed)
    {
        if (pressed && Id != -1)
        {
            if (IsCard == 2)
            {
                // The tip reads the name, a blank line, then the description.
                s = string.Format("{0}\n\n{1}", DataSet.GetItem(Id).name, DataSet.GetItem(Id).description);
            }
            else if (IsCard == 1)
            {
                s = string.Format("{0}\n\n{1}", DataSet.GetCard(Id).name, DataSet.GetCard(Id).description);
            }
            else
            {
                return;
            }

            UIPanelTip.Open();
            Vector3 vec = NeedItem.transform.TransformPoint(new Vector3(0, 0, 0));
            UIPanelTip.Instance.SetTip(false, vec, s, 0);
        }
        else
        {
            UIPanelTip.Close();
        }
    }
    
    public void OnBreakThrough(GameObject go)
    {
        // The waiting UI stays up until OnTuPAck hides it.
        Engine.ShowWaitingUI();
        GameDriver.Msg_c2s_TuPo msg = new GameDriver.Msg_c2s_TuPo();
        // Sent under the pilot's ID with a freshly made request object.
        Client.Instance.SendMessage(driver.GetID(), (int)GameDriver.MsgType.Msg_c2s_TuPo, msg);
    }

    public void OnTuPAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameDriver.Msg_c2s_TuPoAck ack = msg.BodyToObject<GameDriver.Msg_c2s_TuPoAck>();
        if (string.IsNullOrEmpty(ack.error))
        {
            // On success, the pilot's current skills take the skill IDs that DataSet lists for the
            // BreakThroughId driver.
            driver.skill1()._baseId = DataSet.GetDriver(driver.BreakThroughId()).skill1;
            driver.skill2()._baseId = DataSet.GetDriver(driver.BreakThroughId()).skill2;
            // UIPilotPanel.Instance must exist at this point.
            UIPilotPanel.Instance.UIPilotInfo(driver);
            UIDialog.Open(DataSet.text("ui_Tupo_good"));
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error), null, null);
        }
    }

    public void DiamondShopSet()
    {
        // Enabled only when all four conditions hold: star 6 or more, level equal to
        // maxJinShenglv, both skills learned with to = 0, and enough items; any one failing
        // disables the button.
        if ((driver.card.star() >= 6))
        {
            if (driver.level == DataSet.GetDriver(driver.id).maxJinShenglv)
            {
                if (driver.skill1().learn() && DataSet.GetSkill(driver.skill1().id()).to == 0 && driver.skill2().learn() && DataSet.GetSkill(driver.skill2().id()).to == 0)
                {
                    // Owning exactly the needed number is enough; for example, 3 needed and 3
                    // owned enables the button.
                    if (!(driver.card.Owner.Package.ItemNumber(driver.BreakThroughItemId()) < driver.BreakThroughItemNum()))
                    {
                        DiamondShopBtn.isEnabled = true;
                    }
                    else
                    {
                        DiamondShopBtn.isEnabled = false;
                    }
                }
                else
                {
                    DiamondShopBtn.isEnabled = false;
                }
            }
            else
            {
                DiamondShopBtn.isEnabled = false;
            }
        }
        else
        {
            DiamondShopBtn.isEnabled = false;
        }
    }

    public void ThroughCondition()
    {
        int owned = driver.card.Owner.Package.ItemNumber(driver.BreakThroughItemId());
        // Every line starts red, and each condition that holds rewrites its line without the color
        // tags.
        Tupo[0].text = "[FF0000]" + DataSet.text("ui_ThroughCondition_Star") + "[-]";
        Tupo[1].text = "[FF0000]" + DataSet.text("ui_ThroughCondition_Level") + "[-]";
        Tupo[2].text = "[FF0000]" + DataSet.text("ui_ThroughCondition_to") + "[-]";
        // The count shows as needed /owned, for example 5 /3.
        Tupo[3].text = "[FF0000]" + string.Format(DataSet.text("ui_ThroughCondition_Item"), DataSet.GetItem(driver.BreakThroughItemId()).name, driver.BreakThroughItemNum() + " /" + owned) + "[-]";
        if ((driver.card.star() >= 6))
        {
            Tupo[0].text = DataSet.text("ui_ThroughCondition_Star");
        }
        if (driver.level == DataSet.GetDriver(driver.id).maxJinShenglv)
        {
            Tupo[1].text = DataSet.text("ui_ThroughCondition_Level");
        }
        if (driver.skill1().learn() && DataSet.GetSkill(driver.skill1().id()).to == 0 && driver.skill2().learn() && DataSet.GetSkill(driver.skill2().id()).to == 0)
        {
            Tupo[2].text = DataSet.text("ui_ThroughCondition_to");
        }
        if (!(driver.card.Owner.Package.ItemNumber(driver.BreakThroughItemId()) < driver.BreakThroughItemNum()))
        {
            Tupo[3].text = string.Format(DataSet.text("ui_ThroughCondition_Item"), DataSet.GetItem(driver.BreakThroughItemId()).name, driver.BreakThroughItemNum() + " /" + owned);
        }
    }

    public void BackButton(GameObject go)
    {
        Close();
        UIPilotPanel.Open();
    }

    void OnDestroy()
    {
        // Clears Instance so that the next Open builds a new panel.
        Instance = null;
    }

    public static UIDiverBreakThroughPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIDiverBreakthroughPanel") as GameObject).GetComponent<UIDiverBreakThroughPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
