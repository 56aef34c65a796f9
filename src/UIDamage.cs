/*
 * Shows floating combat numbers for one hit: each instance adds child labels from prefabs and
 * every frame moves to its world point one unit up, projected through the main camera into UI
 * space. When tied to a battler it joins that battler's DamageList and waits 0.5 seconds for each
 * popup already there, with its children hidden, so popups on one target appear one after another.
 * OnDestroy takes it back out of the list.
 */
using UnityEngine;
using battle;
using System.Collections.Generic;


public class UIDamage : MonoBehaviour
{
    private Vector3 targetWorldPos;
    public GameObject label_hp_damage_prefab;
    public GameObject label_hp_critical_prefab;
    public GameObject label_hp_recover_prefab;
    public GameObject label_en_prefab;
    public GameObject label_sp_prefab;
    public GameObject label_eva_prefab;
    public GameObject label_tip_prefab;


    private float _delay;
    private GameBattler _target;

    /// <summary>
    /// While the delay runs, children stay hidden and the position is not updated; the frame it
    /// runs out the children are shown, and tracking starts on the next frame.
    /// </summary>
    void Update()
    {
        if (_delay > 0)
        {
            _delay -= Time.deltaTime;
            if (_delay <= 0)
            {
                for (int i = 0; i < this.transform.childCount; i++)
                {
                    this.transform.GetChild(i).gameObject.SetActive(true);
                }
            }
            return;
        }



        Camera c = Camera.main;
        Vector3 pos = c.WorldToScreenPoint(targetWorldPos + new Vector3(0, 1, 0));
        pos.z = 0;
        pos = UICamera.mainCamera.ScreenToWorldPoint(pos);
        this.transform.position = pos;
    }


    /// <summary>
    /// Calling Update at once places the tip in the same frame.
    /// </summary>
    public void SetTip(Vector3 pos, string tip)
    {
        targetWorldPos = pos;
        UILabel l = NGUITools.AddChild(gameObject, label_tip_prefab).GetComponent<UILabel>();
        l.text = tip;

        Update();
    }


    /// <summary>
    /// Positive hp or absorb shows a damage label, the critical one when the flag says so; negative
    /// hp shows a heal with its absolute value; zero for both shows no hp label. Evasion, en and sp
    /// labels are added on their own, en and sp without their sign.
    /// </summary>
    public void SetDamage(Vector3 targetPos, Damage sr)
    {
        targetWorldPos = targetPos;

        if (sr.hp > 0 || sr.absorb > 0)
        {
            if (sr.flag == DamageType.Critical)
            {
                GameObject g1 = NGUITools.AddChild(gameObject, label_hp_critical_prefab);
                BitmapFont f1 = g1.GetComponentInChildren<BitmapFont>();
                UILabel absorbLabel = g1.GetComponentInChildren<UILabel>();
                if (f1 != null)
                {
                    f1.number = sr.hp;
                }
                if(sr.absorb>0)
                    absorbLabel.text = string.Format(DataSet.text("ui_absorb_1"), sr.absorb);
                else
                    absorbLabel.gameObject.SetActive(false);
            }
            else
            {
                GameObject g = NGUITools.AddChild(gameObject, label_hp_damage_prefab);
                BitmapFont f = g.GetComponentInChildren<BitmapFont>();
                UILabel absorbLabel = g.GetComponentInChildren<UILabel>();
                if (f != null)
                {
                    f.number = sr.hp;
                }
             if(sr.absorb>0)
                    absorbLabel.text = string.Format(DataSet.text("ui_absorb_1"), sr.absorb);
                else
                    absorbLabel.gameObject.SetActive(false);
            }

          
        }else if(sr.hp<0)
        {
            GameObject g = NGUITools.AddChild(gameObject, label_hp_recover_prefab);
            BitmapFont f = g.GetComponentInChildren<BitmapFont>();
            if (f != null)
                f.number = Mathf.Abs(sr.hp);
        }

        if(sr.flag == DamageType.Eva)
        {
            UILabel l = NGUITools.AddChild(gameObject, label_eva_prefab).GetComponent<UILabel>();
            if(l!=null)
            {
                l.text = DataSet.text("ui_sb");
            }
        }

        if(sr.en!=0)
        {
            UILabel l = NGUITools.AddChild(gameObject, label_en_prefab).GetComponent<UILabel>();
            l.text = string.Format(DataSet.text("ui_ll_add_1"), Mathf.Abs(sr.en));
        }
        if (sr.sp != 0)
        {
            UILabel l = NGUITools.AddChild(gameObject, label_sp_prefab).GetComponent<UILabel>();
            l.text = string.Format(DataSet.text("ui_js_add_1"), Mathf.Abs(sr.sp));
        }
        Update();
    }
    /// <summary>
    /// Example: two popups already pending gives a 1.0 second delay, and the destroy timer grows by
    /// the same 1.0 so the visible time stays the same. The children are hidden only after the
    /// overload above has created them.
    /// </summary>
    public void SetDamage(GameBattler target, Damage sr)
    {
        SetDamage(target.transform.position, sr);
        _target = target;
        _delay = target.DamageList.Count * 0.5f;
        if(_delay>0)
        {
            GetComponent<DestroyThisTimed>().time += _delay;
            for (int i = 0; i < this.transform.childCount; i++)
            {
                this.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        target.DamageList.Add(this);
    }

    void OnDestroy()
    {
        if (_target != null)
            _target.DamageList.Remove(this);
    }

    /// <summary>
    /// Null when no Level exists; otherwise the popup goes under the first UIRoot.
    /// </summary>
    public static UIDamage Create()
    {
        if (Level.Instance != null)
        {
            return NGUITools.AddChild(UIRoot.list[0].gameObject, Level.Instance.uidamagePrefab.gameObject).GetComponent<UIDamage>();
        }
        return null;
    }
}
