using UnityEngine;

/// <summary>
/// A MonoBehaviour that the server addresses by id (maps and battlers).
/// </summary>
public class ObjectBase : MonoBehaviour, IObject
{
    protected long _id;

    public virtual long GetID()
    {
        return _id;
    }

    public virtual void SetID(long id)
    {
        ObjectManager.Register(this, _id, id);
        _id = id;
    }

    public virtual int GetClassType()
    {
        return 0;
    }

    public virtual void OnSerialize(bool load, Serialize s, Document.SNode node) { }
    public virtual void OnAddNetObject(Serialize s) { }
    public virtual void OnAddFileObject(Serialize s) { }
    public virtual void ProcessNetMessage(Msg msg) { }
    public virtual void OnDataChanged() { }

    /// <summary>
    /// Also Unity's OnDestroy: a scene unload destroys maps without ObjectManager, so the object
    /// leaves the registry here.
    /// </summary>
    public virtual void OnDestroy()
    {
        ObjectManager.Unregister(this);
    }
}
