/*
 * Panel that sends a security question and answer to bind the account, then reports the server's
 * reply. Start wires the two buttons and opens a tracking mission. OK sends the request and shows
 * the waiting overlay. OnBindAccountAck hides the overlay, then shows either the error or a
 * success dialog and completes the mission. Open and Close keep at most one live panel in
 * Instance.
 */
using UnityEngine;

public class UIBindAccount : MonoBehaviour {
	public	UIInput 		inputQuestion;
	public	UIInput 		inputAnswer;
	public 	UIImageButton 	btnOK;
	public	UIImageButton 	btnClose;
	public	UIPopupList		menu;
	
	public static	UIBindAccount	Instance;
	
	// Use this for initialization
	void Start () {
		UIEventListener.Get(btnOK.gameObject).onClick = OnClickOK;
		UIEventListener.Get(btnClose.gameObject).onClick = OnClickClose;
		TDGAMission.OnBegin("绑定账号");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClickOK (GameObject go) {
		GameWorld.Msg_c2s_BindAccount request = new GameWorld.Msg_c2s_BindAccount();
		request.question = inputQuestion.value;
		request.answer	= inputAnswer.value;
		Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)eMsgOperate.C2S_BindAccount, request);
		Engine.ShowWaitingUI();
	}
	
	public void OnBindAccountAck(Msg msg)
	{
		Engine.HideWaitingUI();
		GameWorld.Msg_s2c_BindAccountAck ack = msg.BodyToObject<GameWorld.Msg_s2c_BindAccountAck>();
		
		if(!string.IsNullOrEmpty(ack.error))
		{	
			UIDialog.Open(DataSet.GetErrorString(ack.error));
			return;
		}
		else
		{
			UIDialog.Open(DataSet.text("ui_bound_success"));
			TDGAMission.OnCompleted("绑定账号");
		}
	}
	
	void OnClickClose (GameObject go) {
		Close();
	}
	
	/// <summary>
	/// Fills the question field from the popup selection, so a preset question can be picked
	/// instead of typed.
	/// </summary>
	public void OnChangeMenu(){
		inputQuestion.value = menu.value;
	}
	
	public static UIBindAccount Open()
	{
		if(Instance != null)
		{
			return Instance;
		}

		Instance  = NGUITools.AddChild(UIManager.Instance.Root.gameObject,UIManager.Instance.UIList[35]).GetComponent<UIBindAccount>();
		return Instance;
	}
	
	public static void Close()
	{
		if(Instance == null)
		{
			return;
		}
		Destroy(Instance.gameObject);
		Instance = null;
	}
}
