/*
 * Shows one handbook entry for a card id: the frame is tinted by quality, the icon is loaded, and
 * a gained mark is set when any card in the local package shares the entry's ssId. Clicking opens
 * the detail panel for the stored c_id.
 */
using UnityEngine;

public class CallHandBook : MonoBehaviour {
  public UISprite kuang;
  public UITexture image;
  public int c_id;
  public UISprite gained_mark;
	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}

  public void HandInfo(int id) {
    // The mark is reset first because the loop below can only turn it on.
    gained_mark.gameObject.SetActive(false);
    c_id=id;
    kuang.color = Util.quality_color(DataSet.GetCard(id).quality);
    image.mainTexture = ResourceManager.LoadIcon(DataSet.GetCard(id).icon1);
    int recordssid = DataSet.GetCard(c_id).ssId;
    for (int i = 0; i < GamePlayer.LocalPlayer.Package.cards.Count; i++) {
      GameCard packageCard = GamePlayer.LocalPlayer.Package.cards[i];
      int cardssid = DataSet.GetCard(packageCard.baseId).ssId;
      // The match is on ssId, not card id, so any package card with the same ssId counts as
      // gained.
      if (cardssid==recordssid) {
        gained_mark.gameObject.SetActive(true);
      }
    }
  }

  void OnClick()
  {
    HandBookDetailPanel.Open(c_id);
  }
}
