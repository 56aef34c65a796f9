/*
 * Keeps the wheel's drawn-record state between panel openings. RequestTurnInfo asks the server for
 * it. OnTurnInfoAck stores the non-zero record ids, forwards turnOpen to MainTable and, if the
 * wheel panel is open, refreshes it. CriteriaTurnInfoAkc is set by the panel's draw-all handler so
 * that the next info ack also rebuilds the wheel cells.
 */
using System.Collections.Generic;
using static GameWorld;


public class UiWheelsInfoAck : PureSingleton<UiWheelsInfoAck>
{
    bool criteriaturninfoakc;

    //转盘抽奖记录
    List<int> PrizeTurn = new List<int>();

    /// <summary>
    /// UIWheelsPrizePanel holds a copy of this list, so replacing it is only seen there after
    /// RefreshNum runs again.
    /// </summary>
    public List<int> prizeTurn { get { return PrizeTurn; } set { PrizeTurn = value; } }

    public bool TurnOpen
    {
        set
        {
            // TurnOpen has no getter; the value is passed to MainTable only when that screen
            // exists and is otherwise dropped.
            if (MainTable.Instance != null)
            {
                MainTable.Instance.IsNewReward(value);
            }
        }
    }

    public void RequestTurnInfo()
    {
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (short)GameWorld.enMessage.C2S_TurnInfoReq, null);
    }


    public void OnTurnInfoAck(Msg msg)
    {
        var ack = msg.BodyToObject<Msg_c2s_TurnInfoAck>();

        // A null record leaves the stored list, TurnOpen and the panel untouched.
        if (ack.zhuanpan_reward_record == null) return;
            TurnOpen = ack.turnOpen;
            prizeTurn.Clear();

            prizeTurn = DisposeNum(ack.zhuanpan_reward_record);
            if (UIWheelsPrizePanel.Instance != null)
            {
                UIWheelsPrizePanel.Instance.RefreshNum();
                if (CriteriaTurnInfoAkc==true)
                {
                    UIWheelsPrizePanel.Instance.BackGamo();
                    CriteriaTurnInfoAkc = false;
                    UIWheelsPrizePanel.Instance.OpenIsEnabled();
                }         
            }
        
    }
    /// <summary>
    /// 是否在轮盘界面操作抽奖和抽取全部
    /// </summary>
    public bool CriteriaTurnInfoAkc { get {return criteriaturninfoakc; } set {criteriaturninfoakc= value; } }

    public List<int> DisposeNum(int[] record)
    {
        List<int> prizes = new List<int>();
        // Zero entries are dropped and the rest keep the record's order, so [3, 0, 7, 0] becomes
        // [3, 7].
        foreach(int value in record)
        {
            if (value != 0)
            {
                prizes.Add(value);
            }
        }
        return prizes;
    }


}
