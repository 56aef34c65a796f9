/*
 * Shows the detail view of one card looked up by id: its class and grade marks, stats, pilot and
 * pilot skills, item icon and weapon skills. It also shows a tooltip with a skill's full
 * description while a skill slot is held down. Open stores the id in static c_id, instantiates the
 * prefab under the UI root and keeps the result in static Instance. Awake turns c_id into cc and
 * builds the optional extra skill panel, and Start wires the buttons and fills every widget
 * through DetailInfo. Close, or the back button, destroys the panel and clears Instance.
 */
using UnityEngine;

public class HandBookDetailPanel : MonoBehaviour
{
    
    public	UIImageButton backbtn;
    public	UISprite 	robottype;
    public	UILabel xibiename;
    public	UILabel robotname;
    public	UISprite robotquality;
    public	GameObject[] stars;
    public	UILabel atk;
    public	UILabel def1;
    public	UILabel def2;
    public	UILabel hp;
    public	UILabel step;
    public	UILabel en;
    public	UILabel dex;
    public	UILabel eva;
    public	UILabel sp;
    public	UILabel spirit;
    public	UILabel politname;
    public	UITexture politicon;
    public	UITexture[] sskillicon;
    public	UILabel[] sskillname;
    public	UITexture pieceimage;
    public	UITexture[] wskillicon;
    public	UILabel[] wskillname;
    public	GameObject[] bubbleshow;
    public	UITexture Model;
    
    public	GameObject TupoPanel;
    /// <summary>
    /// Hand-off from Open to Awake; it is static because the id is chosen before the instance
    /// exists.
    /// </summary>
    public static int c_id;
    
    /// <summary>
    /// The one live panel. Open sets it only after AddChild returns, so it is still null while the
    /// new panel's Awake runs.
    /// </summary>
    public static HandBookDetailPanel Instance;

    /// <summary>
    /// Sets c_id before instantiating because Awake reads it during AddChild. If an instance
    /// already exists it is returned as is, still showing its own card, cc, until that panel is
    /// closed and reopened.
    /// </summary>
    public static HandBookDetailPanel Open (int id)
    {
        c_id = id;

        if (Instance != null) 
        {

            return Instance;
        }
		
        // AddChild parents a copy of the prefab loaded from Resources under the UI root. Awake
        // fills cc before this returns; Start, which draws the card, runs later.
        Instance = NGUITools.AddChild (UIManager.Instance.Root.gameObject, Resources.Load ("HandBookDetailPanel") as GameObject).GetComponent<HandBookDetailPanel> ();
		
        return Instance;
    }
    
    public static void Close ()
    {
        if (Instance == null) 
        {
            return;
        }
        // Unity defers Destroy to the end of the frame, so Instance is cleared here at once. An
        // Open later in the same frame then builds a fresh panel.
        GameObject.Destroy (Instance.gameObject);
        Instance = null;
    }

    void Awake(){
        // cc is filled here rather than in Start so it is ready when Start calls DetailInfo.
        cc = DataSet.GetCard(c_id);
        // A nonzero tupoId names a second driver record, whose skill1 and skill2 are shown in
        // TupoPanel's SSkill1 and SSkill2 children. With tupoId 0, TupoPanel keeps whatever active
        // state the prefab gives it.
        if(DataSet.GetDriver (cc.driver_id).tupoId != 0){
            int tupoid2 = DataSet.GetDriver (cc.driver_id).tupoId;
            TupoPanel.SetActive(true);
            // The HandBookSkill objects are not stored. Each stays reachable through the onPress
            // delegate it registers on its own button, so its tooltip keeps working.
            HandBookSkill TupoSkill1 = new HandBookSkill(TupoPanel.transform.FindChild("SSkill1").gameObject,DataSet.GetDriver (tupoid2).skill1);
            HandBookSkill TupoSkill2 = new HandBookSkill(TupoPanel.transform.FindChild("SSkill2").gameObject,DataSet.GetDriver (tupoid2).skill2);
        }
    }

    /// <summary>
    /// The card being shown; filled in Awake and read by DetailInfo and by each press handler.
    /// </summary>
    internal config_card cc;
    // Use this for initialization
    void Start ()
    {
        
        // Dragging over the model widget rotates the scene object named ActorRoot about its up
        // axis.
        Model.gameObject.AddComponent<HandBookDetailRantor>();

        UIEventListener.Get (backbtn.gameObject).onClick = OnBack;

        // bubbleshow slots 0 to 2 show the driver's skill1 to skill3, and slots 3 to 5 show the
        // card's attackSkill, skill1 and skill2. Each handler passes its slot index so the tip is
        // placed at that slot.
        UIEventListener.Get(bubbleshow[0]).onPress = Onsskill1;
        UIEventListener.Get(bubbleshow[1]).onPress = Onsskill2;
        UIEventListener.Get(bubbleshow[2]).onPress = Onsskill3;
        UIEventListener.Get(bubbleshow[3]).onPress = Onwskill1;
        UIEventListener.Get(bubbleshow[4]).onPress = Onwskill2;
        UIEventListener.Get(bubbleshow[5]).onPress = Onwskill3;
        
        // Drawn last, after the handlers are wired, from the card Awake loaded.
        DetailInfo(cc);
    }

    // Update is called once per frame
    void Update ()
    {
        
    }

    /// <summary>
    /// Hides the first ten star objects, so stars must hold at least ten entries.
    /// </summary>
    public void SetAllStarHide ()
    {
        for (int i = 0; i < 10; ++i) {
            stars [i].SetActive (false);
        }
    }
    
    /// <summary>
    /// Fills the widgets from card, looking up the driver, skill and item records in DataSet by id
    /// on each call.
    /// </summary>
    public void DetailInfo (config_card card)
    {
        QualityMark (card);
        robotname.text = string.Format ("{0}", card.name);
        QtyMark (card);
        UIActorModle.Instance.ShowCardModel (card.id);
    
        // All stars are hidden and only the first is lit, whatever the card's data.
        SetAllStarHide ();
        stars [0].gameObject.SetActive (true);

        // The second HP figure follows an NGUI color tag. With maxHp1 1200 and maxHp2 300, the
        // label reads HP 1200 and then (300) in green.
        hp.text = string.Format ("HP {0}[00ff00]({1})", card.maxHp1, card.maxHp2);
        en.text = string.Format ("EN {0}", card.en1);
        // The other stat labels use localized format strings from DataSet.text. Each must not ask
        // for more placeholders than the arguments given; the attack string receives two, atk1 and
        // atk2.
        atk.text = string.Format (DataSet.text ("ui_hand_atk_2"), card.atk1, card.atk2);
        dex.text = string.Format (DataSet.text ("ui_hand_mz_1"), card.hit);
        sp.text = string.Format (DataSet.text ("ui_hand_bj_1"), card.critical);
        step.text = string.Format (DataSet.text ("ui_hand_ydl_1"), card.movement);
        def1.text = string.Format (DataSet.text ("ui_hand_wk_1"), card.pdef);
        def2.text = string.Format (DataSet.text ("ui_hand_jk_1"), card.mdef);
        eva.text = string.Format (DataSet.text ("ui_hand_sb_1"), card.eva);
        spirit.text = string.Format (DataSet.text ("ui_hand_js_1"), card.sp);

        politname.text = string.Format ("{0}", DataSet.GetDriver (card.driver_id).name);
        politicon.mainTexture = ResourceManager.LoadIcon (DataSet.GetDriver (card.driver_id).icon);
        // Driver skill1 and skill2 fill slot 0 and slot 1 of sskillicon and sskillname. skill3 is
        // read only by the third tooltip slot.
        sskillicon [0].mainTexture = ResourceManager.LoadIcon (DataSet.GetSkill (DataSet.GetDriver (card.driver_id).skill1).icon);
        sskillicon [1].mainTexture = ResourceManager.LoadIcon (DataSet.GetSkill (DataSet.GetDriver (card.driver_id).skill2).icon);
        sskillname [0].text = string.Format ("{0}", DataSet.GetSkill (DataSet.GetDriver (card.driver_id).skill1).name);
        sskillname [1].text = string.Format ("{0}", DataSet.GetSkill (DataSet.GetDriver (card.driver_id).skill2).name);

        // pieceimage shows the icon of the item whose id is ssId.
        pieceimage.mainTexture = ResourceManager.LoadIcon (DataSet.GetItem (card.ssId).icon);
        // Card skill1 and skill2 fill slot 1 and slot 2 of the weapon skill arrays.
        wskillicon [1].mainTexture = ResourceManager.LoadIcon (DataSet.GetSkill (card.skill1).icon);
        wskillicon [2].mainTexture = ResourceManager.LoadIcon (DataSet.GetSkill (card.skill2).icon);
        wskillname [1].text = string.Format ("{0}", DataSet.GetSkill (card.skill1).name);
        wskillname [2].text = string.Format ("{0}", DataSet.GetSkill (card.skill2).name);
    }



    /// <summary>
    /// Sets the class icon and label from classType; a null card leaves both untouched. An
    /// unmatched classType keeps the current sprite and text, but MakePixelPerfect still resizes
    /// the sprite to its current sprite's native size.
    /// </summary>
    public void QualityMark (config_card card)
    {
        if (card == null) {
            return;
        }
        switch (card.classType) {
        case ((int)Types.Level0):
            robottype.spriteName = "07机甲能力——超级系";
            xibiename.text = DataSet.text ("ui_cjx");
            break;
        case ((int)Types.Level1):
            robottype.spriteName = "07机甲能力——真实系";
            xibiename.text = DataSet.text ("ui_zsx");
            break;
        case ((int)Types.Level2):
            robottype.spriteName = "07机甲能力——综合系";
            xibiename.text = DataSet.text ("ui_zhx");
            break;
        default:
            break;
        }
        robottype.MakePixelPerfect ();
    }
    
    /// <summary>
    /// Same pattern for the grade sprite: each Robot.grade value, cast to int, picks one atlas
    /// sprite name. Other values keep the current sprite, which is still made pixel perfect.
    /// </summary>
    public void QtyMark (config_card card)
    {
        if (card == null) {
            return;
        }
        switch (card.quality) {
        case ((int)Robot.grade.C):
            robotquality.spriteName = "09说明界面_阶位C";
            break;
        case ((int)Robot.grade.B):
            robotquality.spriteName = "09说明界面_阶位B";
            break;
        case ((int)Robot.grade.A):
            robotquality.spriteName = "09说明界面_阶位A";
            break;
        case ((int)Robot.grade.S):
            robotquality.spriteName = "09说明界面_阶位S";
            break;
        case ((int)Robot.grade.SS):
            robotquality.spriteName = "09说明界面_阶位SS";
            break;
        case ((int)Robot.grade.SSS):
            robotquality.spriteName = "09说明界面_阶位SSS";
            break;
        case ((int)Robot.grade.F4S):
            robotquality.spriteName = "09说明界面_阶位4S";
            break;
        case ((int)Robot.grade.F5S):
            robotquality.spriteName = "09说明界面_阶位5S";
            break;
        case ((int)Robot.grade.FYUSHI):
            robotquality.spriteName = "09说明界面_阶位max";
            break;
        default:
            break;
        }
        robotquality.MakePixelPerfect ();
    }
    

    /// <summary>
    /// Back button handler; go is ignored and the panel is destroyed through Close.
    /// </summary>
    public void OnBack (GameObject go)
    {
        Close ();
    }
    
    /// <summary>
    /// The skill id is read on each press from cc, the card the panel shows.
    /// </summary>
    public void Onsskill1(GameObject go,bool b)
    {
        Showbubble(0,b,DataSet.GetDriver (cc.driver_id).skill1);
    }
    
    public void Onsskill2(GameObject go,bool b)
    {
        Showbubble(1,b,DataSet.GetDriver (cc.driver_id).skill2);
    }
    
    public void Onsskill3(GameObject go,bool b)
    {
        Showbubble(2,b,DataSet.GetDriver (cc.driver_id).skill3);
    }
    
    public void Onwskill1(GameObject go,bool b)
    {
        Showbubble(3,b,cc.attackSkill);
    }
    
    public void Onwskill2(GameObject go,bool b)
    {
        Showbubble(4,b,cc.skill1);
    }
    
    public void Onwskill3(GameObject go,bool b)
    {
        Showbubble(5,b,cc.skill2);
    }
    
    
    /// <summary>
    /// Opens the tooltip for skillid while slot i is held (b true) and closes it on release (b
    /// false). The text starts with the name and the green description. It then adds a line for
    /// each nonzero cost, the target kind, the range, the move and counter flags, EN, rage and SP
    /// damage, positive stat bonuses and up to two states, with each label taken from DataSet.text.
    /// </summary>
    public void Showbubble(int i,bool b,int skillid)
    {
        if(b)
        {
            string tipdesc = DataSet.GetSkill(skillid).name+"\n";
            UIPanelTip.Open();

            int isup = (i <= 1) ? (160 - 100 * (i)-20*(i-1)) : (160 - 100 * (i));
            tipdesc = tipdesc + "\n[00ff00]" + DataSet.GetSkill(skillid).description + "\n\n";
            
            // The sign of a cost picks one of two labels and Mathf.Abs prints its size. So costEn
            // -20 gives the second label followed by 20, and a zero cost adds no line.
            if(DataSet.GetSkill(skillid).costEn>0)
            {
                tipdesc += DataSet.text("client_gamecard_skill_6") + Mathf.Abs(DataSet.GetSkill(skillid).costEn)+"\n";
            }
            else if(DataSet.GetSkill(skillid).costEn<0)
            {
                tipdesc += DataSet.text("client_gamecard_skill_7") + Mathf.Abs(DataSet.GetSkill(skillid).costEn)+"\n";
            }
            
            if(DataSet.GetSkill(skillid).costSp>0)
            {
                tipdesc += DataSet.text("client_gamecard_skill_8") + Mathf.Abs(DataSet.GetSkill(skillid).costSp)+"\n";
            }
            else if(DataSet.GetSkill(skillid).costSp<0)
            {
                tipdesc += DataSet.text("client_gamecard_skill_9") + Mathf.Abs(DataSet.GetSkill(skillid).costSp)+"\n";
            }
            
            if(DataSet.GetSkill(skillid).costRage>0)
            {
                tipdesc += DataSet.text("client_gamecard_skill_10") + Mathf.Abs(DataSet.GetSkill(skillid).costRage)+"\n";
            }
            else if(DataSet.GetSkill(skillid).costRage<0)
            {
                tipdesc += DataSet.text("client_gamecard_skill_11") + Mathf.Abs(DataSet.GetSkill(skillid).costRage)+"\n";
            }
            
            // target is cast to TargetType; a value that matches no case adds no target line.
            switch((config_skill.TargetType)(DataSet.GetSkill(skillid).target))
            {
            case config_skill.TargetType.AllEnemy:
                tipdesc = tipdesc  + DataSet.text ("client_gamecard_skill_12") + "\n";
                break;
            case config_skill.TargetType.AllParty:
                tipdesc = tipdesc  + DataSet.text ("client_gamecard_skill_13") + "\n";
                break;
            case config_skill.TargetType.Enemy:
                tipdesc = tipdesc  + DataSet.text ("client_gamecard_skill_14") + "\n";
                break;
            case config_skill.TargetType.Party:
                tipdesc = tipdesc  + DataSet.text ("client_gamecard_skill_15") + "\n";
                break;
            case config_skill.TargetType.Self:
                tipdesc = tipdesc  + DataSet.text ("client_gamecard_skill_16") + "\n";
                break;
            }
            // The range prints as min-max; for example, 1 and 3 give 1-3.
            tipdesc = tipdesc + DataSet.text ("client_gamecard_skill_17") + DataSet.GetSkill(skillid).distance_min+"-"+DataSet.GetSkill(skillid).distance_max + "\n";
            if(DataSet.GetSkill(skillid).cant_use_after_move>0)
            {
                tipdesc = tipdesc + DataSet.text("client_gamecard_skill_18") + "\n";
            }
            
            if(DataSet.GetSkill(skillid).cant_counterattack>0)
            {
                tipdesc = tipdesc + DataSet.text("client_gamecard_skill_19") + "\n";
            }
            
            if(DataSet.GetSkill(skillid).en_damage!=0)
            {
                if(DataSet.GetSkill(skillid).en_damage>0)
                {
                    tipdesc += DataSet.text("client_gamecard_skill_20") + Mathf.Abs(DataSet.GetSkill(skillid).en_damage)+"\n";
                }
                else
                {
                    tipdesc += DataSet.text("client_gamecard_skill_21") + Mathf.Abs(DataSet.GetSkill(skillid).en_damage)+"\n";
                }
            }
            
            if(DataSet.GetSkill(skillid).rage_damage!=0)
            {
                if(DataSet.GetSkill(skillid).rage_damage>0)
                {
                    tipdesc += DataSet.text("client_gamecard_skill_22") + Mathf.Abs(DataSet.GetSkill(skillid).rage_damage)+"\n";
                }
                else
                {
                    tipdesc += DataSet.text("client_gamecard_skill_23") + Mathf.Abs(DataSet.GetSkill(skillid).rage_damage)+"\n";
                }
            }
            
            if(DataSet.GetSkill(skillid).sp_damage!=0)
            {
                if(DataSet.GetSkill(skillid).sp_damage>0)
                {
                    tipdesc += DataSet.text("client_gamecard_skill_24") + Mathf.Abs(DataSet.GetSkill(skillid).sp_damage)+"\n";
                }
                else
                {
                    tipdesc += DataSet.text("client_gamecard_skill_25") + Mathf.Abs(DataSet.GetSkill(skillid).sp_damage)+"\n";
                }
            }
            
            if(DataSet.GetSkill(skillid).atkF>0)
            {
                // Ratios print as truncated whole percents, so atkF 1.5 gives 150%.
                tipdesc += DataSet.text("client_gamecard_skill_26") + (int)(DataSet.GetSkill(skillid).atkF*100) + "%" + "\n";
            }
            
            if(DataSet.GetSkill(skillid).pdefPlus>0)
            {
                tipdesc += DataSet.text("client_gamecard_skill_27") + DataSet.GetSkill(skillid).pdefPlus+"\n";
            }
            
            if(DataSet.GetSkill(skillid).mdefPlus>0)
            {
                tipdesc += DataSet.text("client_gamecard_skill_28") + DataSet.GetSkill(skillid).mdefPlus+"\n";
            }
            
            if(DataSet.GetSkill(skillid).evaPlus>0)
            {
                tipdesc += DataSet.text("client_gamecard_skill_29") + DataSet.GetSkill(skillid).evaPlus+"\n";
            }
            
            if(DataSet.GetSkill(skillid).hitPlus>0)
            {
                tipdesc += DataSet.text("client_gamecard_skill_30") + DataSet.GetSkill(skillid).hitPlus+"\n";
            }
            
            if(DataSet.GetSkill(skillid).criticalPlus>0)
            {
                tipdesc += DataSet.text("client_gamecard_skill_31") + DataSet.GetSkill(skillid).criticalPlus+"\n";
            }
            
            if(DataSet.GetSkill(skillid).maxhpF>0f)
            {
                tipdesc += DataSet.text("client_gamecard_skill_32") + (int)(DataSet.GetSkill(skillid).maxhpF*100) + "%" + "\n";
            }
            
            if(DataSet.GetSkill(skillid).statePlus1 != 0)
            {
                // The localized template receives the chance as a whole percent, so prob1 0.5
                // gives 50. The state's name and description from GetState follow it.
                tipdesc = tipdesc+(string.Format(DataSet.text("client_gamecard_skill_33"),(int)(DataSet.GetSkill(skillid).prob1*100)))+ DataSet.GetState(DataSet.GetSkill(skillid).statePlus1).name+":"+DataSet.GetState(DataSet.GetSkill(skillid).statePlus1).description+"\n";
                
            }
            
            if(DataSet.GetSkill(skillid).statePlus2 != 0)
            {
                tipdesc = tipdesc+(string.Format(DataSet.text("client_gamecard_skill_34"),(int)(DataSet.GetSkill(skillid).prob2*100))) + DataSet.GetState(DataSet.GetSkill(skillid).statePlus2).name+":"+DataSet.GetState(DataSet.GetSkill(skillid).statePlus2).description+"\n";
                
            }
            
            
            
            // Transforming the local origin gives the slot's world position, which is passed to
            // SetTip with the text.
            Vector3 pos = bubbleshow[i].transform.TransformPoint(new Vector3(0,0,0));
            UIPanelTip.Instance.SetTip(false,pos,tipdesc,skillid);
        }
        else
        {
            // Releasing the press closes the tip.
            UIPanelTip.Close();
        }
    }
    
    
    
    /// <summary>
    /// Clears the static reference if the panel is destroyed by any path other than Close, unless
    /// it already refers to a newer panel.
    /// </summary>
    void OnDestroy(){
        if (Instance == this)
            Instance = null;
    }
}
