/*
 * Runs the coupon-purchase popup that UIWheelsPrizePanel attaches to a child object and shows.
 * Awake finds the close and buy buttons and their labels. Start wires the clicks and fills the
 * labels from order configs 8 and 9, and each buy click passes that config's id to
 * TopUpPrizeUtils. Closing only deactivates the object, so the panel can show the same popup
 * again.
 */
using static GameWorld;
using UnityEngine;

public class PopBuyCoupons : MonoBehaviour
{
    UIImageButton CloseBtn;
    UIImageButton Buy1;
    UIImageButton Buy10;
    UILabel Buy1Num;
    UILabel Buy10Num;
    UILabel Butn1Label;
    UILabel Butn10Label;

    void Awake()
    {
        CloseBtn = transform.Find("Sprite/CloseBtn").GetComponent<UIImageButton>();
        Buy1 = transform.Find("Panel/Buy1").GetComponent<UIImageButton>();
        Buy10 = transform.Find("Panel/Buy10").GetComponent<UIImageButton>();
        Buy1Num = Buy1.transform.Find("Sprite/Label").GetComponent<UILabel>();
        Buy10Num = Buy10.transform.Find("Sprite/Label").GetComponent<UILabel>();
        Butn1Label = Buy1.transform.Find("Label").GetComponent<UILabel>();
        Butn10Label = Buy10.transform.Find("Label").GetComponent<UILabel>();
    }
    void Start()
    {
        UIEventListener.Get(CloseBtn.gameObject).onClick = OnCloseBtn;
        UIEventListener.Get(Buy1.gameObject).onClick = OnBuy1;
        UIEventListener.Get(Buy10.gameObject).onClick = OnBuy10;

        // Entry 8 backs the single purchase and entry 9 the larger one, both for the labels set
        // here and for the ids sent on click.
        config_order topuplist = DataSet.order[8];
        Butn1Label.text = DataSet.order[8].numdescription;   //抽圈数量
        Butn10Label.text = DataSet.order[9].numdescription;
        Buy1Num.text = DataSet.order[8].itemNum.ToString();   //圈圈数量
        Buy10Num.text = DataSet.order[9].itemNum.ToString();
    }

    public void OnCloseBtn(GameObject go)
    {
        base.gameObject.SetActive(false);
    }
    public void OnBuy1(GameObject go)   //购买
    {
        Debug.Log("购买一次");
        Debug.Log(DataSet.order[8].id);
        // The purchase goes through the TopUpPrizeUtils singleton with only the order id; this
        // popup does not update any counts itself.
        PureSingleton<TopUpPrizeUtils>.instance.TopUpprizeHuiDiao(DataSet.order[8].id);
    }
    public void OnBuy10(GameObject go)
    {
        Debug.Log("购买十一次");
        Debug.Log(DataSet.order[9].id);
        PureSingleton<TopUpPrizeUtils>.instance.TopUpprizeHuiDiao(DataSet.order[9].id);
    }
    void Update()
    {
       
    }
            
    }
