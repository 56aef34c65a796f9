using UnityEngine;

/// <summary>
/// Factory tab for adding a star: the card's soul stone with the count held and the count the next
/// star needs.
/// </summary>
public class RobotEvolvePanel : MonoBehaviour
{
    public UITexture ssimage;
    public UILabel ssnum;
    public UIImageButton closebtn;

    void Start()
    {
        UIEventListener.Get(closebtn.gameObject).onClick = OnBack;
    }

    public void SetAct(bool b)
    {
        this.gameObject.SetActive(b);
    }

    public void CardInfo(GameCard c)
    {
        int have = GamePlayer.LocalPlayer.Package.ItemNumber(c.GetCardSS());
        ssimage.mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(c.GetCardSS()).icon);
        ssnum.text = c.star() < c.GetCardMaxStar() ? string.Format("{0}/{1}", have, c.GetAddStarItemCount()) : have.ToString();
    }

    void OnBack(GameObject go)
    {
        SetAct(false);
        UIFactory.Instance.btn0.GetComponent<UIToggle>().value = true;
        UIFactory.Instance.btn0.GetComponent<UIToggle>().startsChecked = true;
    }
}
