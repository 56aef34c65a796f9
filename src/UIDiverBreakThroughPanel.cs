using UnityEngine;

/// <summary>
/// Pilot breakthrough panel: shows the four conditions and the required item, and sends the upgrade
/// request.
/// </summary>
public class UIDiverBreakThroughPanel : MonoBehaviour
{
    public static UIDiverBreakThroughPanel instance; 
    public UIImageButton BackBtn;

    public UIDiverBreakSkill DiverSkill1;
    public DiverSkill DiverSkill2;
    

    public UIImageButton DiamondShopBtn; 

    private GameDriver gadreiver;
    private string s;
    public static UIDiverBreakThroughPanel Instance;

    int Id = -1;
    int IsCard = 2;

    public GameObject NeedItem;
    public UILabel[] Tupo;

    private void Awake()
    {
        instance = this;
        // Child widgets are looked up in Awake so they exist before Start fills them in.
        DiverSkill1.InitDiverBreakSkill(DiverSkill1.gameObject,true);
        DiverSkill2.InitDiverBreakSkill(DiverSkill2.gameObject, false);
        // The pilot must be set in DiverBreakGameDriver.Game before this panel is created.
        gadreiver = DiverBreakGameDriver.Game;
        GameCard gacard = ObjectManager.Find<GameCard>(gadreiver.TroughId());
        NeedItem.transform.Find("ItemIcon").GetComponent<UITexture>().mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(gadreiver.TroughItemId()).icon);
        NeedItem.transform.Find("Label").GetComponent<UILabel>().text = gadreiver.TroughItemNum().ToString();
        Id = gadreiver.TroughItemId();
        UIEventListener.Get(BackBtn.gameObject).onClick = BackButton;
        UIEventListener.Get(DiamondShopBtn.gameObject).onClick = DiamondShop;
        UIEventListener.Get(NeedItem).onPress = OnPress;
    }

    void Start()
    {
        DiverSkill1.InitGameDriver(gadreiver);
        DiverSkill2.InitGameDriver(gadreiver.TroughId());
        ThroughCondition();
        DiamondShopSet();
    }

    public void OnPress(GameObject go, bool boo)
    {
        if (boo && Id != -1)
        {
            // IsCard chooses the data table for the tip: 2 for items, 1 for cards. Any other value
            // shows no tip.
            if (IsCard == 2)
            {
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
    
    public void DiamondShop(GameObject go)
    {
        Engine.ShowWaitingUI();
        GameDriver.Msg_c2s_TuPo msg = new GameDriver.Msg_c2s_TuPo();
        // The reply is handled in OnTuPAck, which hides the waiting UI again.
        Client.Instance.SendMessage(gadreiver.GetID(), (int)GameDriver.MsgType.Msg_c2s_TuPo, msg);
    }

    public void OnTuPAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameDriver.Msg_c2s_TuPoAck ack = msg.BodyToObject<GameDriver.Msg_c2s_TuPoAck>();
        if (string.IsNullOrEmpty(ack.error))
        {
            // On success the skill base IDs are copied from the pilot data of the breakthrough
            // target.
            gadreiver.skill1()._baseId = DataSet.GetDriver(gadreiver.TroughId()).skill1;
            gadreiver.skill2()._baseId = DataSet.GetDriver(gadreiver.TroughId()).skill2;
            UIPilotPanel.Instance.UIPilotInfo(gadreiver);
            UIDialog.Open(DataSet.text("ui_Tupo_good"));
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error), null, null);
        }
    }

    public void DiamondShopSet()
    {
        // The button is enabled only when all four checks pass: star 6 or more, level at
        // maxJinShenglv, both skills learned with no next step ("to" is 0), and enough of the
        // required item.
        if ((gadreiver.card.star() >= 6))
        {
            if (gadreiver.level == DataSet.GetDriver(gadreiver.id).maxJinShenglv)
            {
                if (gadreiver.skill1().learn() && DataSet.GetSkill(gadreiver.skill1().id()).to == 0 && gadreiver.skill2().learn() && DataSet.GetSkill(gadreiver.skill2().id()).to == 0)
                {
                    if (!(gadreiver.card.Owner.Package.ItemNumber(gadreiver.TroughItemId()) < gadreiver.TroughItemNum()))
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
        int FuHao = gadreiver.card.Owner.Package.ItemNumber(gadreiver.TroughItemId());
        // Each line starts out red and turns to plain text once its condition is met; the checks
        // match DiamondShopSet.
        Tupo[0].text = "[FF0000]" + DataSet.text("ui_ThroughCondition_Star") + "[-]";
        Tupo[1].text = "[FF0000]" + DataSet.text("ui_ThroughCondition_Level") + "[-]";
        Tupo[2].text = "[FF0000]" + DataSet.text("ui_ThroughCondition_to") + "[-]";
        // The item line shows the required count, then the count owned, for example "5 /3".
        Tupo[3].text = "[FF0000]" + string.Format(DataSet.text("ui_ThroughCondition_Item"), DataSet.GetItem(gadreiver.TroughItemId()).name, gadreiver.TroughItemNum() + " /" + FuHao) + "[-]";
        if ((gadreiver.card.star() >= 6))
        {
            Tupo[0].text = DataSet.text("ui_ThroughCondition_Star");
        }
        if (gadreiver.level == DataSet.GetDriver(gadreiver.id).maxJinShenglv)
        {
            Tupo[1].text = DataSet.text("ui_ThroughCondition_Level");
        }
        if (gadreiver.skill1().learn() && DataSet.GetSkill(gadreiver.skill1().id()).to == 0 && gadreiver.skill2().learn() && DataSet.GetSkill(gadreiver.skill2().id()).to == 0)
        {
            Tupo[2].text = DataSet.text("ui_ThroughCondition_to");
        }
        if (!(gadreiver.card.Owner.Package.ItemNumber(gadreiver.TroughItemId()) < gadreiver.TroughItemNum()))
        {
            Tupo[3].text = string.Format(DataSet.text("ui_ThroughCondition_Item"), DataSet.GetItem(gadreiver.TroughItemId()).name, gadreiver.TroughItemNum() + " /" + FuHao);
        }
    }

    public void BackButton(GameObject go)
    {
        Close();
        UIPilotPanel.Open();
    }

    void OnDestroy()
    {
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
