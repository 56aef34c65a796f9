using UnityEngine;

/// <summary>
/// The robot part chosen in the laboratory: how many are held of the 20 a robot takes, and the
/// button that compounds the robot.
/// </summary>
public class PopPartsPanel : MonoBehaviour
{
    public UITexture image;
    public UILabel itemname;
    public UILabel itemnum;
    public UIImageButton compoundbtn;

    void Start()
    {
        UIEventListener.Get(compoundbtn.gameObject).onClick = OnCompound;
    }

    void Update()
    {
        int id = UILaboratory.ShowChosen(image, itemname);
        if (id == 0)
        {
            return;
        }
        int num = GamePlayer.LocalPlayer.Package.ItemNumber(id);
        // Same threshold of 20 as UILaboratory's marks.
        itemnum.text = string.Format("{0}/{1}", num, 20);
        compoundbtn.isEnabled = num >= 20;
    }

    public void OnCompound(GameObject go)
    {
        GamePlayer.Msg_c2s_CompoundCard msg = new GamePlayer.Msg_c2s_CompoundCard();
        msg.id = UILaboratory.Instance.propsid;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_CompoundCard, msg);
        Engine.ShowWaitingUI();
    }

    /// <summary>
    /// Shows the robot made, and the parts left.
    /// </summary>
    public void OnCompoundCardAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GamePlayer.Msg_s2c_CompoundCardAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_CompoundCardAck>();
        if (ack.result == 1)
        {
            PopGetRobotPanel2.Open().NewRobotInfo(ack.cardId, ack.star);
            UILaboratory.Instance.FrushProps();
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString("error_compound"));
        }
    }
}
