using UnityEngine;

/// <summary>
/// A unit on the battle grid. (x, y) is its cell and d its facing in quarter turns around Y; it
/// stands under the transform of its map at map.GetPosition(x, y). An actor blocks its cell unless
/// passable is set.
/// </summary>
public class GameActor : ObjectBase
{
    public bool passable;
    public int x;
    public int y;
    public int d;
    public GameMap map;

    Animator anim;

    /// <summary>
    /// Actors placed in the scene get the live map here.
    /// </summary>
    public virtual void Start()
    {
        if (map == null)
        {
            map = GameMap.Instance;
        }
        if (map != null)
        {
            transform.parent = map.transform;
        }
        OnDataChanged();
    }

    public virtual void Update()
    {
    }

    public override void OnDataChanged()
    {
        if (map != null)
        {
            transform.localPosition = map.GetPosition(x, y);
            transform.localRotation = Quaternion.Euler(0, d * 90, 0);
        }
    }

    /// <summary>
    /// Loads the model "Cards/res" (ActorCreateHelper) and puts it under this actor.
    /// </summary>
    protected void LoadModel(string res)
    {
        StartCoroutine(ActorCreateHelper.LoadActorModel(res, OnLoadModel));
    }

    void OnLoadModel(GameObject model)
    {
        model.transform.parent = transform;
        model.transform.localPosition = Vector3.zero;
        model.transform.localRotation = Quaternion.identity;
        anim = model.GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// Plays the animator state of that name, as the effect table names them (attack, skill1,
    /// hit, eva, move, idle).
    /// </summary>
    protected void PlayAnimation(string name)
    {
        if (anim != null && !string.IsNullOrEmpty(name))
        {
            anim.Play(Animator.StringToHash("Base Layer." + name));
        }
    }

    protected void SetEva(bool eva)
    {
        if (anim != null)
        {
            anim.SetBool("eva", eva);
        }
    }

    public override void OnSerialize(bool load, Serialize owner, Document.SNode node)
    {
        base.OnSerialize(load, owner, node);
        if (load)
        {
            // The document's map exists before any object loads, and its Start may use the
            // actors' groups before their own Start runs.
            map = GameMap.Instance;
            x = node.get("x", x);
            y = node.get("y", y);
            d = node.get("d", d);
        }
        else
        {
            node.put("x", x);
            node.put("y", y);
            node.put("d", d);
        }
    }
}
