using UnityEngine;

public class Card_IQSN : MonoBehaviour
{
    public UITexture image;
    public UILabel star;

    public void Init(int card_id, int star_need)
    {
        // A material id of 0 means the recipe has no card in this slot.
        gameObject.SetActive(card_id != 0);
        if (card_id == 0)
        {
            return;
        }
        image.mainTexture = ResourceManager.LoadIcon(DataSet.GetCard(card_id).icon1);
        star.text = star_need.ToString();
    }
}
