/*
 * Fills one top-up order row from a config_order: price with the currency text, title, description
 * and icon texture. It keeps the order so that click handlers can read its id.
 */
using UnityEngine;

public class UIOrder : MonoBehaviour
{
    public UILabel labelName;
    public UILabel labelDescription;
    public UITexture spriteIcon;
    public UILabel cangetdiam;
    public GameObject doubleFlag;
    public GameObject tuijian;
	public GameObject zengsong;
    public config_order order;
    public UILabel translabelName;

    void Start()
    {

    }

    void Update()
    {
    }

    public void Init(config_order order)
    {
        this.order = order;
        labelName.text = order.cost + DataSet.text("ui_rmb");
        // English always swaps the price label for numdescription. Traditional Chinese does so
        // only when numdescription is non-empty, and other languages keep the price.
        if(Engine.Setting.langulage == UserSetting.Langulage.english  
           ||(Engine.Setting.langulage == UserSetting.Langulage.traditional_chinese
           		&& !string.IsNullOrEmpty(order.numdescription)))
        {
            labelName.gameObject.SetActive(false);
            translabelName.gameObject.SetActive (true);
            translabelName.text = order.numdescription;
        }
        cangetdiam.text = order.title;
        labelDescription.text = order.description;
        spriteIcon.mainTexture = ResourceManager.LoadTexture(order.icon);
    }
}
