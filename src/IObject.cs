/// <summary>
/// A game object that the server knows by id: it is found in ObjectManager, loaded and saved by
/// the serializers, and given the messages addressed to its id.
/// </summary>
public interface IObject
{
    long GetID();
    void SetID(long id);
    int GetClassType();
    void OnSerialize(bool load, Serialize s, Document.SNode node);
    void OnAddNetObject(Serialize s);
    void OnAddFileObject(Serialize s);
    void ProcessNetMessage(Msg msg);
    void OnDestroy();
}
