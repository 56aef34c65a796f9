/*
 * Shows victory or defeat at the end of a battle, together with the rewards. Show activates the
 * panel and calls Init to pick the banner; InitReward fills in the stars, totals and item grid.
 * Update counts delayTime down only while the panel is active, so clicks on the return button are
 * ignored until it drops below zero.
 */
using UnityEngine;
using System.Collections.Generic;
using battle;

public class UIPanelBattleResult : MonoBehaviour {
    public UILabel exp;
    public UILabel gold;
    public UILabel item;
    public Transform itemRootNode;
    public GameObject btnReturn;
    public GameObject victory;
    public GameObject fail;
    public UIItem itemPrefab;

    public UIStar[] stars;
    public static UIPanelBattleResult Instance;

    public float delayTime = 2f;

    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }
    void Start () {
        UIEventListener.Get(btnReturn).onClick = OnBtnReturn;
    }

	void Update () {
        delayTime -= Time.deltaTime;
	}



    void OnLoadFinish()
    {

    }

    void OnBtnReturn(GameObject go)
    {
        if (delayTime < 0)
        {
            GameMap.Instance.OnReturnToMainScene();
        }
    }

    public void Init(BattleResultAction action)
    {
        GameMapHand map = GameMap.Instance as GameMapHand;
        if (map != null)
        {
            // On a hand map, victory means the winner equals the local group's group_id; on other
            // maps a winner of 0 counts as victory. The fail banner is always the opposite.
            victory.SetActive(map.LocalPlayerGroup.group_id == action.winner);
            fail.SetActive(!victory.activeSelf);
        }else
        {
            victory.SetActive(action.winner == 0);
            fail.SetActive(!victory.activeSelf);
        }
    }


    /// <summary>
    /// A star value of 2 shows stars 0 and 1 and hides star 2; each UIStar also receives i*2, that
    /// is 0, 2 or 4.
    /// </summary>
    void PlayStar(int star)
    {
        for (int i = 0; i < 3; i++)
        {
            bool show = (star >= (i + 1));
            stars[i].Show(show, i * 2);
        }
    }


    public void InitReward(int star, int gold, int exp, int[] items)
    {
        PlayStar(star);
        //构造物品列表
        Dictionary<int, int> itemCounts = new Dictionary<int, int>();
        // Duplicate ids are merged, so items {5, 5, 7} give counts 5:2 and 7:1, while the item
        // label still shows the raw length, 3.
        for (int i = 0; i < items.Length; i++)
        {
            if (!itemCounts.ContainsKey(items[i]))
            {
                itemCounts.Add(items[i], 1);
            }
            else
            {
                itemCounts[items[i]] += 1;
            }
        }
        this.exp.text = "[00ff00]+" + exp;
        this.gold.text = "[00ff00]+" + gold;
        this.item.text = "[00ff00]+" + items.Length;
        int index = 0;
        //物品列表
        foreach (var entry in itemCounts)
        {
            UIItem iitem = NGUITools.AddChild(itemRootNode.gameObject, itemPrefab.gameObject).GetComponent<UIItem>();
            iitem.UpdateItem(entry.Key, entry.Value);
            //通过tween alpha做显示
            iitem.GetComponent<UISprite>().alpha = 0;
            TweenAlpha tw = iitem.gameObject.GetComponent<TweenAlpha>();
            // Each entry starts fading in half a second after the previous one and is placed five
            // to a row, 90 units apart; index 7 lands at (180, -90).
            tw.delay = index * 0.5f;
            tw.from = 0f; tw.to = 1f;
            tw.style = UITweener.Style.Once;
            tw.PlayForward();
            iitem.transform.localPosition = new Vector3(0 + (index % 5) * 90, 0 - (index / 5) * 90, 0);
            index++;
        }
    }

    public static void Show(BattleResultAction result)
    {
        Instance.gameObject.SetActive(true);
        Instance.Init(result);
    }

    public static void Hide()
    {
        Instance.gameObject.SetActive(false);
    }
    void OnDestroy()
    {
        Instance = null;
    }
}
