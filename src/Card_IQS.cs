/*
 * Card slot for a super-evolution entry: Init looks up the evolution's target card, shows its icon
 * and name, and keeps its type.
 */
using UnityEngine;

public class Card_IQS : MonoBehaviour
{
    public UITexture image;
    public UILabel name;
    public int ev_id;
    public int type;

    public void Init(int id)
    {
        ev_id = id;
        config_card target = DataSet.GetCard(DataSet.GetSuperEvolution(id).card_target);
        type = target.type;
        image.mainTexture = ResourceManager.LoadIcon(target.icon1);
        name.text = target.name;
    }
}
