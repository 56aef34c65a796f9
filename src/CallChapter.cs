/*
 * A chapter button. ShowChapterName stores the chapter number and open flag and sets the label
 * text. Clicking an open chapter refreshes every gate object for that chapter and difficulty.
 */
using UnityEngine;

public class CallChapter : MonoBehaviour {
	
	public UILabel chaptername;
	int _index;
	bool _open;

	public int index {
		get {
			return _index;
		}
	}
	
	void Start () {
	}

	void Update () {
	}
	
	public void Frush(){
		Debug.Log(DataSet.GetDifGatesList(index, UIFighting.Instance.Selectdifficulty).Count);
		// Selectchapter is set before each GateInfo call because GateInfo reads it to pick its
		// config row. gateObj must hold at least as many gates as this list.
		for (int i=0,imax = DataSet.GetDifGatesList(index, UIFighting.Instance.Selectdifficulty).Count;i<imax;i++){
			NewCallGate gate = UIFighting.Instance.gateObj[i];
			UIFighting.Instance.Selectchapter = index;
			gate.GateInfo();//照这个层级，每一个关卡这里都调用一次
			if(UIFighting.Instance.jumpgate == gate.lvid && !UIFighting.hidearrow)
			{
				gate.seobj.SetActive(true);
			}
			else
			{
				gate.seobj.SetActive(false);
			}
		}
	}
	
	public void OnClick()
	{
		UIFighting.Instance.warmap.spriteName = string.Format ("第{0}章",index);
		if (!_open)
		{
			return;
		}
		Frush();
		UIFighting.Instance.currentcp = index;
	}
	
	public void ShowChapterName(int idx, bool open)
	{
		_index = idx;
		_open = open;
		
		if (_open)
		{
			chaptername.text = string.Format(DataSet.text("ui_z_1"),_index);
		}
		else
		{
			chaptername.text = string.Format(DataSet.text("ui_open_lv_z_color_1"),DataSet.world.level_chapter_open_level[idx - 1]);
		}
	}
}
