/*
 * Maps ids to live objects, both those from the server and those created locally. CreateGameObject
 * turns a ClassType number into a new instance: plain objects through new, scene objects through
 * CreateObjectBase. It then gives the instance the next negative id through SetID, which adds it
 * to s_GameObjects via Register. When a server id replaces the local one, Register moves the
 * entry. Unregister and DestroyGameObject remove an entry only while it still refers to the same
 * object, so an id taken over by another object is not lost.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the live objects by id. Objects created here get local ids counting down from -1,
/// so they never clash with the server's ids.
/// </summary>
public static class ObjectManager
{
    /// <summary>
    /// Keys are server ids and negative local ids, each mapping to one object.
    /// </summary>
    public static Dictionary<long, IObject> s_GameObjects = new Dictionary<long, IObject>();
    /// <summary>
    /// Decremented before each use, so the first local id is -1, then -2, and so on.
    /// </summary>
    static long s_LocalID = 0;

    /// <summary>
    /// Returns null both for an unknown id and for an object of another type.
    /// </summary>
    public static T Find<T>(long id) where T : class
    {
        IObject obj;
        if (s_GameObjects.TryGetValue(id, out obj))
            return obj as T;
        return null;
    }

    public static IObject CreateGameObject(int classType)
    {
        IObject obj;
        switch (classType)
        {
            case ClassType.GamePlayer: obj = new GamePlayer(); break;
            case ClassType.GamePackage: obj = new GamePackage(); break;
            case ClassType.GameCard: obj = new GameCard(); break;
            case ClassType.GameShop: obj = new GameShop(); break;
            case ClassType.GameScene: obj = new GameScene(); break;
            case ClassType.ClassType_GameBattleScene: obj = new GameBattleScene(); break;
            // Classes derived from ObjectBase need a GameObject, so they go through
            // CreateObjectBase.
            case ClassType.GameCharactor: obj = CreateObjectBase<GameCharactor>(classType); break;
            case ClassType.GameEnemy: obj = CreateObjectBase<GameEnemy>(classType); break;
            case ClassType.GamePlane: obj = new GamePlane(); break;
            case ClassType.GameUnion: obj = new GameUnion(); break;
            case ClassType.ClassType_GameArenaMember: obj = new GameArenaMember(); break;
            case ClassType.GameMapFB: obj = CreateObjectBase<GameMapFB>(classType); break;
            case ClassType.ClassType_GameArenaLog: obj = new GameArenaLog(); break;
            case ClassType.GameMapDefense: obj = CreateObjectBase<GameMapDefense>(classType); break;
            case ClassType.ClassType_GameAntiAddiction: obj = new GameAntiAddiction(); break;
            case ClassType.GameMail: obj = new GameMail(); break;
            case ClassType.GameMailBox: obj = new GameMailBox(); break;
            case ClassType.GameMapMirrorLevel: obj = CreateObjectBase<GameMapMirrorLevel>(classType); break;
            case ClassType.GameGroup: obj = new GameGroup(); break;
            case ClassType.GameGroupMember: obj = new GameGroupMember(); break;
            case ClassType.GameMapArena: obj = CreateObjectBase<GameMapArena>(classType); break;
            case ClassType.Skill: obj = new Skill(); break;
            case ClassType.GameMapArena2: obj = CreateObjectBase<GameMapArena2>(classType); break;
            case ClassType.GameMapActivity: obj = CreateObjectBase<GameMapActivity>(classType); break;
            case ClassType.GameFriendMgr: obj = new GameFriendMgr(); break;
            case ClassType.GameDriver: obj = new GameDriver(); break;
            case ClassType.GameBoss: obj = CreateObjectBase<GameBoss>(classType); break;
            case ClassType.GameMirrorSystem: obj = new GameMirrorSystem(); break;
            case ClassType.UIWheelsPrize: obj = new UIwheelsprizeNetobject(); break;
            // An unknown number throws before any local id is used up.
            default: throw new ArgumentException("unknown class type " + classType);
        }
        // SetID registers the new object under its local id, so Find can reach it at once.
        obj.SetID(--s_LocalID);
        return obj;
    }

    /// <summary>
    /// Instantiates the prefab of that class type from Engine.ObjectList, or else builds a new
    /// GameObject with the component (and, for maps, the AudioSource that GameMap.Start reads).
    /// </summary>
    static T CreateObjectBase<T>(int classType) where T : ObjectBase
    {
        if (Engine.Instance != null && Engine.Instance.ObjectList != null)
        {
            // The first prefab whose ObjectBase reports this class type is used; null prefabs and
            // prefabs without an ObjectBase are skipped.
            foreach (GameObject prefab in Engine.Instance.ObjectList)
            {
                ObjectBase ob = prefab != null ? prefab.GetComponent<ObjectBase>() : null;
                if (ob != null && ob.GetClassType() == classType)
                    return ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<T>();
            }
        }
        // Without an Engine, an object list or a matching prefab, a bare GameObject named after
        // the type is built.
        GameObject go = new GameObject(typeof(T).Name);
        if (typeof(GameMap).IsAssignableFrom(typeof(T)))
            go.AddComponent<AudioSource>();
        return go.AddComponent<T>();
    }

    internal static void Register(IObject obj, long oldId, long newId)
    {
        IObject cur;
        // The old entry is removed only while it still holds this object, so another object
        // registered under oldId keeps its entry.
        if (s_GameObjects.TryGetValue(oldId, out cur) && cur == obj)
            s_GameObjects.Remove(oldId);
        // Overwrites whatever object was stored under newId.
        s_GameObjects[newId] = obj;
    }

    internal static void Unregister(IObject obj)
    {
        IObject cur;
        // Removes the entry only if the id still maps to this same object.
        if (s_GameObjects.TryGetValue(obj.GetID(), out cur) && cur == obj)
            s_GameObjects.Remove(obj.GetID());
    }

    /// <summary>
    /// Null-safe and idempotent. A NetObject gets OnDestroy here; an ObjectBase's GameObject is
    /// destroyed and Unity calls its OnDestroy.
    /// </summary>
    public static void DestroyGameObject(IObject obj)
    {
        if (obj == null)
            return;
        // ObjectBase is checked first and has no _destroyed guard; a second call just unregisters
        // again and skips the GameObject, which is already gone.
        if (obj is ObjectBase)
        {
            Unregister(obj);
            ObjectBase ob = (ObjectBase)obj;
            // Unity's bool conversion is false once the object is destroyed, so Destroy is not
            // called twice.
            if (ob)
                UnityEngine.Object.Destroy(ob.gameObject);
            return;
        }
        NetObject no = obj as NetObject;
        // IObject types that are neither ObjectBase nor NetObject are ignored.
        if (no == null || no._destroyed)
            return;
        // The flag is set before OnDestroy runs, so a re-entrant call returns early.
        no._destroyed = true;
        Unregister(obj);
        obj.OnDestroy();
    }
}
