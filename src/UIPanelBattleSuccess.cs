/*
 * Shows the victory rewards: stars, player exp, gold, an item grid and one exp card for each
 * battler card. The int[] overload of InitReward counts duplicate item ids into a dictionary and
 * forwards to the dictionary overload, which does the drawing. Show activates the panel and passes
 * the result to Init. delayTime counts down in Update while the panel is active.
 */
using UnityEngine;
using System.Collections.Generic;
using battle;

public class UIPanelBattleSuccess : MonoBehaviour {
    public UILabel exp;
    public UILabel gold;
    public Transform itemRootNode;
    public GameObject btnReturn;
    public UIItem itemPrefab;

    public Transform cardRootNode;
    public UIBattlerExp cardPrefab;
    public UIStar[] stars;
    public static UIPanelBattleSuccess Instance;

    float delayTime = 1;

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
        // delayTime starts at 1 and only decreases, so clicks in the first second after activation
        // are ignored.
        if (delayTime < 0)
        {
            GameMap.Instance.OnReturnToMainScene();
        }
    }

    public void Init(BattleResultAction action)
    {

    }


    void PlayStar(int star)
    {
        for (int i = 0; i < 3; i++)
        {
            bool show = (star >= (i + 1));
            stars[i].Show(show, i*2);
        }
    }


    public void InitReward(int star, int gold, int player_exp, long[] cards, Dictionary<int, int> items, int exp)
    {
        PlayStar(star);
        this.exp.text = "[00ff00]+" + player_exp;
        this.gold.text = "[00ff00]+" + gold;
        // A null dictionary skips the item grid; the int[] overload always passes a dictionary,
        // which may be empty.
        if (items != null)
        {
            int index = 0;
            //物品列表
            foreach (var entry in items)
            {
                UIItem iitem = NGUITools.AddChild(itemRootNode.gameObject, itemPrefab.gameObject).GetComponent<UIItem>();
                iitem.UpdateItem(entry.Key, entry.Value);
                //通过tween alpha做显示
                iitem.GetComponent<UITexture>().alpha = 0;
                TweenAlpha tw = iitem.gameObject.GetComponent<TweenAlpha>();
                // Each entry fades in over 0.5 s, staggered by 0.5 s, and entries are laid out
                // seven to a row at 90-unit spacing; index 8 lands at (90, -90).
                tw.delay = index * 0.5f;
                tw.from = 0f; tw.to = 1f;
                tw.duration = 0.5f;
                tw.style = UITweener.Style.Once;
                tw.PlayForward();
                iitem.transform.localPosition = new Vector3(0 + (index % 7) * 90, 0 - (index / 7) * 90, 0);
                index++;
            }
        }
        //卡牌经验
        if (cards != null)
        {
            // Ids are resolved through ObjectManager.Find, and ids that find nothing are dropped,
            // so the card row can be shorter than cards.
            List<GameCard> battlers = new List<GameCard>();
            for (int i = 0; i < cards.Length; i++)
            {
                GameCard card = ObjectManager.Find<GameCard>(cards[i]);
                if (card != null)
                {
                    battlers.Add(card);
                }
            }
            InitCardExp(battlers, exp);
        }

    }

    /// <summary>
    /// A null items array is accepted; ids {3, 3, 9} become 3:2 and 9:1 before delegating.
    /// </summary>
    public void InitReward(int star, int gold, int player_exp, int[] items,  long[] cards, int exp)
    {
        Dictionary<int, int> itemCounts = new Dictionary<int, int>();
        if (items != null)
        {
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
        }
        InitReward(star, gold, player_exp, cards, itemCounts, exp);
    }

    /// <summary>
    /// Every card gets the same exp value, and the cards are placed in one row 85 units apart,
    /// starting at x = 0.
    /// </summary>
    void InitCardExp(List<GameCard> cards, int exp)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            GameCard card = cards[i];
            UIBattlerExp uiCard = NGUITools.AddChild(cardRootNode.gameObject, cardPrefab.gameObject).GetComponent<UIBattlerExp>();
            uiCard.Init(card, exp);
            uiCard.transform.localPosition = new Vector3(i *85, 0, 0);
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
