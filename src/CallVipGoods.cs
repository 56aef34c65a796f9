/*
 * One row of the VIP shop. GoodsInfo fills the labels, icon, sold-out mark and discount badge from
 * the caller's values and keeps num in nu. index must point into the local player's Shop4 lists: a
 * click reads sold and goods at that index and hands the shop entry's itemId, diamond cost and nu
 * to PopBuyPanel before opening it.
 */
using System;
using UnityEngine;

public class CallVipGoods : MonoBehaviour {
	public UILabel name;
	public UILabel description;
  public GameObject selloutmark;
  public UITexture image;
  public UILabel price;
  public int index;

	public int nu;

  public GameObject Rebate;
  public UILabel rebateLable;

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}

	public void  GoodsInfo(string na,string des,string im,int p,bool sellout,int num,int discount){
		name.text = String.Format ("{0}", na);
		description.text = String.Format ("{0}",des);
		image.mainTexture = ResourceManager.LoadIcon(im);
		price.text = String.Format ("{0}",p);
    selloutmark.SetActive(sellout);
		nu = num;
		// The discount badge shows only while the row's discount is above 0.
		if(discount>0){
			Rebate.SetActive(true);
			rebateLable.text = String.Format (DataSet.text("UI_商品折扣"), discount);
			Debug.Log (discount + "  打折个数");
		}
		else
			Rebate.SetActive(false);

  }

  void OnClick()
  {
    // A sold-out row stops at a dialog and never reaches the buy panel.
    if (GamePlayer.LocalPlayer.Shop4.sold[index])
    {
      UIDialog.Open(DataSet.text("ui_sale_out"));
      return;
    }
    PopBuyPanel.id = DataSet.GetShop(GamePlayer.LocalPlayer.Shop4.goods[index]).itemId;
    // costindex is fixed at 1, while costmoney comes from the shop entry's diamond field.
    PopBuyPanel.costindex = 1;
    PopBuyPanel.costmoney = DataSet.GetShop(GamePlayer.LocalPlayer.Shop4.goods[index]).diamond;
    // nu holds whatever GoodsInfo last received, so GoodsInfo has to run before the row is
    // clicked.
    PopBuyPanel.num = nu;
    PopBuyPanel.indexshop = index;
    PopBuyPanel.Open();

  }
}
