/*
 * Drives the main lobby screen: it fills the player header (level, VIP, experience, stamina, gold,
 * diamonds), wires every lobby button to a handler that usually closes this screen and opens
 * another panel, and shows red marks for pending work. Start either sends a brand-new player
 * straight into level 1 or sets up the lobby, runs LevelLimitOpen before the mark checks that read
 * button state, and may show a tutorial guide. The check-new-info reply feeds private flags that
 * Updatemark turns into marks and button visibility. Update refreshes the header about once a
 * second and shows the latest world chat line for about nine seconds. A single live instance is
 * kept in the static Instance through Open and Close.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class MainTable : MonoBehaviour
{
    public UIButton realtimefightbtn;
    public BitmapFont showlevel;
    public UISprite vip;
    public UILabel playername;
    public UITexture playerpic;
    public UISprite expline;
    public UILabel exp;
    public UISprite powerline;
    public UILabel power;
    public UILabel gold;
    public UILabel diamond;
    public UIImageButton[] btns;
    public UIButton set;
    public UIImageButton friendsbtn;
    public UIImageButton pilotsbtn;
    public UIButton addgold;
    public UIButton adddiamond;
    public UISprite emailmark;
    public UISprite factorymark;
    public UISprite storagemark;
    public UISprite taskmark;
    public UISprite labmark;
    public UISprite topupmark;
    public UISprite daysignmark;
    public UISprite actmark;
    public UISprite firsttopupmark;
    public UISprite viprewardmark;
    public GameObject jjcmark;
    public GameObject trademark;
    public UIButton addpowerbtn;
    public UIImageButton vipreward;
    public UIImageButton topupbtn;
    public UIImageButton signupbtn;
    public UIImageButton actbtn;
    public UIImageButton worldbossbtn;
    public UIImageButton firsttopupbtn;
    public UIImageButton vipshopbtn;
    public UIImageButton handbookbtn;
    public UIImageButton supermirrorbtn;
    public UIImageButton ChouJiang;
    public UIImageButton topupcost;
    public UIImageButton diambtn;
    bool notreadmail;
    public bool haverobotreward;
    public PopCommunicationPanel com;
    public GameObject btnShare;
    public UIGrid topLeftGrid;
    public UIGrid topRightGrid;
    public UIImageButton relicsbtn;
    public UIImageButton switchbtn;
    public GameObject animationobj;
    /// <summary>
    /// Toggle for the real-time arena group panel: 1 means the next click shows it, 2 means the
    /// next click hides it. Being static, it keeps its value when the lobby is closed and reopened.
    /// </summary>
    public static int sof = 1;
    /// <summary>
    /// State for OnSwitch: 1 plays the "2" animations and moves to 0, and 0 plays the "1"
    /// animations and moves back to 1. Close resets it to 1, so a new lobby always starts from the
    /// same animation state.
    /// </summary>
    static int swit = 1;
    
    public GameObject Battle_SpriteClickArea;            //战斗演示提示按键标记
    /// <summary>
    /// Grows by unscaled frame time in Update and goes back to zero only when the configured tip
    /// delay passes while the click area is hidden.
    /// </summary>
    public float Battle_Timer;                           //战斗演示提示计时器
    
    public GameObject new_fri_mark;                      //查看好友界面 有新的好友标记
    
    public GameObject NewReward;                     //新勇维奖励界面
    public GameObject Wedchong;             //web充值按钮
    UIImageButton ParelleUniverse;

    /// <summary>
    /// Looks up children by fixed hierarchy paths, so renaming or moving these objects in the
    /// prefab breaks the lookups. The new-reward button starts hidden until IsNewReward turns it
    /// on.
    /// </summary>
    private void Awake()
    {
        Wedchong = transform.FindChild("Anchor/Panel/GridRight/webChong").gameObject;
        NewReward = transform.FindChild("Anchor/Panel/GridRight/NewReward").gameObject;
        NewReward.SetActive(false);
        ParelleUniverse = transform.FindChild("Panel/Front/ParallelUniverse").GetComponent<UIImageButton>();
    }

    /// <summary>
    /// Called from outside to show or hide the new-reward button. Both grids are told to reposition
    /// because a child appearing or disappearing leaves a gap or an overlap in the layout.
    /// </summary>
    public void IsNewReward(bool boo)
    {
        NewReward.SetActive(boo);
        topLeftGrid.repositionNow = true;
        topRightGrid.repositionNow = true;
      
    }
    
    /// <summary>
    /// Switches the chat panel to the personal channel, keeps that toggle checked, and pre-fills
    /// the input with the current chat target's name plus a colon, ready for a private message.
    /// </summary>
    public void personalopenstate()
    {
      
        com.OnSwitch(null);
        com.OnPersonalChannel(null);
        com.personalchannel.GetComponent<UIToggle>().value = true;
        com.personalchannel.GetComponent<UIToggle>().startsChecked = true;
        com.input.value = string.Format("{0}:", PopCommunicationPanel.playername);
    }
    
    /// <summary>
    /// Reward states from the check-new-info reply, appended on each reply. A 0 or 1 entry makes
    /// the first-top-up button visible, and a 1 also turns on its mark. The list is passed as-is to
    /// the first-top-up panel.
    /// </summary>
    public List<int> difrobotstate = new List<int>();
    
    void Start()
    {
        // The wheel request is sent before the new-player branch, so it goes out on both paths.
        PureSingleton<UiWheelsInfoAck>.instance.RequestTurnInfo();//当进入主界面时有轮盘界面发送服务器请求
        Wedchong.SetActive(DataSet.world.Main_WebTopup_Btn);//Web充值按钮开关
        UIManager.Instance.UIList[(int)UIType.TYPE_LOGIN].gameObject.SetActive(false);
        TDGAAccount account = TDGAAccount.SetAccount(SDK.GetUserUnicodeID(GamePlayer.LocalPlayer));
        account.SetAccountName(GamePlayer.LocalPlayer.name);
        account.SetLevel(GamePlayer.LocalPlayer.level);
        account.SetGameServer(string.Format("{0}区", Login.selected.id));
        // A zero in score[0] leads to the level-1 entry request instead of the lobby setup. On
        // this path no button is wired and no header field is filled, and the lobby stays until
        // OnEnterLevelAck closes it.
        if (GamePlayer.LocalPlayer.score[0] == 0)
        {
            GameWorld.Msg_c2s_EnterLevel m = new GameWorld.Msg_c2s_EnterLevel();
            m.levelId = 1;
            m.group = GamePlayer.LocalPlayer.Group;
            // The first slot of the group sent to the server is overwritten with the id of the
            // first card in the package. The package therefore must hold at least one card.
            m.group[0] = GamePlayer.LocalPlayer.Package.cards[0].GetID();
            Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_EnterLevel, m);
            Engine.ShowWaitingUI();
        }
        else
        {
            PopCommunicationPanel.state = 0;
            if (GamePlayer.LocalPlayer.ArenaMember.start)
            {
                realtimefightbtn.gameObject.SetActive(true);
                // The arena group panel is created ahead of time and hidden, so OnRealTimeFight
                // can toggle UIPanelGroup.Instance without creating it.
                if (UIPanelGroup.Instance == null)
                {
                    UIPanelGroup.Open().gameObject.SetActive(false);
                }
            }
            else
            {
                realtimefightbtn.gameObject.SetActive(false);
            }
            topupmark.gameObject.SetActive(false);
            firsttopupmark.gameObject.SetActive(false);
            actmark.gameObject.SetActive(false);
            GameObject.Find("UIManager").audio.enabled = true;
            Resources.UnloadUnusedAssets();
            SortTheCards(GamePlayer.LocalPlayer.Package.cards);
            // Must run before jjcrecordlogwatched and tradeidelorrecord below, because both read
            // btns[2] and btns[12].isEnabled, which this call sets.
            LevelLimitOpen();
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_CheckNewInfo, null);
            RefreshEmail();
            // btns must hold at least 14 entries. OnBtns tells them apart by comparing the clicked
            // object with each of btns[0] to btns[13].
            for (int i = 0; i < 14; i++)
            {
                UIEventListener.Get(btns[i].gameObject).onClick = OnBtns;
            }
            UIEventListener.Get(set.gameObject).onClick = OnSys;
            UIEventListener.Get(addgold.gameObject).onClick = Onaddgold;
            UIEventListener.Get(adddiamond.gameObject).onClick = Onadddiamond;
            UIEventListener.Get(addpowerbtn.gameObject).onClick = Onaddpower;
            UIEventListener.Get(Wedchong.gameObject).onClick = OnWedchong;
            UIEventListener.Get(vipreward.gameObject).onClick = OnVipReward;
            UIEventListener.Get(topupbtn.gameObject).onClick = OnTopUp;
            UIEventListener.Get(signupbtn.gameObject).onClick = OnSignUp;
            UIEventListener.Get(actbtn.gameObject).onClick = OnAct;
            UIEventListener.Get(worldbossbtn.gameObject).onClick = OnWorldBoss;
            UIEventListener.Get(firsttopupbtn.gameObject).onClick = OnFirstTopUp;
            UIEventListener.Get(vipshopbtn.gameObject).onClick = OnVipShop;
            UIEventListener.Get(handbookbtn.gameObject).onClick = OnHandBook;
            UIEventListener.Get(supermirrorbtn.gameObject).onClick = OnSuperMirror;
            UIEventListener.Get(ChouJiang.gameObject).onClick = OnChouJiang;
            UIEventListener.Get(topupcost.gameObject).onClick = OnTopUpCost;//充值免费领取代码
            UIEventListener.Get(friendsbtn.gameObject).onClick = OnFriends;
            UIEventListener.Get(pilotsbtn.gameObject).onClick = OnPilots;
            UIEventListener.Get(realtimefightbtn.gameObject).onClick = OnRealTimeFight;
            UIEventListener.Get(btnShare).onClick = OnShare;
            UIEventListener.Get(relicsbtn.gameObject).onClick = OnRelics;
            UIEventListener.Get(diambtn.gameObject).onClick = OnDiamSystem;
            UIEventListener.Get(switchbtn.gameObject).onClick = OnSwitch;
            UIEventListener.Get(NewReward.gameObject).onClick = NewRewardBtn;
            UIEventListener.Get(ParelleUniverse.gameObject).onClick = ParelleUniverseBtn;
            playerpic.mainTexture = ResourceManager.LoadIcon(GamePlayer.LocalPlayer.icon);
            playername.text = GamePlayer.LocalPlayer.name.ToString();
            showlevel.number = GamePlayer.LocalPlayer.level;
            vip.spriteName = (string.Format("{0}", GamePlayer.LocalPlayer.vipLevel));
            exp.text = string.Format("{0}/{1}", GamePlayer.LocalPlayer.exp, GamePlayer.LocalPlayer.GetLevelUpExp());
            power.text = string.Format("{0}/{1}", GamePlayer.LocalPlayer.power, GamePlayer.LocalPlayer.GetMaxPower());
            expline.fillAmount = (float)GamePlayer.LocalPlayer.exp / (float)GamePlayer.LocalPlayer.GetLevelUpExp();
            powerline.fillAmount = (float)GamePlayer.LocalPlayer.power / (float)GamePlayer.LocalPlayer.GetMaxPower();
            // Amounts up to 1,000,000 are shown as plain digits. Above that, the value divided by
            // 10000 goes into a localized format text, so 2,500,000 passes 250. UpdateMoney uses
            // the same rule.
            gold.text = GamePlayer.LocalPlayer.gold <= 1000000 ? GamePlayer.LocalPlayer.gold.ToString() : string.Format(DataSet.text("ui_money_w_1"), GamePlayer.LocalPlayer.gold / 10000);
            diamond.text = GamePlayer.LocalPlayer.diamond.ToString();
            // Shows at most one guide and then stops scanning. The first three branches show a
            // guide when a given earlier guide is done and its score entry is still zero, and they
            // use return, so the marks, feature visibility and grid reposition after the loop are
            // skipped for this visit. Other matches use break, so setup continues. A guide that is
            // not done yet but whose trigger level is not reached falls through to the next entry.
            for (int j = 0; j < DataSet.world.id_guide_main_panel.Length; j++)
            {
                int k = DataSet.world.id_guide_main_panel[j];
                if (GamePlayer.LocalPlayer.guides[5] && k == 7 && GamePlayer.LocalPlayer.score[2] == 0)
                {
                    UIPanelGuide.StaticShowGuide(k);
                    return;
                }
                else if (GamePlayer.LocalPlayer.guides[9] && k == 11 && GamePlayer.LocalPlayer.score[4] == 0)
                {
                    UIPanelGuide.StaticShowGuide(k);
                    return;
                }
                else if (GamePlayer.LocalPlayer.guides[10] && k == 12 && GamePlayer.LocalPlayer.score[6] == 0)
                {
                    UIPanelGuide.StaticShowGuide(k);
                    return;
                }
                else if (!GamePlayer.LocalPlayer.guides[k - 1])
                {
                    if (k == 3)
                    {
                        TDGAMission.OnCompleted("进入副本引导");
                    }
                    if (DataSet.world.id_guide_main_panel_trigger_level[j] != 0)
                    {
                        if (GamePlayer.LocalPlayer.level >= DataSet.world.id_guide_main_panel_trigger_level[j])
                        {
                            UIPanelGuide.StaticShowGuide(k);
                            break;
                        }
                    }
                    else
                    {
                        // Guides 14 and 18 each fall back to the guide one below them (13 or 17)
                        // when their score entry is still zero. Guide 10 is shown only once
                        // score[2] is positive and is otherwise skipped.
                        if (k == 10)
                        {
                            if (GamePlayer.LocalPlayer.score[2] > 0)
                            {
                                UIPanelGuide.StaticShowGuide(10);
                                break;
                            }
                        }
                        else if (k == 14)
                        {
                            if (GamePlayer.LocalPlayer.score[8] > 0)
                            {
                                UIPanelGuide.StaticShowGuide(14);
                                break;
                            }
                            else
                            {
                                UIPanelGuide.StaticShowGuide(13);
                                break;
                            }
                        }
                        else if (k == 18)
                        {
                            if (GamePlayer.LocalPlayer.score[1] > 0)
                            {
                                UIPanelGuide.StaticShowGuide(18);
                                break;
                            }
                            else
                            {
                                UIPanelGuide.StaticShowGuide(17);
                                break;
                            }
                        }
                        else
                        {
                            // A guide with no trigger level waits for the guide listed before it.
                            // For example, with ids [3, 4] and guide 3 not done, entry 4 is
                            // skipped by continue, so guides show in list order.
                            if (j > 0 && !GamePlayer.LocalPlayer.guides[DataSet.world.id_guide_main_panel[j - 1] - 1])
                            {
                                continue;
                            }
                            UIPanelGuide.StaticShowGuide(k);
                            break;
                        }
                    }
                }
            }
            jjcmark.SetActive(jjcrecordlogwatched());
            trademark.SetActive(tradeidelorrecord());
            signupbtn.gameObject.SetActive(GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.SignUp]);
            vipshopbtn.gameObject.SetActive(GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.VipShop]);
            // Later replaced by Updatemark, which sets this button from the first-top-up flag when
            // the check-new-info reply arrives.
            firsttopupbtn.gameObject.SetActive(GamePlayer.LocalPlayer.open_states[11]);
            btnShare.gameObject.SetActive(false);
            handbookbtn.gameObject.SetActive(GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.Book]);
            btns[7].gameObject.SetActive(GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.Card]);
            pilotsbtn.gameObject.SetActive(GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.Driver]);
            friendsbtn.gameObject.SetActive(GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.Friend]);
            supermirrorbtn.gameObject.SetActive(GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.Mirror]);
            btns[8].gameObject.SetActive(GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.Task]);
            // Hiding or showing feature buttons above changes the grids' children, so both grids
            // are told to re-lay-out.
            topLeftGrid.repositionNow = true;
            topRightGrid.repositionNow = true;//功能开放后重新定位

            if (GamePlayer.LocalPlayer.Friend != null)
            {
                new_fri_mark.SetActive(GamePlayer.LocalPlayer.Friend.asks.Count != 0);
            }
        }
    }

    /// <summary>
    /// Map payload from the enter-level reply. It is held only until the battle scene finishes
    /// loading and is cleared once parsed.
    /// </summary>
    byte[] mapData;
    /// <summary>
    /// Runs as the load-complete callback passed in OnEnterLevelAck. It parses the stored map bytes
    /// as a JSON string into a fresh NetSerialize, releases the buffer, and preloads battle skill
    /// resources if a map instance exists.
    /// </summary>
    void OnLoadSceneFinish()	// 载入战斗场景完成时调用
    {
        TDGAMission.OnBegin("进入副本引导");
        NetSerialize nr = new NetSerialize();
        nr.fromJSONString(Util.bytesToString(mapData));
        mapData = null;
        if (GameMap.Instance != null) GameMap.Instance.CacheAllBattleSkillResource();
    }

    /// <summary>
    /// Reply to the level-1 entry request sent from Start. An empty or null result means success:
    /// the lobby is closed, the map payload is kept for OnLoadSceneFinish, and the static scene
    /// loads asynchronously. Any other result is passed to the error-text lookup and shown in a
    /// dialog, and the lobby stays open.
    /// </summary>
    public void OnEnterLevelAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameWorld.Msg_s2c_EnterLevelAck ack = msg.BodyToObject<GameWorld.Msg_s2c_EnterLevelAck>();
        if (string.IsNullOrEmpty(ack.result))
        {
            Close();
            mapData = ack.map;
            Engine.Instance.LoadLevelAsync(ack.static_map, OnLoadSceneFinish);
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(ack.result), null, null);
        }
    }

    void NewRewardBtn(GameObject go)
    {
        Close();
        UIWheelsPrizePanel.Open();
    }

    void OnShare(GameObject go)
    {
        Close();
        UISharePanel.Open();
    }

    /// <summary>
    /// Shows or hides the arena group panel using the static sof. It expects UIPanelGroup.Instance
    /// to exist, which Start arranges when the arena has started. Any sof value other than 1 or 2
    /// makes the click do nothing.
    /// </summary>
    public void OnRealTimeFight(GameObject go)
    {
        switch (sof)
        {
            case 1: UIPanelGroup.Instance.gameObject.SetActive(true); sof = 2; break;
            case 2: UIPanelGroup.Instance.gameObject.SetActive(false); sof = 1; break;
        }
    }

    public void OnRelics(GameObject go)
    {
        // A locked feature shows a dialog that includes the configured opening level for Relics,
        // and the lobby stays open.
        if (!GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.Relics])
        {
            UIDialog.Open(string.Format(DataSet.text("ui_open_lv_yj_1"), DataSet.world.player_functions_open_level[(int)GamePlayer.Functions.Relics]), null, null);
            return;
        }
        Close();
        UIRelics.Open();
    }

    /// <summary>
    /// True when any arena log entry is still unchecked, but forced false while the arena button
    /// (btns[2]) is disabled, so a locked arena never shows its mark. An empty log list gives
    /// false.
    /// </summary>
    public bool jjcrecordlogwatched()//竞技场
    {
        bool re = false;
        int c = GamePlayer.LocalPlayer.ArenaMember.logs.Count;
        for (int i = 0; i < c; i++)
        {
            GameArenaLog log = GamePlayer.LocalPlayer.ArenaMember.logs[i];
            if (!log.check)
            {
                re = true;
                break;
            }
        }
        if (btns[2].isEnabled == false)
        {
            re = false;
        }
        return re;
    }

    /// <summary>
    /// True when any plane has a fly time of zero or any plane log is unchecked. The inner break
    /// only ends the scan of one plane's logs, and later planes cannot turn the result back to
    /// false. The result is forced false while the trade button (btns[12]) is disabled.
    /// </summary>
    public bool tradeidelorrecord()//商队
    {
        bool re = false;
        int c = GamePlayer.LocalPlayer.Planes.Count;
        for (int i = 0; i < c; i++)
        {
            GamePlane plane = GamePlayer.LocalPlayer.Planes[i];
            if (plane.flyTime == 0)
            {
                re = true;
                break;
            }
        }
        int g = GamePlayer.LocalPlayer.Planes.Count;
        for (int f = 0; f < g; f++)
        {
            int r = GamePlayer.LocalPlayer.Planes[f].logs.Count;
            for (int i = 0; i < r; i++)
            {
                GameArenaLog log = GamePlayer.LocalPlayer.Planes[f].logs[i];
                if (!log.check)
                {
                    re = true;
                    break;
                }
            }
        }
        if (btns[12].isEnabled == false)
        {
            re = false;
        }
        return re;
    }

    /// <summary>
    /// First locks all nine gated buttons: each is disabled, its SpriteK child hidden and its label
    /// cleared. Then each one whose open state is set is unlocked again with its localized title.
    /// Resetting first means a second call also relocks features whose open state has gone false.
    /// Every button needs SpriteK and Label children.
    /// </summary>
    public void LevelLimitOpen()
    {
        btns[2].isEnabled = false;
        btns[2].transform.Find("SpriteK").gameObject.SetActive(false);
        btns[2].transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
        btns[0].isEnabled = false;
        btns[0].transform.Find("SpriteK").gameObject.SetActive(false);
        btns[0].transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
        btns[13].isEnabled = false;
        btns[13].transform.Find("SpriteK").gameObject.SetActive(false);
        btns[13].transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
        btns[12].isEnabled = false;
        btns[12].transform.Find("SpriteK").gameObject.SetActive(false);
        btns[12].transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
        btns[5].isEnabled = false;
        btns[5].transform.Find("SpriteK").gameObject.SetActive(false);
        btns[5].transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
        btns[11].isEnabled = false;
        btns[11].transform.Find("SpriteK").gameObject.SetActive(false);
        btns[11].transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
        btns[9].isEnabled = false;
        btns[9].transform.Find("SpriteK").gameObject.SetActive(false);
        btns[9].transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
        relicsbtn.isEnabled = false;
        relicsbtn.transform.Find("SpriteK").gameObject.SetActive(false);
        relicsbtn.transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
        diambtn.isEnabled = false;
        diambtn.transform.Find("SpriteK").gameObject.SetActive(false);
        diambtn.transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
        if (GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.Arena])
        {
            btns[2].isEnabled = true;
            btns[2].transform.Find("SpriteK").gameObject.SetActive(true);
            btns[2].transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_wddh");
        }
        if (GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.Activity])
        {
            btns[0].isEnabled = true;
            btns[0].transform.Find("SpriteK").gameObject.SetActive(true);
            btns[0].transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_title1");
        }
        if (GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.Activity2])
        {
            btns[13].isEnabled = true;
            btns[13].transform.Find("SpriteK").gameObject.SetActive(true);
            btns[13].transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_title2");
        }
        if (GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.Plane])
        {
            btns[12].isEnabled = true;
            btns[12].transform.Find("SpriteK").gameObject.SetActive(true);
            btns[12].transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_xjmy");
        }
        if (GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.VFight])
        {
            btns[5].isEnabled = true;
            btns[5].transform.Find("SpriteK").gameObject.SetActive(true);
            btns[5].transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_vzz");
        }
        if (GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.Union])
        {
            btns[11].isEnabled = true;
            btns[11].transform.Find("SpriteK").gameObject.SetActive(true);
            btns[11].transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_lm");
        }
        if (GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.RealTimeArena])
        {
            btns[9].isEnabled = true;
            btns[9].transform.Find("SpriteK").gameObject.SetActive(true);
            btns[9].transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_ssjj");
        }
        if (GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.Relics])
        {
            relicsbtn.isEnabled = true;
            relicsbtn.transform.Find("SpriteK").gameObject.SetActive(true);
            relicsbtn.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_yjts");
        }
        if (GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.EquipFactory])
        {
            diambtn.isEnabled = true;
            diambtn.transform.Find("SpriteK").gameObject.SetActive(true);
            diambtn.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_主界_改造工厂");
        }
    }

    /// <summary>
    /// Private flags filled by OnCheckNewInfoAck and mirrored onto the screen by Updatemark.
    /// </summary>
    bool finishtaskstate;
    bool newsign;
    bool firsttopup;
    bool newact;
    bool worldbossopen;
    bool choujiangopen;
    bool topupcostopen;

    /// <summary>
    /// Reply to the check-new-info request from Start. It stores the new-task and new-login flags,
    /// appends the pay-reward states, and derives firsttopup (any entry 0 or 1) and haverobotreward
    /// (any entry 1). If the boss is open, guide index 22 is not done and the world boss feature is
    /// unlocked, it shows guide 23. Because entries only accumulate, once either derived flag is
    /// true it stays true for this lobby.
    /// </summary>
    public void OnCheckNewInfoAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GamePlayer.Msg_s2c_CheckNewInfoAck m = msg.BodyToObject<GamePlayer.Msg_s2c_CheckNewInfoAck>();
        finishtaskstate = m.new_task;
        newsign = m.new_login;
        foreach (var item in m.pay_reward)
        {
            difrobotstate.Add(item);
        }
        foreach (var item in difrobotstate)
        {
            if (item == 0 || item == 1)
            {
                firsttopup = true;
                break;
            }
        }
        for (int i = 0; i < difrobotstate.Count; i++)
        {
            if (difrobotstate[i] == 1)
            {
                haverobotreward = true;
                break;
            }
        }
        worldbossopen = m.boss;
        if (m.boss && !GamePlayer.LocalPlayer.guides[22] && GamePlayer.LocalPlayer.open_states[(int)GamePlayer.Functions.WorldBoss])
        {
            UIPanelGuide.StaticShowGuide(23);
        }
        newact = m.holiday;
        choujiangopen = m.choujiang;
        topupcostopen = m.topupcost;
        Updatemark();
    }
    
    /// <summary>
    /// Turns each pending-info flag into the visibility of its mark or button, and takes the
    /// storage mark from the laboratory's own check. It ends by repositioning both grids because
    /// several of these buttons live in them.
    /// </summary>
    public void Updatemark()
    {
        if (UILaboratory.StateMarks())
        {
            storagemark.gameObject.SetActive(true);
        }
        else
        {
            storagemark.gameObject.SetActive(false);
        }
        if (finishtaskstate)
        {
            taskmark.gameObject.SetActive(true);
        }
        else
        {
            taskmark.gameObject.SetActive(false);
        }
        if (newsign)
        {
            daysignmark.gameObject.SetActive(true);
        }
        else
        {
            daysignmark.gameObject.SetActive(false);
        }
        if (firsttopup)
        {
            firsttopupbtn.gameObject.SetActive(true);
        }
        else
        {
            firsttopupbtn.gameObject.SetActive(false);
        }
        if (worldbossopen)
        {
            worldbossbtn.gameObject.SetActive(true);
        }
        else
        {
            worldbossbtn.gameObject.SetActive(false);
        }
        if (choujiangopen)
        {
            ChouJiang.gameObject.SetActive(true);
        }
        else
        {
            ChouJiang.gameObject.SetActive(false);
        }
        if (topupcostopen)
        {
            topupcost.gameObject.SetActive(true);
        }
        else
        {
            topupcost.gameObject.SetActive(false);
        }
        topLeftGrid.repositionNow = true;
        topRightGrid.repositionNow = true;
    }
    
    /// <summary>
    /// time gates the once-per-second header refresh in Update. time2 measures how long the chat
    /// preview has been shown.
    /// </summary>
    float time;
    float time2;
    
    void Update()
    {
        Battle_Timer += RealTime.deltaTime;
        // The tip only reappears after it has been hidden for longer than the configured delay,
        // and not while a guide panel is open.
        if (!Battle_SpriteClickArea.activeSelf)
        {
            if (Battle_Timer > DataSet.world.client_battle_tip_timer)
            {
                Battle_Timer = 0;
                if (UIPanelGuide.Instance == null)
                {
                    Battle_SpriteClickArea.gameObject.SetActive(true);
                }
            }
        }
        // The header is refreshed only after more than one second has built up, not on every
        // frame. Money, level, experience, stamina, name and icon are all rebuilt here.
        time += Time.deltaTime;
        if (time > 1f)
        {
            // The VIP reward mark shows only for players with a VIP level above zero who have not
            // claimed today's reward.
            if (!GamePlayer.LocalPlayer.getVipRewardToday && GamePlayer.LocalPlayer.vipLevel != 0)
            {
                viprewardmark.gameObject.SetActive(true);
            }
            else
            {
                viprewardmark.gameObject.SetActive(false);
            }
            if (haverobotreward)
            {
                firsttopupmark.gameObject.SetActive(true);
            }
            else
            {
                firsttopupmark.gameObject.SetActive(false);
            }
            // When the remaining free gold draws reach zero, the laboratory mark is hidden even if
            // a timer has run out. For example, with a maximum of 5 and 5 used it is hidden. With
            // 3 used, it shows once either the gold or the diamond draw timer is at or below zero.
            if (DataSet.world.chouka_max_gold_count - GamePlayer.LocalPlayer.free_gold_chouka_count_today != 0)
            {
                if (GamePlayer.LocalPlayer.free_gold_chouka_timer <= 0 || GamePlayer.LocalPlayer.free_diamond_chouka_timer <= 0)
                {
                    labmark.gameObject.SetActive(true);
                }
                else
                {
                    labmark.gameObject.SetActive(false);
                }
            }
            else
            {
                labmark.gameObject.SetActive(false);
            }
            // A non-zero last_level opens the level-up popup with that value and then clears it,
            // so the popup opens once per level change.
            if (GamePlayer.LocalPlayer.last_level != 0)
            {
                LevelupControl.Open();
                LevelupControl.Instance.levelupinfo(GamePlayer.LocalPlayer.last_level);
                GamePlayer.LocalPlayer.last_level = 0;
            }
            UpdateMoney();
            showlevel.number = GamePlayer.LocalPlayer.level;
            vip.spriteName = (string.Format("{0}", GamePlayer.LocalPlayer.vipLevel));
            exp.text = string.Format("{0}/{1}", GamePlayer.LocalPlayer.exp, GamePlayer.LocalPlayer.GetLevelUpExp());
            power.text = string.Format("{0}/{1}", GamePlayer.LocalPlayer.power, GamePlayer.LocalPlayer.GetMaxPower());
            expline.fillAmount = (float)GamePlayer.LocalPlayer.exp / (float)GamePlayer.LocalPlayer.GetLevelUpExp();
            powerline.fillAmount = (float)GamePlayer.LocalPlayer.power / (float)GamePlayer.LocalPlayer.GetMaxPower();

            playername.text = GamePlayer.LocalPlayer.name;
            playerpic.mainTexture = ResourceManager.LoadIcon(GamePlayer.LocalPlayer.icon);
            time = 0;
        }
        // New chat shows the small window and keeps it up until more than 9 seconds of frame time
        // build up, then clears the flag. While waiting, it keeps refreshing the text from the
        // first entry of the world chat list.
        if (EventHook.havenewmsg)
        {
            time2 += Time.deltaTime;
            com.smallcommunity.SetActive(true);
            if (PopCommunicationPanel.worldcommunicatelist.Count != 0)
            {
                string shown;
                var latest = PopCommunicationPanel.worldcommunicatelist[0];
                // Messages longer than 20 characters are cut to their first 20 and followed by
                // "...". The color tags show the name in cyan and the text in white.
                if (latest.content.Length <= 20)
                {
                    shown = PopCommunicationPanel.worldcommunicatelist[0].content;
                }
                else
                {
                    shown = string.Format("{0}...", PopCommunicationPanel.worldcommunicatelist[0].content.Substring(0, 20));
                }
                com.smallshowmsg.text = string.Format("[00ffff]{0}:[ffffff]{1}", PopCommunicationPanel.worldcommunicatelist[0].name, shown);
            }
            if (time2 > 9)
            {
                com.smallcommunity.SetActive(false);
                EventHook.havenewmsg = false;
                time2 = 0;
            }
        }
    }

    /// <summary>
    /// The old label text is compared with the new value before it is assigned, so the shake plays
    /// only when gold or diamonds actually changed. Assigning first would make the comparison
    /// always equal.
    /// </summary>
    public void UpdateMoney()
    {
        string word = GamePlayer.LocalPlayer.gold <= 1000000 ? GamePlayer.LocalPlayer.gold.ToString() : string.Format(DataSet.text("ui_money_w_1"), GamePlayer.LocalPlayer.gold / 10000);
        if (gold.text != word)
        {
            iTween.ShakeScale(gold.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", .3f, "delay", .1f));
        }
        if (diamond.text != GamePlayer.LocalPlayer.diamond.ToString())
        {
            iTween.ShakeScale(diamond.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", .3f, "delay", .1f));
        }
        gold.text = word;
        diamond.text = GamePlayer.LocalPlayer.diamond.ToString();
    }

    public void ParelleUniverseBtn(GameObject go)
    {
        UIUpDateLogPanel.Open();
    }
    
    public void OnDiamSystem(GameObject go)
    {
        Close();
        UIDiamondSystemPanel.Open();
    }

    public void OnVipReward(GameObject go)
    {
        Close();
        // Setting pl before Open makes the top-up panel start on its VIP reward view, while
        // OnTopUp opens it without setting pl.
        TopUpPanel.pl = 1;
        TopUpPanel.Open();
    }

    public void OnTopUp(GameObject go)
    {
        Close();
        TopUpPanel.Open();
    }

    public void OnSignUp(GameObject go)
    {
        Close();
        UIDaySignPanel.Open();
    }

    public void OnAct(GameObject go)
    {
        Close();
        NationalDay.Open();
    }

    public void OnWorldBoss(GameObject go)
    {
        Close();
        UIWorldBoss.Open();
    }

    public void OnFirstTopUp(GameObject go)
    {
        Close();
        UIFirstTopUpPanel ifp = UIFirstTopUpPanel.Open();
        // The accumulated reward states are handed to the panel so it can show which top-up
        // rewards are claimable.
        ifp.TopupInfo(difrobotstate);
    }

    public void OnVipShop(GameObject go)
    {
        // Players with VIP level 0 get an explanatory dialog instead of the shop, and the lobby
        // stays open.
        if (GamePlayer.LocalPlayer.vipLevel == 0)
        {
            UIDialog.Open(DataSet.text("ui_vip_shop_open_t"), null, null);
            return;
        }
        Close();
        UIVipShopPanel.Open();
    }

    public void OnHandBook(GameObject go)
    {
        Close();
        UIHandBookPanel.Open();
    }

    public void OnSuperMirror(GameObject go)
    {
        Close();
        UISuperMirrorPanel.Open();
    }

    public void OnChouJiang(GameObject go)
    {
        Close();
        UILuckyPrizePanel.Open();
    }

    public void OnTopUpCost(GameObject go)
    {
        Close();
        UIFuliPanel.Open();
    }

    public void OnFriends(GameObject go)
    {
        Close();
        UIFriendsPanel.Open();
    }

    public void OnPilots(GameObject go)
    {
        Close();
        UIPilotPanel.Open();
    }

    /// <summary>
    /// Opens an external web top-up page in the system browser, passing the player's guid and the
    /// selected server id as query parameters. The lobby stays open.
    /// </summary>
    public void OnWedchong(GameObject go)
    {
        Application.OpenURL("http://topup.game-service.example:8080/bm/Player_GetInfo?player_id=" + GamePlayer.LocalPlayer.guid + "&server_id=" + Login.selected.id);
    }

    /// <summary>
    /// Shrinks the chat panel instead of closing the lobby, then opens the purchase prompt with
    /// type 1. Onaddgold uses type 0 for the same prompt.
    /// </summary>
    public void Onaddpower(GameObject go)
    {
        PopCommunicationPanel.Instance.SmallIt();
        BuyAttentionPanel.type = 1;
        BuyAttentionPanel.Open();
    }

    public void OnSys(GameObject go)
    {
        Close();
        SystemSetPanel.Open();
    }

    /// <summary>
    /// The mail mark is cleared first and turned on only if some mail has state 0. An empty mailbox
    /// leaves it hidden.
    /// </summary>
    public void RefreshEmail()
    {
        emailmark.gameObject.SetActive(false);
        int c = GamePlayer.LocalPlayer.MailBox.mails.Count;
        for (int i = 0; i < c; i++)
        {
            if (GamePlayer.LocalPlayer.MailBox.mails[i].state == 0)
            {
                emailmark.gameObject.SetActive(true);
                break;
            }
        }
    }

    /// <summary>
    /// The clicked object is compared with each button in turn, and most matches close the lobby
    /// before opening the target. btns[10] (mail) only shrinks the chat panel and keeps the lobby
    /// open. btns[13] opens the carbon screen with the literal type 2, while btns[0] passes the PVE
    /// carbon type.
    /// </summary>
    public void OnBtns(GameObject go)
    {
        if (go == btns[13].gameObject)
        {
            Close();
            UICarbon.Open(2);
        }
        if (go == btns[0].gameObject)
        {
            Close();
            UICarbon.Open((int)Carbon.CarbonType.PVE_CARBON);
        }
        if (go == btns[1].gameObject)
        {
            Close();
            UIFighting.Open(0, (int)eFightingType.Normal, 0);
        }
        if (go == btns[2].gameObject)
        {
            Close();
            UIJJC.Open();
        }
        if (go == btns[3].gameObject)
        {
            Close();
            GainCardPanel.Open();
        }
        if (go == btns[4].gameObject)
        {
            Close();
            ShopPanel.shop012 = 0;
            ShopPanel.Open();
        }
        if (go == btns[5].gameObject)
        {
            PopCommunicationPanel.Instance.SmallIt();
            // When today's defense id is set and no map info is cached, the info is loaded from
            // file first. A non-zero stored defense value goes straight to the fight screen.
            // Otherwise the difficulty choice popup opens on top of the lobby without closing it.
            if (GamePlayer.LocalPlayer.def_id_today != 0 && MapInfo.Info == null)
            {
                MapInfo.LoadFromFile();
            }
            if (MapInfo.Info != null && MapInfo.Info.defense != 0)
            {
                Close();
                UIVFighting.batl = MapInfo.Info.defense;
                UIVFighting.Open();
            }
            else
            {
                PopVFightChoiceDifficultyPanel.Open();
            }
        }
        if (go == btns[6].gameObject)
        {
            Close();
            UIFactory.Open();
        }
        if (go == btns[7].gameObject)
        {
            Close();
            UILaboratory.Open();
        }
        if (go == btns[8].gameObject)
        {
            Close();
            TaskPanel.Open();	
        }
        if (go == btns[9].gameObject)
        {
            Close();
            UIPanelGroup.Open();
        }
        if (go == btns[10].gameObject)
        {
            PopCommunicationPanel.Instance.SmallIt();
            UIPanelMailBox.Open();
        }
        if (go == btns[11].gameObject)
        {
            Close();
            UIUnion.Open();
        }
        if (go == btns[12].gameObject)
        {
            Close();
            TradePanel.Open();
        }
    }

    public void Onaddgold(GameObject go)
    {
        PopCommunicationPanel.Instance.SmallIt();
        BuyAttentionPanel.type = 0;
        BuyAttentionPanel.Open();
        string myJsonStr = "{'t':1,'r':2,'e':3}";
        JsonData action = JsonMapper.ToObject(myJsonStr);
        int t = (int)action["t"];
        int r = (int)action["r"];
        int e = (int)action["e"];
        Debug.Log(string.Format("t={0},r={1},e={2}", t, r, e));
    }

    public void Onadddiamond(GameObject go)
    {
        Commom.Debug("充值");
        PopCommunicationPanel.Instance.SmallIt();
        TopUpPanel.Open();
    }

    /// <summary>
    /// Clears the static reference when the object is destroyed, including destruction not caused
    /// by Close, so Open never returns a destroyed instance.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
    }

    public static MainTable Instance;

    /// <summary>
    /// Returns the live lobby if one exists. Otherwise it instantiates UI prefab slot 3 under the
    /// UI root and stores its MainTable component.
    /// </summary>
    public static MainTable Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, UIManager.Instance.UIList[3]).GetComponent<MainTable>();
        return Instance;
    }

    /// <summary>
    /// Resets the OnSwitch state even when no lobby exists. Clearing Instance right after Destroy
    /// lets a following Open in the same frame create a new lobby instead of returning the one
    /// being destroyed.
    /// </summary>
    public static void Close()
    {
        swit = 1;
        if (Instance == null)
        {
            return;
        }
        Destroy(Instance.gameObject);
        Instance = null;
    }

    /// <summary>
    /// Comparison that puts higher card levels first: it returns 1 when a is lower, -1 when a is
    /// higher and 0 when they are equal. For example, levels 5 and 9 return 1, so the level-9 card
    /// is placed first.
    /// </summary>
    public int lvSort(GameCard a, GameCard b)
    {
        if (a.level() < b.level())
        {
            return 1;
        }
        else if (a.level() > b.level())
        {
            return -1;
        }
        else if (a.level() == b.level())
        {
            return 0;
        }
        return 0;
    }

    /// <summary>
    /// Sorts the list in place in descending order of fc() by swapping pairs, which takes quadratic
    /// time. For example, values [3, 5, 4]: i=0 swaps 5 in to get [5, 3, 4], and i=1 swaps 4 and 3
    /// to get [5, 4, 3]. Equal values are never swapped.
    /// </summary>
    public void SortTheCards(List<GameCard> list)
    {
        int len = list.Count;
        for (int i = 0; i < len; i++)
        {
            GameCard tmp = list[i];
            for (int j = i + 1; j < len; j++)
            {
                if (list[j].fc() > tmp.fc())
                {
                    tmp = list[j];
                    list[j] = list[i];
                    list[i] = tmp;
                }
            }
        }
    }

    /// <summary>
    /// Plays a paired show/hide animation and rotates the switch button, alternating through the
    /// static swit. Both objects need those named clips in their animation components.
    /// </summary>
    public void OnSwitch(GameObject go)
    {
        switch (swit)
        {
            case 0: animationobj.animation.Play("BtnSmoothShow1"); switchbtn.animation.Play("Rotation1"); swit = 1; break;
            case 1: animationobj.animation.Play("BtnSmoothShow2"); switchbtn.animation.Play("Rotation2"); swit = 0; break;
        }
    }
}
