/*
 * Builds and animates the wheel cells for UIWheelsPrizePanel. BackGamoList takes the wheel root's
 * children in order, maps each to the wheel config entry of the same index and a 1-based id, and
 * marks cells whose config id is in the panel's PrizeTurn. StartLights then runs a coroutine that
 * steps a highlight around the ids, slows for the final steps, stops on the drawn id, shows the
 * reward and re-enables the panel's buttons. UpTurnId carries the last stop between draws, so the
 * next run starts from there.
 */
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
    List<GameObject> cells = new List<GameObject>();
    Dictionary<int, GameObject> cellsById = new Dictionary<int, GameObject>();

    List<int> TurnReward = new List<int>();
    #endregion

    #region 后台初始化转盘
    public void BackGamoList(Transform go, UIWheelsPrizePanel ui)
    {
        // Clearing first lets the wheel be rebuilt; without it cellsById.Add would hit keys left
        // from the previous build, and cells would hold stale objects.
        cells.Clear();
        cellsById.Clear();
        TurnReward.Clear();
        Uipanel = ui;

        // Child order under the wheel root sets each cell's config index: the n-th child is
        // GetchoukaPic(n-1) and cellsById key n.
        foreach (Transform child in go)
        {
            cells.Add(child.gameObject);
        }
        RefreshPrizepanel();
    }
    #endregion

    #region 刷新转盘上奖品数量
    void RefreshPrizepanel()  //刷新转盘信息
    {
        bool hasRecord = false;
        // TurnReward is the same list object the panel holds, not a copy, and it keeps pointing at
        // that list after RefreshNum assigns a new one to the panel.
        TurnReward = Uipanel.PrizeTurn;

        if (TurnReward != null)
        {
            hasRecord = true;

        }
        int num = cells.Count;
        for (int cellIndex = 0; cellIndex < num; cellIndex++)
        {
            config_turn turns = DataSet.GetchoukaPic(cellIndex);
            GameObject prizeObj = cells[cellIndex];   //获得转盘上行走的每个格子
            GameObject lamp = prizeObj.transform.FindChild("Zoumandeng").gameObject;   //碰撞脚本之外的框框
            lamp.SetActive(false);   //TRUE==勾上  FALSE==关闭
            cellsById.Add(cellIndex + 1, prizeObj);
            RefreshInitPanel(turns, prizeObj, hasRecord);
        }
    }
    #endregion

    #region 刷新转盘
    void RefreshInitPanel(config_turn turn, GameObject go, bool hasRecord)
    {

        CallReward callre = go.GetComponent<CallReward>();    //获取格子脚本
        GameObject pinzhi1 = go.transform.FindChild("Pinzhi1").gameObject;  //品质外框特效
        GameObject pinzhi2 = go.transform.FindChild("Pinzhi2").gameObject;  //品质外框特效
        GameObject Item = go.transform.FindChild("Item").gameObject;//绑定系统物品
        GameObject Robot = go.transform.FindChild("Robot").gameObject; //绑定夜魇头像

        // texiao 1 and 2 each enable a different frame; any other value shows neither.
        pinzhi1.SetActive(turn.texiao == 1);   //|品质特效==1时开启蓝色特效框
        pinzhi2.SetActive(turn.texiao == 2);   //|品质特效==2时开启蓝色特效框
        Robot.SetActive(turn.cardId == 0 ? false : true);   //cardId!=0时开启夜魇
        Item.SetActive(turn.itemId == 0 ? false : true);   //itemId!=0时开启系统物品
       
        // When both ids are set, the card fills the cell data and the item branch is skipped.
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


        if (hasRecord)
        {
            // A cell is marked drawn when its config id appears in the record list.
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
    public void StartLights(int id)
    {
        // Steps are chosen so the run ends on id. With 15 cells, UpTurnId 4, id 9 and a lap factor
        // of 2 (Range gives 1 to 3), num is 30 + 11 + 9 = 50. Starting at cell 5, eleven steps
        // reach 15, thirty more make two laps, and nine more stop at 9.
        int num = UnityEngine.Random.Range(1, 4) * cellsById.Count + (cellsById.Count - UpTurnId) + id;
        lightRoutine = StartCoroutine(RunLights(num, 5, id));
    }
    #endregion

    #region 特效计数

    int UpTurnId;
    Coroutine lightRoutine;
    public IEnumerator RunLights(int num, int quanshu, int ID)
    {
        // num:特效运行次数
        // quanshu:全速运行的次数
        // ID:要停止的位置


        int start = UpTurnId == 0 ? 1 : UpTurnId + 1;
        for (int cell = start; num > 0; cell++, num--)
        {
            //判断是否是最后一个如果是就从第一个开始   
            if (cell == cellsById.Count + 1)
            {
                cellsById[cellsById.Count].transform.FindChild("Zoumandeng").gameObject.SetActive(false); //判断这次进行的cell是否是最后一个 关闭最后一个特效
                cell = 1;  //为最后一个时从第一个开始
            }

            cellsById[cell].transform.FindChild("Zoumandeng").gameObject.SetActive(true);   //打开cell对应的转盘
            if (cell != 1)   //判断是不是第一个如果是第一个则不关闭最后一个
            {

                cellsById[cell - 1].transform.FindChild("Zoumandeng").gameObject.SetActive(false);  //从第cell-1个开始关闭给打开的进行覆盖
            }
            // With quanshu 5 from StartLights, each step waits 0.08 seconds except the final five,
            // which wait 0.4 seconds.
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
        cellsById[ID].transform.FindChild("BeGet").gameObject.SetActive(true);  //开启红色对勾
        // Remembering the stop lets the next StartLights begin at the following cell and size its
        // step count from there.
        UpTurnId = ID;
        StopCoroutine(lightRoutine);
        Uipanel.OpenIsEnabled();
    }

    #endregion
}
