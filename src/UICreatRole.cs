/*
 * Character creation screen: the player picks one of two robots, one of eight portraits and a
 * name, then confirms. OnConfirm sends the create request. On success, OnCreatePlayerAck rebuilds
 * the local player from the returned data and asks to enter level 1. OnEnterLevelAck then closes
 * the panel and loads the returned scene, whose map data OnLoadSceneFinish parses once loading
 * ends. Each request shows the waiting overlay and each reply hides it. robottype, icon and sex
 * hold the current choices, and sex picks which name list OnRandom draws from.
 */
using UnityEngine;

public class UICreatRole : MonoBehaviour {
	
	public UIImageButton btnback;
	public UIImageButton btnconfirm;
	public UIImageButton btnrandom;
	public UIButton[]    btnrobot;
	public UIButton[]    btnrole;
	public UISprite 	roleimage;
	public UISprite 	robotimage1;
	public UISprite 	robotimage2;
	public UILabel  	robotdescription;
	public UIInput		rolename;
	public	UIButton[] 	alterrobot;
	public UILabel		robotname;
	public UIImageButton	seltimage;
	public	GameObject	images;
	
	/// <summary>
	/// 0 or 1, set by OnRobot1 or OnRobot2 and sent as actorIndex.
	/// </summary>
	private int	robottype = 0;
	private int sex = 0;							//性别
	/// <summary>
	/// Holds the map bytes from OnEnterLevelAck until the scene finishes loading; cleared after
	/// parsing.
	/// </summary>
	private byte[] mapData;
	
	/// <summary>
	/// Starts equal to the key OnRole1 sets, so a player who never opens the picker sends that
	/// icon.
	/// </summary>
	private string icon = "03创建界面_头像1";		//头像种类
	/// <summary>
	/// The robot OnAlt shows next; it starts at 2, so the first alternate press selects robot 2.
	/// </summary>
	private int	nextRobot = 2;									//判断显示哪个英雄形象
	public static UICreatRole	Instance;
	// Use this for initialization
	void Start () {
		TDGAMission.OnBegin("注册+创建角色");
		
		// Fills the name field before any portrait is chosen, using the default sex 0 list.
		OnRandom(null);
		
		UIEventListener.Get(btnback.gameObject).onClick 			= OnBack;
		UIEventListener.Get(btnconfirm.gameObject).onClick 			= OnConfirm;
		UIEventListener.Get(btnrandom.gameObject).onClick 			= OnRandom;
		UIEventListener.Get(btnrobot[0].gameObject).onClick 		= OnRobot1;
		UIEventListener.Get(btnrobot[1].gameObject).onClick 		= OnRobot2;
		UIEventListener.Get(btnrole[0].gameObject).onClick 			= OnRole1;
		UIEventListener.Get(btnrole[1].gameObject).onClick 			= OnRole2;
		UIEventListener.Get(btnrole[2].gameObject).onClick 			= OnRole3;
		UIEventListener.Get(btnrole[3].gameObject).onClick 			= OnRole4;
		UIEventListener.Get(btnrole[4].gameObject).onClick 			= OnRole5;
		UIEventListener.Get(btnrole[5].gameObject).onClick 			= OnRole6;
		UIEventListener.Get(btnrole[6].gameObject).onClick 			= OnRole7;
		UIEventListener.Get(btnrole[7].gameObject).onClick 			= OnRole8;
		UIEventListener.Get(alterrobot[0].gameObject).onClick		= OnAlt;
		UIEventListener.Get(alterrobot[1].gameObject).onClick		= OnAlt;
		UIEventListener.Get(seltimage.gameObject).onClick			= OnSeltimage;
		robotdescription.text = DataSet.text("ui_main_role1");
		robotname.text = DataSet.text("ui_role1_n");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	
	
	public void OnAlt(GameObject go)			//机器人切换按钮
	{	
		// nextRobot changes only here, so clicking a robot button directly does not move it;
		// pressing alternate after picking robot 2 by hand selects robot 2 again.
		switch(nextRobot)
		{
		case 1:
			btnrobot[0].GetComponent<UIToggle>().value = true;
			btnrobot[0].GetComponent<UIToggle>().startsActive = true;
			OnRobot1(null);
			nextRobot = 2;
			break;
		case 2:
			btnrobot[1].GetComponent<UIToggle>().value = true;
			btnrobot[1].GetComponent<UIToggle>().startsActive = true;
			OnRobot2(null);
			nextRobot = 1;
			break;
		}
		
	}
	
	public void OnSeltimage(GameObject go)									//显示头像选择界面
	{
		images.SetActive(true);	
	}
	
	public void OnBack(GameObject go)
	{
		Close();
		Login.Open();
	}
	
	public void OnConfirm(GameObject go)
	{
		// An empty name is rejected locally and nothing is sent.
		if(string.IsNullOrEmpty(rolename.value))
		{
			UIDialog.Open(DataSet.text("ui_no_empty_n"));
			return;	
		}
		
		
		GameWorld.Msg_c2s_CreatePlayer requestData = new GameWorld.Msg_c2s_CreatePlayer();
		requestData.actorIndex = robottype;
		requestData.icon = icon;			//头像
		requestData.name = rolename.value;
		Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)eMsgOperate.C2S_CreatePlayer, requestData);
		Engine.ShowWaitingUI();
			
	}
	
	public void OnRandom(GameObject go)									//随机角色名
	{
		// Random.Range with ints excludes the upper bound, so surnames come from entries 0–163 and
		// given names from 0–389; DataSet.name needs at least 390 entries.
		int index = Random.Range(0,164);
		
		int index_1 = Random.Range(0,390);
		int index_2 = Random.Range(0,390);
		string randomName = string.Empty;
		
		// sex 0 takes manName0 and sex 1 takes maleName0, each from its own drawn index; any other
		// value leaves the name empty.
		if(sex == 0)
		{
			randomName =DataSet.name[index].fn +DataSet.name[index_1].manName0;
		}
		
		if(sex == 1)
		{
			randomName =DataSet.name[index].fn +DataSet.name[index_2].maleName0;
		}
		(rolename.transform.Find("Label").GetComponent<UILabel>()).text = randomName;
		// Both the child Label's text and the input value are written; the value is what OnConfirm
		// sends.
		rolename.value = randomName;
	}
	
	public void OnRobot1(GameObject go)					//机器人1角色
	{
		 // The chosen robot is drawn in front (depth 5), lighter (200/255, about 0.78), at full
		 // scale at (-30,25). The other goes behind (depth 3), darker (128/255, about 0.5), at 0.6
		 // scale at (-220,120). Both move over 0.5 s, and OnRobot2 mirrors this.
		 robottype = 0;
	
		//机器人界面
		robotimage1.depth = 5;
		robotimage1.color = new Color(200/255f,200/255f,200/255f);
		iTween.ScaleTo(robotimage1.gameObject,iTween.Hash("scale",new Vector3(1,1,1),"islocal",true,"time",0.5f));
		iTween.MoveTo(robotimage1.gameObject,iTween.Hash("position",new Vector3(-30,25,1),"islocal",true,"time",0.5f));
		
		robotimage2.depth = 3;
		robotimage2.color = new Color(128/255f,128/255f,128/255f);
		iTween.ScaleTo(robotimage2.gameObject,iTween.Hash("scale",new Vector3(0.6f,0.6f,1),"islocal",true,"time",0.5f));	
		iTween.MoveTo(robotimage2.gameObject,iTween.Hash("position",new Vector3(-220,120,1),"islocal",true,"time",0.5f));
		
		robotname.text = DataSet.text("ui_role1_n");
		robotdescription.text = DataSet.text("ui_main_role1");
	}
	
		public void OnRobot2(GameObject go)				//机器人2角色
	{
		robottype = 1;
		//机器人界面
		robotimage1.depth = 3;
		robotimage1.color = new Color(128/255f,128/255f,128/255f);
		iTween.ScaleTo(robotimage1.gameObject,iTween.Hash("scale",new Vector3(0.6f,0.6f,1),"islocal",true,"time",0.5f));
		iTween.MoveTo(robotimage1.gameObject,iTween.Hash("position",new Vector3(-220,120,1),"islocal",true,"time",0.5f));
		
		
		robotimage2.depth = 5;
		robotimage2.color = new Color(200/255f,200/255f,200/255f);
		iTween.ScaleTo(robotimage2.gameObject,iTween.Hash("scale",new Vector3(1,1,1),"islocal",true,"time",0.5f));	
		iTween.MoveTo(robotimage2.gameObject,iTween.Hash("position",new Vector3(-30,25,1),"islocal",true,"time",0.5f));
		
		robotname.text = DataSet.text("ui_role2_n");
		robotdescription.text = DataSet.text("ui_main_role2");
	}
	
	/// <summary>
	/// Each OnRole handler stores the portrait key sent on confirm, swaps the large sprite and sets
	/// sex (0 for roles 1–4, 1 for roles 5–8). It then rerolls the name from the matching list,
	/// hides the picker and shows the chosen portrait on the picker button.
	/// </summary>
	public void OnRole1(GameObject go)				 	//选择形象1
	{
		icon = "03创建界面_头像1";
		roleimage.spriteName = "03创建界面_主角1";
		roleimage.MakePixelPerfect();
		
		sex = 0;
		OnRandom(null);
		
		images.SetActive(false);
		
		(seltimage.transform.Find("image").GetComponent<UITexture>()).mainTexture = ResourceManager.LoadIcon(icon);
	}
	public void OnRole2(GameObject go)
	{
		icon = "03创建界面_头像2";
		roleimage.spriteName = "03创建界面_主角2";
		roleimage.MakePixelPerfect();
	
		sex = 0;
		OnRandom(null);
		
		images.SetActive(false);

		(seltimage.transform.Find("image").GetComponent<UITexture>()).mainTexture = ResourceManager.LoadIcon(icon);
	}
	public void OnRole3(GameObject go)
	{
		icon = "03创建界面_头像3";
		roleimage.spriteName = "03创建界面_主角3";
		roleimage.MakePixelPerfect();
		
		sex = 0;
		OnRandom(null);
		
		images.SetActive(false);

		(seltimage.transform.Find("image").GetComponent<UITexture>()).mainTexture = ResourceManager.LoadIcon(icon);
	}
	public void OnRole4(GameObject go)
	{
		icon = "03创建界面_头像4";
		roleimage.spriteName = "03创建界面_主角4";
		roleimage.MakePixelPerfect();
		
		sex = 0;
		OnRandom(null);
		
		images.SetActive(false);

		(seltimage.transform.Find("image").GetComponent<UITexture>()).mainTexture = ResourceManager.LoadIcon(icon);
	}
	public void OnRole5(GameObject go)
	{
		icon = "03创建界面_头像5";
		roleimage.spriteName = "03创建界面_主角5";
		roleimage.MakePixelPerfect();
	
		sex = 1;
		OnRandom(null);
		
		images.SetActive(false);

		(seltimage.transform.Find("image").GetComponent<UITexture>()).mainTexture = ResourceManager.LoadIcon(icon);
	}
	public void OnRole6(GameObject go)
	{
		icon = "03创建界面_头像6";
		roleimage.spriteName = "03创建界面_主角6";
		roleimage.MakePixelPerfect();
	
		sex = 1;
		OnRandom(null);
		
		images.SetActive(false);

		(seltimage.transform.Find("image").GetComponent<UITexture>()).mainTexture = ResourceManager.LoadIcon(icon);
	}
	public void OnRole7(GameObject go)
	{
		icon = "03创建界面_头像7";
		roleimage.spriteName = "03创建界面_主角7";
		roleimage.MakePixelPerfect();
	
		sex = 1;
		OnRandom(null);
		
		images.SetActive(false);

		(seltimage.transform.Find("image").GetComponent<UITexture>()).mainTexture = ResourceManager.LoadIcon(icon);
	}
	public void OnRole8(GameObject go)
	{
		icon = "03创建界面_头像8";
		roleimage.spriteName = "03创建界面_主角8";
		roleimage.MakePixelPerfect();
	
		sex = 1;
		OnRandom(null);
		
		images.SetActive(false);

		(seltimage.transform.Find("image").GetComponent<UITexture>()).mainTexture = ResourceManager.LoadIcon(icon);
	}
	public void OnCreatePlayerAck(Msg msg)
	{
		Debug.Log ("创建角色返回");		
		Engine.HideWaitingUI();
		GameWorld.Msg_s2c_CreatePlayerAck ack = msg.BodyToObject<GameWorld.Msg_s2c_CreatePlayerAck>();
		
		// An empty result means success; any other text is an error key shown in a dialog.
		if(string.IsNullOrEmpty(ack.result))
		{
			Debug.Log (ack.playerData);
			// The previous local player object is destroyed before the new one replaces it.
			if(GamePlayer.LocalPlayer != null)
			{
				ObjectManager.DestroyGameObject(GamePlayer.LocalPlayer);
			}
			NetSerialize ns = new NetSerialize();
			ns.fromJSONString(Util.bytesToString(ack.playerData));
			// The first deserialized object is taken as the new local player.
			GamePlayer.LocalPlayer = (GamePlayer)ns.Objects[0];
			GameWorld.Msg_c2s_EnterLevel req = new GameWorld.Msg_c2s_EnterLevel();
			req.levelId = 1;
			req.group = GamePlayer.LocalPlayer.Group;
			// Slot 0 of the group sent with the level 1 request is set to the id of the player's
			// first card.
			req.group[0] = GamePlayer.LocalPlayer.Package.cards[0].GetID();
			Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)eMsgOperate.C2S_EnterLevel, req);
			Engine.ShowWaitingUI();
			
			SystemSetRequest.SendSettingLanguage();				//选择默认语言
			
			TDGAMission.OnCompleted("注册+创建角色");
			TDGAAccount account = TDGAAccount.SetAccount(SDK.GetUserUnicodeID(GamePlayer.LocalPlayer));
			account.SetAccountName(GamePlayer.LocalPlayer.name);
			account.SetLevel(GamePlayer.LocalPlayer.level);
			// The server label is built from the id of the server chosen at login.
			account.SetGameServer(string.Format("{0}区", Login.selected.id));
			
			SDK.SetPushNotifyInfo(GamePlayer.LocalPlayer);
		}
		else
		{
			UIDialog.Open(DataSet.GetErrorString(ack.result));
			return;
		}
	}
	
	/// <summary>
	/// Runs as the LoadLevelAsync callback once the scene is loaded; the stored map bytes are
	/// parsed here and then released.
	/// </summary>
	void OnLoadSceneFinish()
	{
		TDGAMission.OnBegin("进入副本引导");
		//加载场景时 在loading界面解析地图
		NetSerialize ns = new NetSerialize();
		ns.fromJSONString(Util.bytesToString(mapData));
		mapData = null;
		// Skill resources are cached only when a map instance exists after parsing.
		if(GameMap.Instance != null)
		{
			GameMap.Instance.CacheAllBattleSkillResource();
		}
		
	}
	public void OnEnterLevelAck(Msg msg)
	{
		Engine.HideWaitingUI();
		GameWorld.Msg_s2c_EnterLevelAck ack = msg.BodyToObject<GameWorld.Msg_s2c_EnterLevelAck>();
		if(string.IsNullOrEmpty(ack.result))
		{	
			// The panel is closed before loading starts; the map bytes are kept on this component
			// for the callback.
			Close();
			mapData = ack.map;
			
			Engine.Instance.LoadLevelAsync(ack.static_map, OnLoadSceneFinish);
		}
		else
		{
			UIDialog.Open(DataSet.GetErrorString(ack.result));
			return;
		}
	}
	void OnDestroy()
	{
		Instance = null;
	}
	
	public static UICreatRole Open()
	{
		if(Instance != null)
		{
			return Instance;
		}
		
		// Loads the prefab from Resources and parents it under the UI root; a second Open returns
		// the live panel.
		Instance  = NGUITools.AddChild(UIManager.Instance.Root.gameObject,Resources.Load("UICreatRolePanel") as GameObject).GetComponent<UICreatRole>();
		
		return Instance;
	}
	
	public static void Close()
	{
		// Re-enables audio on the UIManager object even when no panel is open.
		GameObject.Find("UIManager").audio.enabled = true;
		if(Instance == null)
		{
			return;
		}
		Destroy(Instance.gameObject);
		Instance = null;
	}
}
