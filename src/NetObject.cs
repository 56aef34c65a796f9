/*
 * Base for objects the server addresses by id, and home of a reflection-based broadcast. SetID
 * keeps the object's entry in ObjectManager in step with its id, and subclasses override the
 * serialization and message hooks. SendMessage looks for methods with the given name in three
 * groups: static methods, singleton instances and live MonoBehaviours. It caches these lookups by
 * name and by type, then calls each method whose parameters fit the argument.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A plain (non-MonoBehaviour) object that the server addresses by id. Replies are passed on by
/// handler name through SendMessage.
/// </summary>
public class NetObject : IObject
{
    public enum EnumType
    {
        WHEEL2 = ClassType.UIWheelsPrize,
    }

    public enum NetClassType
    {
        eClass_Card = ClassType.GameCard,
    }

    protected long _id;
    /// <summary>
    /// Set by ObjectManager.DestroyGameObject so that OnDestroy runs at most once.
    /// </summary>
    internal bool _destroyed;

    public virtual long GetID()
    {
        return _id;
    }

    public virtual void SetID(long id)
    {
        // Registers under the new id before storing it; the old entry is removed only if it still
        // points at this object.
        ObjectManager.Register(this, _id, id);
        _id = id;
    }

    public virtual int GetClassType()
    {
        // The base returns 0, which is not one of the ClassType numbers.
        return 0;
    }

    public virtual void OnSerialize(bool load, Serialize s, Document.SNode node) { }
    public virtual void OnAddNetObject(Serialize s) { }
    public virtual void OnAddFileObject(Serialize s) { }
    public virtual void ProcessNetMessage(Msg msg) { }
    public virtual void OnDestroy() { }

    /// <summary>
    /// With no argument, only parameterless handlers run; handlers that take a parameter are
    /// skipped.
    /// </summary>
    public void SendMessage(string methodName)
    {
        Dispatch(methodName, null, false);
    }

    /// <summary>
    /// With an argument, parameterless handlers still run, and one-parameter handlers run when the
    /// argument fits their parameter type.
    /// </summary>
    public void SendMessage(string methodName, object arg)
    {
        Dispatch(methodName, arg, true);
    }

    /// <summary>
    /// Neither Instance nor Static is part of this, so each lookup adds the one it needs.
    /// </summary>
    const BindingFlags AnyMethod = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
    /// <summary>
    /// Filled once, on the first dispatch; only the types of this assembly are searched.
    /// </summary>
    static Type[] s_Types;
    /// <summary>
    /// The caches are keyed by name and never cleared; a list is built on the first dispatch of a
    /// name and kept even when it is empty.
    /// </summary>
    static Dictionary<string, List<MethodInfo>> s_StaticHandlers = new Dictionary<string, List<MethodInfo>>();
    static Dictionary<string, List<MemberInfo>> s_SingletonHandlers = new Dictionary<string, List<MemberInfo>>();
    static Dictionary<KeyValuePair<Type, string>, List<MethodInfo>> s_InstanceHandlers = new Dictionary<KeyValuePair<Type, string>, List<MethodInfo>>();

    /// <summary>
    /// Calls every method of that name, as Unity's SendMessage does, on: each live MonoBehaviour
    /// (inactive ones too), each static method of the game's classes, and each non-Unity singleton
    /// held in a static Instance/instance. A receiver that throws is logged and the rest still run.
    /// </summary>
    static void Dispatch(string name, object arg, bool hasArg)
    {
        if (s_Types == null)
            s_Types = typeof(NetObject).Assembly.GetTypes();

        List<MethodInfo> statics;
        if (!s_StaticHandlers.TryGetValue(name, out statics))
        {
            statics = new List<MethodInfo>();
            foreach (Type t in s_Types)
            {
                // Open generic types are skipped because their methods cannot be invoked.
                if (t.ContainsGenericParameters)
                    continue;
                // DeclaredOnly keeps an inherited static from being found once more for every
                // derived type.
                foreach (MethodInfo m in t.GetMethods(AnyMethod | BindingFlags.Static | BindingFlags.DeclaredOnly))
                    if (m.Name == name)
                        statics.Add(m);
            }
            s_StaticHandlers[name] = statics;
        }
        foreach (MethodInfo m in statics)
            Invoke(m, null, arg, hasArg);

        List<MemberInfo> singletons;
        if (!s_SingletonHandlers.TryGetValue(name, out singletons))
        {
            singletons = new List<MemberInfo>();
            foreach (Type t in s_Types)
            {
                // Unity object types are left out here; live MonoBehaviours are covered by the
                // last pass.
                if (t.ContainsGenericParameters || typeof(UnityEngine.Object).IsAssignableFrom(t))
                    continue;
                MemberInfo instance = SingletonOf(t);
                // Only the member is cached, not its value, so the current instance is read on
                // every dispatch.
                if (instance != null && HandlersOf(t, name).Count > 0)
                    singletons.Add(instance);
            }
            s_SingletonHandlers[name] = singletons;
        }
        foreach (MemberInfo instance in singletons)
        {
            object target = instance is FieldInfo ? ((FieldInfo)instance).GetValue(null) : ((PropertyInfo)instance).GetValue(null);
            if (target == null)
                continue;
            // Handlers are looked up on the runtime type of the value, which may be a subclass of
            // the member's type.
            foreach (MethodInfo m in HandlersOf(target.GetType(), name))
                Invoke(m, target, arg, hasArg);
        }

        // The true argument includes inactive objects; this scene search runs on every dispatch
        // and is not cached.
        foreach (MonoBehaviour mb in MonoBehaviour.FindObjectsOfType<MonoBehaviour>(true))
        {
            // Destroyed objects compare equal to null through Unity's operator and are skipped.
            if (mb == null)
                continue;
            foreach (MethodInfo m in HandlersOf(mb.GetType(), name))
                Invoke(m, mb, arg, hasArg);
        }
    }

    static MemberInfo SingletonOf(Type t)
    {
        foreach (string n in new string[] { "Instance", "instance" })
        {
            // The member must be typed exactly as the class itself; a field typed as a base class
            // or interface does not count.
            FieldInfo f = t.GetField(n, AnyMethod | BindingFlags.Static);
            if (f != null && f.FieldType == t)
                return f;
            PropertyInfo p = t.GetProperty(n, AnyMethod | BindingFlags.Static);
            if (p != null && p.PropertyType == t)
                return p;
        }
        return null;
    }

    static List<MethodInfo> HandlersOf(Type t, string name)
    {
        KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(t, name);
        List<MethodInfo> list;
        if (!s_InstanceHandlers.TryGetValue(key, out list))
        {
            list = new List<MethodInfo>();
            // Walks up from the runtime type, so private methods declared in base classes are
            // found too.
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (MethodInfo m in b.GetMethods(AnyMethod | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetBaseDefinition() == m)
                        list.Add(m);
            s_InstanceHandlers[key] = list;
        }
        return list;
    }

    static void Invoke(MethodInfo m, object target, object arg, bool hasArg)
    {
        ParameterInfo[] ps = m.GetParameters();
        object[] args;
        // Example: a handler taking string receives a string argument; one taking int is never
        // given a null argument; a handler with two parameters never runs.
        if (ps.Length == 0)
            args = null;
        else if (hasArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
            args = new object[] { arg };
        else
            return;
        try
        {
            m.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            // Only exceptions thrown inside the handler land here; they are logged and the
            // remaining receivers still run.
            Debug.LogError(m.DeclaringType + "." + m.Name + ": " + e.InnerException);
        }
    }
}
