using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using static GameWorld;

public class UiwheelsUtile : MonoBehaviour
{

    /// <summary>
    ///奖品
    /// </summary>

    #region 是否有抽取记录 抽取过为红框框
    UIWheelsPrizePanel Uipanel;
    List<GameObject> GameoList = new List<GameObject>();
    Dictionary<int, GameObject> GameoDic = new Dictionary<int, GameObject>();

    List<int> TurnReward = new List<int>();
    #endregion

    #region 后台初始化转盘
    public void BackGamoList(Transform go, UIWheelsPrizePanel ui)
    {
        GameoList.Clear();
        GameoDic.Clear();
        TurnReward.Clear();
        Uipanel = ui;

        // Child order under the wheel root sets each cell's config index: the n-th child is
        // GetchoukaPic(n-1) and GameoDic key n.
        foreach (Transform gos in go)
        {
            GameoList.Add(gos.gameObject);
        }
        RefreshPrizepanel();
    }
    #endregion

    #region 刷新转盘上奖品数量
    void RefreshPrizepanel()  //刷新转盘信息
    {
        bool istet = false;
        TurnReward = Uipanel.PrizeTurn;

        // PrizeTurn is assigned from a list created in the field initializer, so this flag is true
        // on every call reached through this code.
        if (TurnReward != null)
        {
            istet = true;

        }
        int num = GameoList.Count;
        for (int told = 0; told < num; told++)
        {
            config_turn turns = DataSet.GetchoukaPic(told);
            GameObject prizeObj = GameoList[told];   //获得转盘上行走的每个格子
            GameObject zmdeng = prizeObj.transform.FindChild("Zoumandeng").gameObject;   //碰撞脚本之外的框框
            zmdeng.SetActive(false);   //TRUE==勾上  FALSE==关闭
            // Dictionary.Add throws on a repeated key, so the dictionary must be cleared first, as
            // BackGamoList does.
            GameoDic.Add(told + 1, prizeObj);
            RefreshInitPanel(turns, prizeObj, istet);
        }
    }
    #endregion

    #region 刷新转盘
    void RefreshInitPanel(config_turn turn, GameObject go, bool bo)
    {

        CallReward callre = go.GetComponent<CallReward>();    //获取格子脚本
        GameObject pinzhi1 = go.transform.FindChild("Pinzhi1").gameObject;  //品质外框特效
        GameObject pinzhi2 = go.transform.FindChild("Pinzhi2").gameObject;  //品质外框特效
        GameObject Item = go.transform.FindChild("Item").gameObject;//绑定系统物品
        GameObject Robot = go.transform.FindChild("Robot").gameObject; //绑定夜魇头像

        pinzhi1.SetActive(turn.texiao == 1);   //|品质特效==1时开启蓝色特效框
        pinzhi2.SetActive(turn.texiao == 2);   //|品质特效==2时开启蓝色特效框
        Robot.SetActive(turn.cardId == 0 ? false : true);   //cardId!=0时开启夜魇
        Item.SetActive(turn.itemId == 0 ? false : true);   //itemId!=0时开启系统物品
       
        if (turn.cardId != 0)  //RobotId 不等于0时  格子显示cardID (卡)
        {
            Robot.GetComponent<UITexture>().mainTexture = ResourceManager.LoadIcon(DataSet.GetCard(turn.cardId).icon1);  //显示卡面

            Robot.transform.FindChild("Label").GetComponent<UILabel>().text = "★" + turn.star.ToString(); //文本显示为turn表的星级

            callre.ID = turn.cardId;//逻辑处理
            callre.IsCard = 1;  //卡牌

        }
        else if (turn.itemId != 0)
        {
            Item.GetComponent<UITexture>().mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(turn.itemId).icon);   //显示系统物品

            Item.transform.FindChild("Label").GetComponent<UILabel>().text = "X" + turn.number.ToString(); //文本显示为turn表的数量

            callre.ID = turn.itemId;//逻辑处理
            callre.IsCard = 2;  //物品


        }


        if (bo)
        {
            // A cell is marked as claimed when its config id appears in the won list.
            go.transform.FindChild("BeGet").gameObject.SetActive(TurnReward.Exists(delegate (int a) { return a == turn.id; }));   //判断格子是否被抽中
        }
        else
        {
            go.transform.FindChild("BeGet").gameObject.SetActive(false);  //如果返回参数为空时关闭
        }
    }
    #endregion

    #region 开始碰撞发光特效
    //开始发光
    public void StartIer(int id)
    {
        // Steps run 1 to 3 full laps, then the rest of the lap from UpTurnId back to cell 0, then
        // id more. Example with 15 cells, 2 laps, UpTurnId 4, id 7: 30 + 11 + 7 = 48.
        int num = UnityEngine.Random.Range(1, 4) * GameoDic.Count + (GameoDic.Count - UpTurnId) + id;
        cor = StartCoroutine(ire(num, 5, id));
    }
    #endregion

    #region 特效计数

    int UpTurnId;
    Coroutine cor;
    public IEnumerator ire(int num, int quanshu, int ID)
    {
        // num:特效运行次数
        // quanshu:全速运行的次数
        // ID:要停止的位置


        int start = UpTurnId == 0 ? 1 : UpTurnId + 1;
        for (int tet = start; num > 0; tet++, num--)
        {
            //判断是否是最后一个如果是就从第一个开始   
            if (tet == GameoDic.Count + 1)
            {
                GameoDic[GameoDic.Count].transform.FindChild("Zoumandeng").gameObject.SetActive(false); //判断这次进行的tet是否是最后一个 关闭最后一个特效
                tet = 1;  //为最后一个时从第一个开始
            }

            GameoDic[tet].transform.FindChild("Zoumandeng").gameObject.SetActive(true);   //打开tet对应的转盘
            if (tet != 1)   //判断是不是第一个如果是第一个则不关闭最后一个
            {

                GameoDic[tet - 1].transform.FindChild("Zoumandeng").gameObject.SetActive(false);  //从第tet-1个开始关闭给打开的进行覆盖
            }
            // The last quanshu steps run slow, 0.4 s each, against 0.08 s before that, so the
            // wheel appears to slow down.
            if (num > quanshu)   //进行全速停止之前的慢慢慢动作
            {
                yield return new WaitForSeconds(0.08f);
            }
            else
            {
                yield return new WaitForSeconds(0.4f);
            }

        }
        //跑完时弹出物品提示获得了物品
        if (DataSet.GetchoukaPic(ID - 1).cardId == 0)
        {
            UIPanelGetItem.Instance.AddItem(DataSet.GetchoukaPic(ID - 1).itemId,DataSet.GetchoukaPic(ID - 1).number, true);
        }
        else
        {
            UIPanelGetItem.Instance.AddItem(DataSet.GetchoukaPic(ID - 1).cardId, DataSet.GetchoukaPic(ID - 1).star, false);
        }
        GameoDic[ID].transform.FindChild("BeGet").gameObject.SetActive(true);  //开启红色对勾
        // Stores the stop cell for the next spin's starting point and step count.
        UpTurnId = ID;
        StopCoroutine(cor);
        Uipanel.OpenIsEnabled();
    }

    #endregion
}
