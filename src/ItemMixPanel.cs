/*
 * Lets the player choose with a slider how many of an item to compound, then sends that count to
 * the server. Open records the item id in a static field and instantiates the panel prefab, so
 * Awake and Start read the id afterwards. Awake finds the child widgets. Start binds the buttons
 * and, for a positive id, sizes the slider and computes the starting count. Close destroys the
 * single instance and resets the static state.
 */
using UnityEngine;

public class ItemMixPanel : MonoBehaviour {
    private UISlider slider;   //滑动条
    private UIImageButton closebtn; //关闭按钮
    private UIImageButton confirmbtn;  //确认按钮
    private UILabel MinCount; //最小数目
    private UILabel maxCount; //最大数目
    private UILabel ConfirmLabel; //确认提示
    private GameObject AlphaMask;
    private int itemNum;
    public static ItemMixPanel Instance;
    /// <summary>
    /// Shared between the static Open and Close and the instance. It is -1 before any open and 0
    /// after Close, and Start only sets up the slider when it is positive.
    /// </summary>
    private static int ItemId = -1;
	// Use this for initialization
	void Awake () {
        slider = transform.FindChild("Slider").GetComponent<UISlider>();
        closebtn = transform.FindChild("CloseBtn").GetComponent<UIImageButton>();
        confirmbtn = transform.FindChild("ConfirmBtn").GetComponent<UIImageButton>();
        ConfirmLabel = confirmbtn.transform.FindChild("Label").GetComponent<UILabel>();
        MinCount = transform.FindChild("MinCount").GetComponent<UILabel>();
        maxCount = transform.FindChild("MaxCount").GetComponent<UILabel>();
        AlphaMask = transform.FindChild("AlphaMask").gameObject;
        
	}
    void Start()
    {
        slider.value = 0;
        UIEventListener.Get(closebtn.gameObject).onClick = ClosePanel;
        UIEventListener.Get(confirmbtn.gameObject).onClick = ConFirm;
        UIEventListener.Get(AlphaMask.gameObject).onClick = maskbtn;
        MinCount.text = "1";
        if (ItemId > 0)
        {
            InitPanel();
            EventDelegate.Add(slider.onChange, Onslider);
            // The count follows the starting value too, so a confirm without moving the slider
            // compounds one (or the only one).
            Onslider();
        
        }
    }
    void Update()
    {
    }
    /// <summary>
    /// 滑动条事件
    /// </summary>
    void Onslider()
    {
        // With numberOfSteps equal to the craftable count, the slider snaps to evenly spaced
        // values. For a count of 5 these are 0, 0.25, 0.5, 0.75 and 1, giving Num 0, 1.25, 2.5,
        // 3.75 and 5, and itemNum 1, 2, 3, 4 and 5. Rounding up makes the left end mean one, while
        // an exact maximum is kept as is.
        float Num = UILaboratory.GetItemComCount(ItemId) * (slider.value / 1f);

        itemNum = (Mathf.FloorToInt(Num) == (UILaboratory.GetItemComCount(ItemId)))? Mathf.FloorToInt(Num) : (Mathf.FloorToInt(Num) +1);
        ConfirmLabel.text = string.Format(DataSet.text("UI_合成{0}个"), itemNum);
    }
    /// <summary>
    /// 黑幕点击事件
    /// </summary>
    /// <param name="go"></param>
    public void maskbtn(GameObject go)
    {
        Close();
    }
    /// <summary>
    /// 点击确认道具合成请求
    /// </summary>
    /// <param name="go"></param>
    public void ConFirm(GameObject go)
    {
        //发送道具数目
        GamePlayer.Msg_c2s_CompoundEquip msg = new GamePlayer.Msg_c2s_CompoundEquip();
        // The count comes from the last Onslider run.
        msg.id = ItemId;
        msg.num = itemNum;
        // The waiting UI stays until something hides it.
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_CompoundEquip, msg);
        Engine.ShowWaitingUI();
    }
    /// <summary>
    /// 关闭
    /// </summary>
    /// <param name="go"></param>
    public void ClosePanel(GameObject go)
    {
        Close();
    }
    /// <summary>
    /// 初始化合成界面
    /// </summary>
    public void InitPanel()
    {
        if(ItemId >0)
        {
            int MaxCount = UILaboratory.GetItemComCount(ItemId);
            if(MaxCount <= 0)
            {
                // Nothing can be compounded, so the panel is removed, and the return skips the
                // slider setup.
                Close();
                return;
            }
            else if(MaxCount == 1)
                slider.value = 1;
            else
            slider.value = 0;  //合成1个
            maxCount.text = MaxCount.ToString() ;
            // One slider step per craftable item, so each step maps to one count in Onslider.
            slider.numberOfSteps = UILaboratory.GetItemComCount(ItemId);
        }
        
    }

    #region 开关
    public static ItemMixPanel Open(int Itemid)
    {
        // Only one panel exists. A second Open returns the existing one and leaves its id
        // unchanged.
        if (Instance != null)
            return Instance;
        ItemId = Itemid;
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, (GameObject)Resources.Load("ItemMixPanel")).GetComponent<ItemMixPanel>();
        return Instance;
    }
    public static void Close()
    {
        if (Instance == null)
            return;
        Destroy(Instance.gameObject);
        // The next Open assigns ItemId again before the new prefab's Start reads it.
        ItemId = 0;
        Instance = null;
    }
    #endregion
}
