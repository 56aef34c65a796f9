/*
 * Runs the mech workshop screen. It builds one icon per card in the local player's package, shows
 * the selected card's stats, badges and map model, and sends its buttons to the level-up, evolve,
 * equip, skill and detail panels. Awake stores the scene instance and the special-type marker.
 * Start then wires the click handlers, fills the icon row and picks a card, either the first or
 * one chosen by a tutorial step. The selection lives in `card` and `currentcardindex`; the arrow
 * buttons move both, redraw through CardInfo and RobotModel, and scroll the grid. Server replies
 * for sweeps and stage resets also arrive here and refresh panels and money.
 */
using System.Collections;
using UnityEngine;
using static GameWorld;
using static GamePlayer;

/// <summary>
/// Scene component for the workshop; only one is expected at a time, reachable through Instance
/// while the scene is loaded.
/// </summary>
public class UIFactory : MonoBehaviour
{
    /// <summary>
    /// CallRobot icons in package order, so entry i belongs to Package.cards[i]; the arrow handlers
    /// and FrushRobots index it by that rule, so it must be rebuilt whenever the package changes.
    /// </summary>
    public ArrayList robotObj=new ArrayList();//机甲表
    public UILabel hp;//ui_hp    成长HP
    public UILabel en;//ui_en  成长en
    public UILabel atk;//ui_atk  成长atk
    public UILabel dex;//ui_dex  成长dex
    public UILabel sp;//ui_sp  成长sp
    public UILabel step;//ui_step      成长step
    public UILabel def1;//ui_def1  成长def1
    public UILabel def2;//ui_def2  成长def2
    public UILabel eva;//ui_ev0a  成长eva
	public UILabel spirit;
    public BitmapFont lv;//ui_lv     成长lv
    public GameCard card;//收藏的机甲
    public UILabel gold;//ui_gold     钱
    public UILabel diamond;//ui_dia    钻石
    public UILabel robotcage;//ui_rgjl  手上拥有机甲的数量
    public UIButton addgold;//ui_addg  加钱按钮
    public UIButton adddiamond;//ui_addd  加钻石按钮
    public UIButton addcage;//ui_addc   加笼子按钮
    public GameObject Grid; //预设机甲表格
    public GameObject Robot;//预设机甲图标
    public UIImageButton btnback;//回退按钮
    public UIButton btn1;
    public UIButton btn2;
    public UIButton btn3;//进化调用方法
    public UIButton btn4;
    public UIImageButton btn5;
    public UIImageButton intrclosebtn;//关闭机甲详情
    public UILabel robotintroduces;//机甲详情
    public UITexture image1;//机甲图片
    public UITexture image2;
    public UISprite intrkuang;
    public BitmapFont fightnum;
    public RobotSkillPanel robotskill;
    public GameObject intrpanel;
    public UISprite quality;//机体属性
    public UILabel xibiename;  //系别名称
    public UISprite qsprite; //机甲阶位
    public UILabel name;//机甲名称
    /// <summary>
    /// One object per star count: a card with n stars shows stars[n-1] and hides the rest, so the
    /// array needs an entry for every possible star value and at least the 10 that SetAllStarHide
    /// walks.
    /// </summary>
    public GameObject[] stars;//机甲星数
    public RobotUpLvPanel uplvpanel;//升级
    public RobotEvolvePanel evolovepanel;//进化
    public RobotEquipPanel equippanel;//装备
    public UIPanel attribute_changed_root;//属性变化父节点
    public UILabel attribute_changed_label_prefab;//属性变化UILabel预设
    /// <summary>
    /// Start delay for the next attribute-change popup; each AddAttributeChanged adds 0.2 s and
    /// Update wears it down to zero, so popups queued in one burst rise one after another instead
    /// of overlapping.
    /// </summary>
    private float _next_delay = 0;
    public GameObject[] spritemark;
    public UIImageButton leftbtn;//切换按钮
    public UIImageButton rightbtn;
    /// <summary>
    /// Position of `card` in the package, kept in step with the arrows; it decides which icon is
    /// toggled and how far the grid scrolls.
    /// </summary>
    public int currentcardindex = 0;   //当前机甲的下标
    /// <summary>
    /// Cooldown for the arrow buttons, set to client_change_card_time_cd on each accepted press;
    /// Update keeps lowering it below zero, and any value of zero or less lets the next press
    /// through.
    /// </summary>
    private float _delay_timer = 0.0f;
    public UIButton btn0;
    /// <summary>
    /// Marker shown for cards whose type is above 1; it is looked up in Awake, so it must exist at
    /// Top/BaseInfo/IfType under this object.
    /// </summary>
    private GameObject IfType;//高级机甲类型
    /// <summary>
    /// Card last drawn by RobotModel, compared by reference so a repeated call for the same card
    /// skips spawning a second model.
    /// </summary>
    public GameCard lastCard;//前次的机体
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is non-null only while the workshop scene is
    /// alive.
    /// </summary>
    public static UIFactory Instance;//场景实例化
    //批量扫荡   余下数数
    //1级装备批量扫荡
    public bool onekeytensweep = false;
    /// <summary>
    /// Number of replies already received in the running batch; it is passed to TenBattleShow as
    /// the entry's position and reset to 0 when the batch ends.
    /// </summary>
    private int quicktime = 0;
	// Use this for initialization
	void Start () 
    {
        // OnQuickBattleAck and OnBuyLevelTicketAck read ItemSweepSingle.Instance for the
        // difficulty and stage id, so the component is added before any reply can arrive.
        gameObject.AddComponent<ItemSweepSingle>();
        // Builds the icon row before any card is selected, because the arrow handlers and the
        // tutorial path rely on robotObj matching the package.
        UpdateRobotList();
        UpdateMoney();
        UIEventListener.Get(addgold.gameObject).onClick = OnAddGold;
        UIEventListener.Get(adddiamond.gameObject).onClick = OnAddDiamond;
        UIEventListener.Get(addcage.gameObject).onClick = OnAddCage;
        UIEventListener.Get(btnback.gameObject).onClick = OnBack;
        // The numbering is shifted: btn1 opens level-up through OnBtn2, and btn2 to btn5 likewise
        // map to OnBtn3 to OnBtn6.
        UIEventListener.Get(btn1.gameObject).onClick = OnBtn2;
        UIEventListener.Get(btn2.gameObject).onClick = OnBtn3;
        UIEventListener.Get(btn3.gameObject).onClick = OnBtn4;
        UIEventListener.Get(btn4.gameObject).onClick = OnBtn5;
        UIEventListener.Get(btn5.gameObject).onClick = OnBtn6;
        UIEventListener.Get(btn0.gameObject).onClick = OnBtn0;
        UIEventListener.Get(leftbtn.gameObject).onClick = Onleft;
        UIEventListener.Get(rightbtn.gameObject).onClick = Onright;
        UIEventListener.Get(intrclosebtn.gameObject).onClick = OnInteclosebtn;
        // Shows at most one tutorial step: an id qualifies only if its own flag (guides[id-1]) is
        // still false and the flag of its earlier step is true. For example, id 16 with guides[15]
        // false and guides[14] true shows step 16 and leaves the loop. Step 20 also needs level 7
        // or more; it selects the first card whose baseId is 366 or 371 and returns, skipping the
        // default selection below. If no such card exists, the loop goes on to later ids.
        for (int i = 0; i < DataSet.world.id_guide_factory.Length;i++)
        {
            int guideID=DataSet.world.id_guide_factory[i];
            if (GamePlayer.LocalPlayer.guides[guideID-1]==false)
            {
                //10~19   20~30   有一号机召唤
                if (guideID==10&&GamePlayer.LocalPlayer.guides[8]==true)
                {
                    UIPanelGuide.StaticShowGuide(guideID);
                    break;
                }
                else if (guideID == 16 && GamePlayer.LocalPlayer.guides[14] == true)
                {
                    UIPanelGuide.StaticShowGuide(guideID);
                    break;
                }
                else if (guideID == 18 && GamePlayer.LocalPlayer.guides[16] == true)
                {
                    UIPanelGuide.StaticShowGuide(guideID);
                    break;
                }
                else if (guideID == 20 && GamePlayer.LocalPlayer.guides[18] == true && GamePlayer.LocalPlayer.level >= 7)
                {
                    UIPanelGuide.StaticShowGuide(guideID);
                    foreach (GameCard c in GamePlayer.LocalPlayer.Package.cards)
                    {
                        if (c.baseId==366||c.baseId==371)
                        {
                            card = c;
                            RobotModel();
                            CardInfo(c);
                            return;
                        }
                    }
                }
            }
        }
        // Default path: the first card is selected, so the package is expected to hold at least
        // one card. The left arrow starts hidden because the index is 0, and the right arrow is
        // hidden too when there is nothing after it.
        card=GamePlayer.LocalPlayer.Package.cards[0];
        RobotModel();
        leftbtn.gameObject.SetActive(false);
        if (GamePlayer.LocalPlayer.Package.cards.Count==1)
        {
            rightbtn.gameObject.SetActive(false);
        }

        CardInfo(card);
	}
    /// <summary>
    /// Both timers only count down here; the arrow handlers and AddAttributeChanged set them.
    /// </summary>
    void Update()
    {
        if (_next_delay>0)
        {
            _next_delay -= Time.deltaTime;
        }
        _delay_timer -= Time.deltaTime;
    }
    public void OnBtn0(GameObject go)   //批量扫荡
    {
    }
    /// <summary>
    /// Builds the same stat strings as CardInfo but never writes them; it only shakes labels whose
    /// shown text differs. It must therefore run before CardInfo updates the labels, because
    /// afterwards nothing differs. It covers neither the spirit label nor the star and badge
    /// visuals.
    /// </summary>
    public void UpdataData()
    {
        //主卡部分信息
        lv.number= card.level();
        int diff1 = card.maxhp() - card.base_maxhp();
        // With no bonus the total is shown; otherwise the base value is shown with the bonus after
        // it in a green NGUI colour tag. For example, maxhp 1200 and base 1000 give "HP
        // 1000[00ff00]+200".
        string hpStr = diff1 == 0 ? string.Format("HP {0}", card.maxhp()) : string.Format("HP {0}[00ff00]+{1}", card.base_maxhp(), diff1);
        int diff2 = card.maxen() - card.base_maxen();
        string enStr = diff2 == 0 ? string.Format("EN {0}", card.maxen()) : string.Format("EN {0}[00ff00]+{1}", card.base_maxen(), diff2);
        int diff3 = card.atk() - card.base_atk();
        string atkStr = diff3 == 0 ? string.Format(DataSet.text("ui_atk_p_1"), card.atk()) : string.Format(DataSet.text("ui_atk_p_2"), card.base_atk(), diff3);
        int diff4 = card.hit() - card.base_hit();
        // Hit, critical, defence and evasion are stored in hundredths and divided by 100 for
        // display, so a hit of 8550 is shown as 85.5.
        string hitStr = diff4 == 0 ? string.Format(DataSet.text("ui_mz_p_1"), card.hit() / 100.0f) : string.Format(DataSet.text("ui_mz_p_2"), card.base_hit() / 100.0f, diff4 / 100.0f);
        int diff5 = card.critical() - card.base_critical();
        string criticalStr = diff5 == 0 ? string.Format(DataSet.text("ui_bj_p_1"), card.critical() / 100.0f) : string.Format(DataSet.text("ui_bj_p_2"), card.base_critical() / 100.0f, diff5 / 100.0f);
        int diff6 = card.movement() - card.base_movement();
        string movementStr = diff6 == 0 ? string.Format(DataSet.text("ui_ydl_p_1"), card.movement()) : string.Format(DataSet.text("ui_ydl_p_2"), card.base_movement(), diff6);
        int diff7 = card.pdef() - card.base_pdef();
        // Unlike the other stats, the defence and evasion bonuses are passed through
        // Util.toSignedString before formatting.
        string pdefStr = diff7 == 0 ? string.Format(DataSet.text("ui_wk_p_1"), card.pdef() / 100.0f) : string.Format(DataSet.text("ui_wk_p_2"), card.base_pdef() / 100.0f, Util.toSignedString(diff7 / 100.0f));
        int diff8 = card.mdef() - card.base_mdef();
        string mdefStr = diff8 == 0 ? string.Format(DataSet.text("ui_jk_p_1"), card.mdef() / 100.0f) : string.Format(DataSet.text("ui_jk_p_2"), card.base_mdef() / 100.0f, Util.toSignedString(diff8 / 100.0f));
        int diff9 = card.eva() - card.base_eva();
        string evaStr = diff9 == 0 ? string.Format(DataSet.text("ui_sb_p_1"), card.eva() / 100.0f) : string.Format(DataSet.text("ui_sb_p_2"), card.base_eva() / 100.0f, Util.toSignedString(diff9 / 100.0f));
        if (hpStr != hp.text)
        {
            // Same pop on every stat: a 1.2 local-scale shake for 0.3 s after a 0.1 s delay.
            iTween.ShakeScale(hp.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }
        if (enStr != en.text)
        {
            iTween.ShakeScale(en.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }
        if (atkStr != atk.text)
        {
            iTween.ShakeScale(atk.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }
        if (hitStr != dex.text)
        {
            iTween.ShakeScale(dex.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }
        if (criticalStr != sp.text)
        {
            iTween.ShakeScale(sp.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }
        if (movementStr != step.text)
        {
            iTween.ShakeScale(step.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }
        if (pdefStr != def1.text)
        {
            iTween.ShakeScale(def1.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }
        if (mdefStr != def2.text)
        {
            iTween.ShakeScale(def2.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }
        if (evaStr != eva.text)
        {
            iTween.ShakeScale(eva.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }
    }
    /// <summary>
    /// Makes c the selected card and rewrites the level, every stat label and the star row. It
    /// leaves the class and rank badges, the name and the model alone, so callers pair it with
    /// RobotModel. c.star() must lie between 1 and stars.Length.
    /// </summary>
    public void CardInfo(GameCard c)
    {
        // Hides every star before showing one, so a card with fewer stars than the previous card
        // does not leave the old star row visible.
        SetAllStarHide();

        stars[c.star()-1].SetActive(true);
        card =c;                 //收藏的机甲赋给card
        
        lv.number= card.level();
        int diff1 = card.maxhp() - card.base_maxhp();
        hp.text = diff1 == 0 ? string.Format("HP {0}", card.maxhp()) : string.Format("HP {0}[00ff00]+{1}", card.base_maxhp(), diff1);

        int diff2 = card.maxen() - card.base_maxen();
        en.text = diff2 == 0 ? string.Format("EN {0}", card.maxen()) : string.Format("EN {0}[00ff00]+{1}", card.base_maxen(), diff2);

        int diff3 = card.atk() - card.base_atk();
        atk.text = diff3 == 0 ? string.Format(DataSet.text("ui_atk_p_1"), card.atk()) : string.Format(DataSet.text("ui_atk_p_2"), card.base_atk(), diff3);

        int diff4 = card.hit() - card.base_hit();
        dex.text = diff4 == 0 ? string.Format(DataSet.text("ui_mz_p_1"), card.hit() / 100.0f) : string.Format(DataSet.text("ui_mz_p_2"), card.base_hit() / 100.0f, diff4 / 100.0f);

        int diff5 = card.critical() - card.base_critical();
        sp.text = diff5 == 0 ? string.Format(DataSet.text("ui_bj_p_1"), card.critical() / 100.0f) : string.Format(DataSet.text("ui_bj_p_2"), card.base_critical() / 100.0f, diff5 / 100.0f);

        int diff6 = card.movement() - card.base_movement();
        step.text = diff6 == 0 ? string.Format(DataSet.text("ui_ydl_p_1"), card.movement()) : string.Format(DataSet.text("ui_ydl_p_2"), card.base_movement(), diff6);

        int diff7 = card.pdef() - card.base_pdef();
        def1.text = diff7 == 0 ? string.Format(DataSet.text("ui_wk_p_1"), card.pdef() / 100.0f) : string.Format(DataSet.text("ui_wk_p_2"), card.base_pdef() / 100.0f, Util.toSignedString(diff7 / 100.0f));

        int diff8 = card.mdef() - card.base_mdef();
        def2.text = diff8 == 0 ? string.Format(DataSet.text("ui_jk_p_1"), card.mdef() / 100.0f) : string.Format(DataSet.text("ui_jk_p_2"), card.base_mdef() / 100.0f, Util.toSignedString(diff8 / 100.0f));

        int diff9 = card.eva() - card.base_eva();
        eva.text = diff9 == 0 ? string.Format(DataSet.text("ui_sb_p_1"), card.eva() / 100.0f) : string.Format(DataSet.text("ui_sb_p_2"), card.base_eva() / 100.0f, Util.toSignedString(diff9 / 100.0f));

        // Spirit is set only here, so UpdataData never animates it.
        int diff10 = card.maxsp() - card.base_maxsp();
        spirit.text = diff10 == 0 ? string.Format(DataSet.text("ui_js_p_1"), card.maxsp()) : string.Format(DataSet.text("ui_js_p_2"), card.base_maxsp(), diff10);
    }
    /// <summary>
    /// Steps the selection one card to the left, unless the cooldown is still running. The icon,
    /// labels, marks and model follow the new index. Icons sit 110 apart, and past index 5 the grid
    /// springs left by 110 per extra card; for example, index 7 targets x = -220. Reaching index 5
    /// from the right springs the grid back to x = 0.
    /// </summary>
    public void Onleft(GameObject go)
    {
        if (_delay_timer > 0)
        {
            return;
        }
        // The cooldown restarts even when the index is already 0 and nothing moves.
        _delay_timer = DataSet.world.client_change_card_time_cd;
        if (currentcardindex>0)
        {
            currentcardindex--;
            Debug.Log(currentcardindex);
            card=GamePlayer.LocalPlayer.Package.cards[currentcardindex];
            CallRobot team = robotObj[currentcardindex] as CallRobot;
            // Checks the icon that matches the new index so the row highlight follows the arrows.
            team.GetComponent<UIToggle>().value = true;
            team.GetComponent<UIToggle>().startsChecked = true;
            CardInfo(card);
            Commom.updatamarks(card);
            RobotModel();
            if (currentcardindex==5)
            {
                NGUITools.AddMissingComponent<SpringPanel>(Grid).target = new Vector3(0f, -25, 0f);
                NGUITools.AddMissingComponent<SpringPanel>(Grid).enabled = true;
            }
            if (currentcardindex>5)
            {
                int Runrobotcount = currentcardindex - 5;
                NGUITools.AddMissingComponent<SpringPanel>(Grid).target = new Vector3(110 * (-Runrobotcount), -25, 0f);
                NGUITools.AddMissingComponent<SpringPanel>(Grid).enabled = true;
            }


        }
        // Any index inside the package leaves a card to its right, so the right arrow is shown
        // again after moving left.
        if (currentcardindex<GamePlayer.LocalPlayer.Package.cards.Count)
        {
            rightbtn.gameObject.SetActive(true);
        }
        if (currentcardindex==0)
        {
            leftbtn.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Mirror of Onleft: it moves one card to the right within the package and scrolls once the
    /// index passes 5; index 6, for example, targets x = -110.
    /// </summary>
    public void Onright(GameObject go)
    {
        if (_delay_timer > 0)
        {
            return;
        }
        _delay_timer = DataSet.world.client_change_card_time_cd;
        // The last valid index is Count - 1, so the right arrow does nothing at the end of the
        // list.
        if (currentcardindex < GamePlayer.LocalPlayer.Package.cards.Count-1)
        {
            currentcardindex++;
            card = GamePlayer.LocalPlayer.Package.cards[currentcardindex];
            CallRobot team = robotObj[currentcardindex] as CallRobot;
            team.GetComponent<UIToggle>().value = true;
            team.GetComponent<UIToggle>().startsChecked = true;

            CardInfo(card);
            Commom.updatamarks(card);
            RobotModel();

            if (currentcardindex > 5)
            {
                int Runrobotcount = currentcardindex - 5;
                NGUITools.AddMissingComponent<SpringPanel>(Grid).target = new Vector3(110 * (-Runrobotcount), -25, 0f);
                NGUITools.AddMissingComponent<SpringPanel>(Grid).enabled = true;
            }

        }
        if (currentcardindex > 0)
        {
            leftbtn.gameObject.SetActive(true);
        }
        // Hides the right arrow once the last card is reached.
        if (currentcardindex == GamePlayer.LocalPlayer.Package.cards.Count-1)
        {
            rightbtn.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Sets the class badge and its text from the base data's classType 0, 1 or 2. Any other value
    /// leaves the previous sprite and text in place, and MakePixelPerfect then resizes the badge to
    /// its sprite's own size.
    /// </summary>
    public void QualityMark(GameCard card)    //机体属性标定
    {
        int num = card.BaseData().classType;   //基础类型ID
        switch (num)
        {
            //超级系
            case 0:
                quality.spriteName = "07机甲能力——超级系";
                xibiename.text = DataSet.text("ui_cjx");
                break;
            //真实系
            case 1:
                quality.spriteName = "07机甲能力——真实系";
                xibiename.text = DataSet.text("ui_zsx");
                break;
            //综合系
            case 2:
                quality.spriteName = "07机甲能力——综合系";
                xibiename.text = DataSet.text("ui_zhx");
                break;
        }
        quality.MakePixelPerfect();
    }
    /// <summary>
    /// Picks the rank sprite for quality 0 to 8, with 8 as the top sprite. Any other value keeps
    /// the previous sprite, which is then resized to its native size.
    /// </summary>
    public void QtyMark(GameCard card)    //机体阶位标定
    {
        int num = card.quality();
        switch (num)
        {
            //C
            case 0:
                qsprite.spriteName = "09说明界面_阶位C";
                break;
            //B
            case 1:
                qsprite.spriteName = "09说明界面_阶位B";
                break;
            //A
            case 2:
                qsprite.spriteName = "09说明界面_阶位A";
                break;
            //S
            case 3:
                qsprite.spriteName = "09说明界面_阶位S";
                break;
            //SS
            case 4:
                qsprite.spriteName = "09说明界面_阶位SS";
                break;
            //SSS
            case 5:
                qsprite.spriteName = "09说明界面_阶位SSS";
                break;
            //4S
            case 6:
                qsprite.spriteName = "09说明界面_阶位4S";
                break;
            //5S
            case 7:
                qsprite.spriteName = "09说明界面_阶位5S";
                break;
            case 8:
                qsprite.spriteName = "09说明界面_阶位max";
                break;
        }
        qsprite.MakePixelPerfect();
    }
    /// <summary>
    /// Walks a fixed 10 entries, so stars must hold at least 10 objects.
    /// </summary>
    public void SetAllStarHide()
    {
        int starCount = 10;
        for (int j = 0; j < starCount; j++)
        {
            stars[j].SetActive(false);
        }
    }
    /// <summary>
    /// Redraws everything tied to the selected card's identity: the class and rank badges, the
    /// name, the special-type marker, the stars and a new character in group 1 of the current map.
    /// It returns at once when card is still lastCard, which is why the panel handlers can call it
    /// freely. Card types 2 and 3 show the IfType3 and IfType4 children; a type above 3 shows the
    /// marker with both children hidden.
    /// </summary>
    public void RobotModel()
    {
        if (lastCard == card)
        {
            return;
        }
        lastCard = card;
        QualityMark(card);//属性标志
        QtyMark(card);   //阶位标志
        name.text = string.Format("{0}", card.GetName());   //机体名称
        Debug.Log(card.type()+"   机甲的类型");
        if (card.type()>1)
        {
            IfType.SetActive(true);
            IfType.transform.Find("IfType3").gameObject.SetActive(card.type()==2);
            IfType.transform.Find("IfType4").gameObject.SetActive(card.type()==3);
        }
        else
        {
            IfType.SetActive(false);
        }
        SetAllStarHide();
        stars[card.star() - 1].SetActive(true);
        // Assumes the loaded map is a GameMapFactory; the new character is tied to that map and
        // handed to it through SetCharactor.
        GameMapFactory map = GameMap.Instance as GameMapFactory;
        GameCharactor charactor = ObjectManager.CreateGameObject(ClassType.GameCharactor) as GameCharactor;
        charactor.hide_group = true;
        charactor.InitCreate(card, map.GetGroup(1));
        charactor.map = map;
        map.SetCharactor(charactor);
    }
    /// <summary>
    /// Shakes the gold and diamond labels only when the player's value differs from the shown text,
    /// so the comparison has to happen before the texts are overwritten.
    /// </summary>
    public void UpdateMoney()
    {
        //修改钱
        if (gold.text!=LocalPlayer.gold.ToString())
        {
            iTween.ShakeScale(gold.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }
        if (diamond.text != LocalPlayer.diamond.ToString())
        {
            iTween.ShakeScale(diamond.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }


        gold.text=LocalPlayer.gold.ToString();
        //修改钻石
        diamond.text=LocalPlayer.diamond.ToString();
    }
    //移除robot表格
    public void UpdateRobotList()
    {
        // Destroys the old icons first, so rebuilding never leaves stale entries whose indexes no
        // longer match the package.
        if (robotObj.Count!=0)
        {
            for (int i = 0; i < robotObj.Count;i++ )
            {
                CallRobot CR = robotObj[i] as CallRobot;
                Destroy(CR.gameObject);
            }
            robotObj.Clear();
        }
        int total = GamePlayer.LocalPlayer.Package.cards.Count;
        for (int i = 0; i < total;i++ )
        {
            GameCard c = GamePlayer.LocalPlayer.Package.cards[i];
            GameObject go = NGUITools.AddChild(Grid, Robot);   //图片赋值
            CallRobot CallRobot = go.GetComponent<CallRobot>();
            // Lays icons out in a row at x = -270 + 110·i, so the fourth icon (i = 3) sits at x =
            // 60; the arrow scroll offsets assume this 110 spacing.
            go.transform.localPosition = new Vector3(-270 + 110 * i, 0,0);//位置相同
            CallRobot.RobotInfo(c);
            CallRobot.index = i;
            robotObj.Add(CallRobot);
            // Only the first icon is clicked and toggled on, which matches the default selection
            // of card 0 made in Start.
            if (i == 0)
            {
                CallRobot.OnClick();
                CallRobot.GetComponent<UIToggle>().value = true;
                CallRobot.GetComponent<UIToggle>().startsChecked = true;
            }
        }
    }
    /// <summary>
    /// Same rebuild as UpdateRobotList, but the icons are stacked in a column at y = 210 - 120·i
    /// and none is clicked or toggled.
    /// </summary>
    public void UpdateRobotListWithNoSelect()  //更新机甲表格而没有选择第一个机甲
    {
        if (robotObj.Count != 0)
        {
            for (int i = 0; i < robotObj.Count; i++)
            {
                CallRobot CR = robotObj[i] as CallRobot;
                Destroy(CR.gameObject);
            }
            robotObj.Clear();
        }
        int total = GamePlayer.LocalPlayer.Package.cards.Count;
        for (int i = 0; i < total; i++)
        {
            GameCard c = GamePlayer.LocalPlayer.Package.cards[i];
            GameObject go = NGUITools.AddChild(Grid, Robot);   //图片赋值
            CallRobot CallRobot = go.GetComponent<CallRobot>();
            go.transform.localPosition = new Vector3(0, 210-120 * i, 0);
            CallRobot.RobotInfo(c);
            CallRobot.index = i;
            robotObj.Add(CallRobot);
        }
    }
    /// <summary>
    /// Rewrites gold, diamond and the card count as "count/max" without the shake animation, then
    /// asks each icon to refresh. It goes through Instance and indexes robotObj by card position,
    /// so the icon list must already hold an entry for every card.
    /// </summary>
    public void FrushRobots()  //用于设置跳过
    {
        gold.text=GamePlayer.LocalPlayer.gold.ToString();
        diamond.text=GamePlayer.LocalPlayer.diamond.ToString();
        robotcage.text = GamePlayer.LocalPlayer.Package.cards.Count + "/" + GamePlayer.LocalPlayer.GetMaxCard();
        int total = GamePlayer.LocalPlayer.Package.cards.Count;
        for (int i = 0; i < total; i++)
        {
            CallRobot CR = Instance.robotObj[i] as CallRobot;
            CR.Frush();
        }
    }
    public void OnAddGold(GameObject go)       //加钱
    {
        // Type 0 is set before Open so the purchase panel knows which purchase it is for.
        BuyAttentionPanel.type = 0;
        BuyAttentionPanel.Open();
    }
    public void OnAddDiamond(GameObject go)    //加钻石
    {
        // The top-up screen opens in the main scene, where its back button leads.
        Engine.Instance.LoadLevelAsync("Main", OnLoadTopUpFinish);
    }
    public void OnAddCage(GameObject go)       //加笼子
    {

    }
    /// <summary>
    /// Leaves the workshop by loading the main scene; see Close.
    /// </summary>
    public void OnBack(GameObject go)
    {
       Close();
    }
    public void OnBtn2(GameObject go)    //升级机甲
    {
        // The panel opens for the currently selected card; RobotModel does nothing here unless the
        // selection changed without it.
        uplvpanel.SetAct(true);
        uplvpanel.CardInfo(card);
        RobotModel();
    }
    public void OnBtn3(GameObject go)    //进化机甲
    {
        evolovepanel.SetAct(true);
        evolovepanel.CardInfo(card);
        RobotModel();
    }
    public void OnBtn4(GameObject go)     //机甲装备
    {
        // The equip panel also needs UpdataMark after CardInfo to refresh its markers for the new
        // card.
        equippanel.SetAct(true);
        equippanel.CardInfo(card);
        equippanel.UpdataMark();
        RobotModel();
    }
    public void OnBtn5(GameObject go)      //机甲技能
    {
        robotskill.SetAct(true);
        robotskill.CardInfo(card);
        RobotModel();
    }
    /// <summary>
    /// Fills the detail popup from the selected card's base description, its two icons, a frame
    /// tinted by base quality and its fight value. The collider is resized after the text changes
    /// so it matches the new label size.
    /// </summary>
    public void OnBtn6(GameObject go)      //机甲详情
    {
        intrpanel.SetActive(true);
        robotintroduces.text = string.Format("\n{0}", card.BaseData().description);
        robotintroduces.GetComponent<UIWidget>().ResizeCollider();
        image1.mainTexture = ResourceManager.LoadIcon(card.icon1());
        image2.mainTexture = ResourceManager.LoadIcon(card.icon2());
        int Q = card.BaseData().quality;
        intrkuang.color = Util.quality_color(Q);
        fightnum.number = card.fc();
    }
    /// <summary>
    /// Clears the detail popup so the next opening starts empty and the two textures are no longer
    /// held.
    /// </summary>
    public void OnInteclosebtn(GameObject go)   //关闭机甲详情
    {
        intrpanel.SetActive(false);
        robotintroduces.text=string.Empty;
        image1.mainTexture = null;
        image2.mainTexture = null;
        fightnum.number = 0;
    }
    /// <summary>
    /// Spawns a green label that waits for the queued delay, then rises 100 units while fading from
    /// 1 to 0 over one second. The label gets a DestroyThisTimed with time 5 to remove it. Three
    /// calls in one frame get delays 0, 0.2 and 0.4.
    /// </summary>
    public void AddAttributeChanged(string labelText)
    {
        UILabel item = NGUITools.AddChild(attribute_changed_root.gameObject, attribute_changed_label_prefab.gameObject).GetComponent<UILabel>();
        // Near-zero alpha keeps a waiting label hidden until its delayed fade-in starts at full
        // opacity.
        item.alpha = 0.01f;
        item.text = "[00ff00]" + labelText;
        TweenPosition tp = item.gameObject.AddComponent<TweenPosition>();
        tp.duration = 1.0f;
        tp.from = Vector3.zero;
        tp.to = new Vector3(0, 100, 0);
        tp.delay = _next_delay;
        tp.PlayForward();
        TweenAlpha tq = item.gameObject.AddComponent<TweenAlpha>();
        tq.from =1;
        tq.to = 0;
        tq.duration = 1.0f;
        tq.delay = _next_delay;
        tq.PlayForward();
        DestroyThisTimed DT = item.gameObject.AddComponent<DestroyThisTimed>();
        DT.time = 5;

        _next_delay += 0.2f;
    }
    /// <summary>
    /// Runs before Start, so Instance and IfType are ready before Start or RobotModel need them.
    /// </summary>
    void Awake()     //Awake优先级高于start
    {
        Instance = this;
        IfType = this.transform.FindChild("Top/BaseInfo/IfType").gameObject;
    }
    /// <summary>
    /// Clearing the instance lets Open load the workshop again after the scene is left.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
    }
    static void OnLoadFactoryFinish()
    {
    }
    static void OnLoadMainFinish()
    {
        MainTable.Open();
    }
    static void OnLoadTopUpFinish()
    {
        MainTable.Open();
        TopUpPanel.Open();
    }
    /// <summary>
    /// Loads the workshop scene only if no workshop instance exists, so repeated calls while it is
    /// loaded do nothing.
    /// </summary>
    public static void Open()
    {
        if (Instance != null)
        {
            return;
        }
        Engine.Instance.LoadLevelAsync("Factory", OnLoadFactoryFinish);
    }

    /// <summary>
    /// Always loads the main scene; OnLoadMainFinish then opens the main table.
    /// </summary>
    public static void Close()
    {
        Engine.Instance.LoadLevelAsync("Main", OnLoadMainFinish);
    }
    /// <summary>
    /// Handles a sweep reply. Outside batch mode it shows the gains or the error once. In batch
    /// mode each reply goes to the gain panel with its position in quicktime. The batch closes
    /// after 10 replies at difficulty 0 or 3 replies at difficulty 1; closing resets the flag,
    /// refreshes the compound popup if one is open, and redraws the evolve panel for the selected
    /// card.
    /// </summary>
    public void OnQuickBattleAck(Msg msg)
    {
        Debug.Log("扫荡返回");
        // The waiting indicator is hidden before anything else, so it disappears whether the sweep
        // succeeded or failed.
        Engine.HideWaitingUI();
        GameWorld.Msg_s2c_SweepLevelAck ack = msg.BodyToObject<GameWorld.Msg_s2c_SweepLevelAck>();//返回数据
        if (onekeytensweep)
        {
            int backCount = GamePlayer.LocalPlayer.Package.ItemNumber(41);
            // A failed sweep shows its error instead of a gain, and still counts toward the batch.
            // If Open returns null, it is called a second time and the panel from that call is
            // used.
            if (!string.IsNullOrEmpty(ack.result))
            {
                UIDialog.Open(DataSet.GetErrorString(ack.result));
            }
            else if (PopQuickBattleGainPanel.Open() != null)
            {
                PopQuickBattleGainPanel.Instance.TenBattleShow(ack.items, ack.ext_items, ack.exp, ack.gold,quicktime);
            }
            else
            {
               PopQuickBattleGainPanel panel= PopQuickBattleGainPanel.Open();
               panel.TenBattleShow(ack.items, ack.ext_items, ack.exp, ack.gold,quicktime);
            }
            quicktime++;
            if (ItemSweepSingle.Instance.dify==0)
            {
                if (quicktime==10)
                {
                    quicktime = 0;
                    onekeytensweep = false;
                    if (PopPanel.Instance != null)
                    {
                        PopPanel.Instance.popcompound.EquipmentInfo(PopPanel.Instance.id);
                    }
                    evolovepanel.CardInfo(card);
                }
            }
            else if (ItemSweepSingle.Instance.dify == 1)
            {
                if (quicktime == 3)
                {
                    quicktime = 0;
                    onekeytensweep = false;
                    if (PopPanel.Instance != null)
                    {
                        PopPanel.Instance.popcompound.EquipmentInfo(PopPanel.Instance.id);
                    }
                    evolovepanel.CardInfo(card);
                }
            }
            
        }
        else
        {
            if (string.IsNullOrEmpty(ack.result))
            {
                PopQuickBattleGainPanel.Open().QuickBattleResultInfo(ack.items, ack.ext_items, ack.exp, ack.gold);
                int backCount = GamePlayer.LocalPlayer.Package.ItemNumber(41);
            }
            else
            {
                UIDialog.Open(DataSet.GetErrorString(ack.result));
            }
        }
    }
    /// <summary>
    /// Handles a stage-reset purchase reply. On success it looks up the price paid, reports it as a
    /// purchase, shows a confirmation and refreshes the money labels.
    /// </summary>
    public void OnBuyLevelTicketAck(GamePlayer.Msg_s2c_BuyLevelTicketAck msg)
    {
        Engine.HideWaitingUI();
        if (string.IsNullOrEmpty(msg.error))
        {
            // The price comes from instance_elite_buy_cost indexed by this stage's reset count,
            // with the last entry used once the count runs past the table. For example, a table of
            // 3 prices with count 5 uses index 2, while count 1 uses index 1.
            int v = GamePlayer.LocalPlayer.level_reset_count[ItemSweepSingle.Instance.gateid - 1] >= DataSet.world.instance_elite_buy_cost.Length ? DataSet.world.instance_elite_buy_cost[DataSet.world.instance_elite_buy_cost.Length - 1] : DataSet.world.instance_elite_buy_cost[GamePlayer.LocalPlayer.level_reset_count[ItemSweepSingle.Instance.gateid - 1]];
            TDGAItem.OnPurchase("重置副本", 1, v);
            //重置关卡成功;
            UIDialog.Open(DataSet.text("ui_bss"));
            UpdateMoney();
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(msg.error));
        }
    }
}
