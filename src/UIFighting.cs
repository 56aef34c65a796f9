using UnityEngine;

/// <summary>
/// Campaign map: the chapter list and the gates of the selected chapter and difficulty.
/// </summary>
public class UIFighting : MonoBehaviour
{
    public GameObject chapterroot;
    public GameObject chapterprefab;
    public UISprite warmap;
    public UIGrid Gateslist;
    public NewCallGate[] gateObj;
    public UIImageButton backbtn;
    public UIImageButton normalbtn;
    public UIImageButton elitebtn;
    CallChapter[] chapters;

    public int Selectdifficulty;
    public int Selectchapter;
    public int Selectgateid;
    public string maptype;
    public int currentcp;
    // Level id that gets the arrow, or 0.
    public int jumpgate;
    public static bool hidearrow;

    public static UIFighting Instance;

    void Start()
    {
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
        UIEventListener.Get(normalbtn.gameObject).onClick = OnNormal;
        UIEventListener.Get(elitebtn.gameObject).onClick = OnElite;
        chapters = new CallChapter[DataSet.GetMaxChapters()];
        for (int i = 1, imax = DataSet.GetMaxChapters(); i <= imax; i++)
        {
            CallChapter cc = NGUITools.AddChild(chapterroot, chapterprefab).GetComponent<CallChapter>();
            chapters[i - 1] = cc;
            cc.name = "Chapter" + i;
            cc.ShowChapterName(i, GamePlayer.LocalPlayer.level >= DataSet.world.level_chapter_open_level[i - 1]);
            if (i == currentcp)
            {
                cc.OnClick();
            }
        }
        chapterroot.GetComponent<UIGrid>().Reposition();
    }

    void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    void OnNormal(GameObject go)
    {
        Selectdifficulty = (int)eFightingType.Normal;
        chapters[currentcp - 1].OnClick();
    }

    void OnElite(GameObject go)
    {
        Selectdifficulty = (int)eFightingType.Elite;
        chapters[currentcp - 1].OnClick();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Chapter 0 opens the chapter of the newest level not yet cleared at this difficulty, or the
    /// last chapter when all are cleared.
    /// </summary>
    public static void Open(int chapter, int type, int gate)
    {
        if (Instance != null)
        {
            return;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIFighting") as GameObject).GetComponent<UIFighting>();
        if (chapter == 0)
        {
            int newest = GamePlayer.LocalPlayer.GetNewLevelID(type);
            chapter = newest > 0 ? DataSet.GetLevel(newest).chapter : DataSet.GetMaxChapters();
        }
        Instance.currentcp = chapter;
        Instance.Selectchapter = chapter;
        Instance.Selectdifficulty = type;
        Instance.jumpgate = gate;
    }

    /// <summary>
    /// Back from a battle, the arrow is on the next gate to play when it is in the same chapter.
    /// </summary>
    public static void OpenFromFB(int chapter, int difficulty, int levelId)
    {
        int next = GamePlayer.LocalPlayer.GetNewLevelID(difficulty);
        Open(chapter, difficulty, next > 0 && DataSet.GetLevel(next).chapter == chapter ? next : levelId);
    }

    public static void Close()
    {
        if (Instance == null)
        {
            return;
        }
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
