/*
 * Shows a tooltip frame next to a world position and can also draw a skill's range grid inside it.
 * Awake finds the grid's blast and attack cell templates and takes one cell's pixel size from the
 * blast widget's height. SetTip calls Skillposition when given a skill id; Skillposition loads the
 * skill config into the skill field, which AddCell later reads for its offset. It lays out blast
 * cells from the parsed range string and attack cells from GongjiPosition. Each cell list reuses
 * its template for the first entry and clones it for the rest.
 */
using UnityEngine;
using System.Collections.Generic;
using battle;

public class UIPanelTip : MonoBehaviour
{
    public UILabel labelText;
    public UIWidget spriteTag;
    public UISprite spriteFrame;
    public UISprite spriteTagLeft;
    public UISprite spriteTagRight;

    internal GameObject IfSkillRange;

    internal GameObject father;

    internal GameObject BaozhaPrefab;
    internal GameObject gonhjiPrefab;

    private float screen_height;

    private int height;
    private int SkillKuan;
    private config_skill skill;
    public static UIPanelTip Instance;

    /// <summary>
    /// height is the side length of one grid cell in pixels. Blast cells are drawn one depth above
    /// attack cells, so where the two overlap, the blast shows.
    /// </summary>
    void Awake()
    {
        screen_height = UIRoot.list[0].activeHeight;

        IfSkillRange = transform.FindChild("IfskillRange").gameObject;
        father = IfSkillRange.transform.FindChild("fangwei/gongji").gameObject;
        BaozhaPrefab = father.transform.FindChild("PART_baoza").gameObject;
        gonhjiPrefab = father.transform.FindChild("PART_gongji").gameObject;
        height = Mathf.RoundToInt(BaozhaPrefab.GetComponent<UIWidget>().height);
        BaozhaPrefab.GetComponent<UISprite>().depth = gonhjiPrefab.GetComponent<UISprite>().depth + 1;

    }
    /// <summary>
    /// The grid is (2*distance_max+1) cells wide. When that exceeds 118 pixels, the frame widens by
    /// the excess plus 20; for example, distance_max 3 and height 20 give 140 pixels, so the width
    /// grows by 42. The frame is then placed beside the point and clamped vertically so it stays on
    /// screen.
    /// </summary>
    public void SetTip(bool toLeft, Vector3 world_position, string tip, int skillid = 0)
    {
        IfSkillRange.SetActive(skillid != 0);
        if (skillid != 0)
        {
            Skillposition(skillid);
            if ((skill.distance_max * 2 + 1) * height > 118)
            {
                spriteFrame.width += ((skill.distance_max * 2 + 1) * height + 20 - 118);
            }
        }

        Vector3 vpos = transform.InverseTransformPoint(world_position);
        vpos.z = 0;
        labelText.text = tip;
        spriteFrame.height = labelText.height + 20;
        spriteTag.transform.localPosition = vpos;

        if (toLeft)
        {
            spriteTagRight.gameObject.SetActive(false);
        }
        else
        {
            spriteTagLeft.gameObject.SetActive(false);
        }
        // The frame hangs down from its position, so its lowest allowed y is raised by the frame
        // height. For example, a screen height of 640 and a frame height of 100 clamp y to the
        // range -220 to 320.
        int top = (int)(-screen_height) / 2 + spriteFrame.height;
        int bottom = (int)screen_height / 2;
        vpos.y = vpos.y + 10;
        vpos.y = Mathf.Clamp(vpos.y, top, bottom);

        if (toLeft)
        {
            vpos.x = vpos.x + 18;
        }
        else
        {
            vpos.x = vpos.x - spriteFrame.width - 19;
        }

        spriteFrame.transform.localPosition = vpos;
        // The (10, -10) offset matches the 20 pixels of padding added to the frame height.
        labelText.transform.localPosition = spriteFrame.transform.localPosition + new Vector3(10, -10, 0);
    }

    internal void Skillposition(int skillId)
    {
        skill = DataSet.GetSkill(skillId);
        List<battle.Position> LpositionBZ = new List<Position>();
        LpositionBZ = PureSingleton<StringSplitUtil>.instance.StringSplit(skill.range);
        BaoZhaPosition(LpositionBZ, skill.distance_max);
        List<battle.Position> LpositionGJ = new List<Position>();
        LpositionGJ = GongjiPosition(skill.distance_min, skill.distance_max);

        Gongjiposition(LpositionGJ);
    }

    /// <summary>
    /// Blast cells are shifted by distanceMax cells in +y. For example, distanceMax 3 and height 20
    /// add 60 pixels.
    /// </summary>
    private void BaoZhaPosition(List<battle.Position> positionlist, int distanceMax)
    {
        for (int i = 0; i < positionlist.Count; i++)
        {
            if (i == 0)
            {
                BaozhaPrefab.transform.parent = father.transform;
                Vector3 v3 = this.v3(positionlist[i]);
                BaozhaPrefab.transform.localPosition = new Vector3(v3.x, v3.y + distanceMax * height, 0);
                Debug.Log(BaozhaPrefab.transform.localPosition);
                BaozhaPrefab.transform.localRotation = Quaternion.identity;
                BaozhaPrefab.layer = father.layer;
            }
            else
            {
                AddCell(BaozhaPrefab, positionlist[i], true);
            }
        }
    }

    private void Gongjiposition(List<battle.Position> positionlist)
    {
        for (int i = 0; i < positionlist.Count; i++)
        {
            if (i == 0)
            {
                gonhjiPrefab.transform.parent = father.transform;
                gonhjiPrefab.transform.localPosition = v3(positionlist[i]);
                gonhjiPrefab.transform.localRotation = Quaternion.identity;
                gonhjiPrefab.layer = father.layer;
            }
            else
            {
                AddCell(gonhjiPrefab, positionlist[i], false);
            }
        }
    }

    /// <summary>
    /// Clones the template under father, resets its rotation and scale, and applies the same blast
    /// offset as the first cell when blast is true.
    /// </summary>
    private GameObject AddCell(GameObject prefab, Position pos, bool blast = false)
    {
        GameObject gs = (GameObject)Instantiate(prefab);
        gs.transform.parent = father.transform;
        gs.transform.localRotation = Quaternion.identity;
        if (blast)
        {
            gs.transform.localPosition = new Vector3(v3(pos).x, v3(pos).y + skill.distance_max * height, 0);
        }
        else
        {
            gs.transform.localPosition = v3(pos);
        }

        gs.transform.localScale = Vector3.one;
        gs.layer = father.layer;
        return gs;
    }

    /// <summary>
    /// Converts grid coordinates to local pixels. For example, (2,-1) with height 20 becomes
    /// (40,-20,0).
    /// </summary>
    private Vector3 v3(battle.Position pos)
    {
        return new Vector3 { x = pos.x * height, y = pos.y * height };
    }

    /// <summary>
    /// The first loop adds the four straight-line cells at each distance from min to max. For
    /// example, min 2 and max 3 give eight axis cells, and the diagonal pass adds (±1,±1), (±1,±2)
    /// and (±2,±1), for 20 cells in all.
    /// </summary>
    internal List<Position> GongjiPosition(int min, int max)
    {
        int firstmin = min;

        List<battle.Position> lp = new List<Position>();
        
        for (int i = 0; i <= max - min; i++)
        {
        	
            lp.Add(new Position(0, firstmin));
            lp.Add(new Position(0, -firstmin));
            lp.Add(new Position(firstmin, 0));
            lp.Add(new Position(-firstmin, 0));
            firstmin++;
        }
        int j = 0;
        // Diagonal cells with both i and k at least 1 and i+k <= max, mirrored into all four
        // quadrants; cells closer than min (i+k < min) are skipped.
        for (int i = 1; i < max; i++)
        {
            // j counts finished rows, so the bound max-j shrinks by one each row. With max 3, row
            // 1 takes k 1 and 2, and row 2 takes only k 1.
            for (int k = 1; k < max - j; k++)
            {
                if (i + k < min)
                    continue;
                lp.Add(new Position(i, k));
                lp.Add(new Position(-i, k));
                lp.Add(new Position(i, -k));
                lp.Add(new Position(-i, -k));
            }
            j++;
        }
        return lp;
    }

    /// <summary>
    /// Reuses the live tip if there is one; otherwise it loads the "PanelTip" prefab under the
    /// first UIRoot.
    /// </summary>
    public static UIPanelTip Open()
    {
        if (Instance != null)
            return Instance;
        Instance = NGUITools.AddChild(UIRoot.list[0].gameObject, Resources.Load("PanelTip") as GameObject).GetComponent<UIPanelTip>();
        return Instance;
    }
    public static void Close()
    {
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
            Instance = null;
        }
    }
}
