// Part of the stand-in for the Unity engine: the frame loop that a host or a test steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public static class EngineLoop {
    /// <summary>
    /// Each Step advances time by exactly this amount, whatever real time has passed; in Unity each
    /// frame's delta comes from the measured frame time.
    /// </summary>
    public static float FrameTime = 1f / 30f;
    public static bool Quit;
    // Called with the level's name when Application.LoadLevel(Async) loads it, after the old level's objects are
    // destroyed: no scenes exist, so the host creates the level's scene objects here.
    public static Action<string> LevelLoader;

    internal class Invocation {
        public MonoBehaviour owner;
        public string method;
        public float due;
    }

    internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<Invocation> invokes = new List<Invocation>();
    internal static readonly List<Object> destroyQueue = new List<Object>();
    internal static readonly List<Action> endOfFrame = new List<Action>();
    const int WwwWaitMilliseconds = 5000;

    static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

    public static void Run(int frames) {
        for (int i = 0; i < frames && !Quit; i++) Step();
    }

    /// <summary>
    /// A frame runs Start, then Update, Invoke, coroutines and LateUpdate, then queued destroys and
    /// end-of-frame actions; unlike Unity there is no FixedUpdate, physics or rendering step.
    /// </summary>
    public static void Step() {
        Time.Advance(FrameTime);
        RunStarts();
        foreach (MonoBehaviour mb in behaviours.ToArray())
            if (mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed) Call(mb, "Update");
        RunInvokes();
        RunCoroutines();
        foreach (MonoBehaviour mb in behaviours.ToArray())
            if (mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed) Call(mb, "LateUpdate");
        EndFrame();
    }

    public static void Reset() {
        destroyQueue.Clear();
        foreach (GameObject go in sceneObjects.ToArray())
            if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
        sceneObjects.Clear();
        behaviours.Clear();
        coroutines.Clear();
        invokes.Clear();
        destroyQueue.Clear();
        endOfFrame.Clear();
        Resources.cache.Clear();
        Time.ResetTime();
        Input.ResetTouches();
        Application.ResetLevels();
        Quit = false;
    }

    static void RunStarts() {
        bool any = true;
        while (any) {
            any = false;
            foreach (MonoBehaviour mb in behaviours.ToArray()) {
                if (!mb.m_EnabledState || mb.m_Started || mb.m_Destroyed) continue;
                mb.m_Started = true;
                any = true;
                MethodInfo m = FindMethod(mb.GetType(), "Start", 0);
                if (m == null) continue;
                object r = Invoke(mb, m, null);
                if (r is IEnumerator e) StartCoroutine(mb, e);
            }
        }
    }

    static void RunInvokes() {
        foreach (Invocation inv in invokes.ToArray()) {
            if (!invokes.Contains(inv) || Time.time < inv.due) continue;
            if (inv.owner.m_Destroyed) {
                invokes.Remove(inv);
                continue;
            }
            invokes.Remove(inv);
            if (!CallMessage(inv.owner, inv.method, null)) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
        }
    }

    static void RunCoroutines() {
        WaitForRequests();
        foreach (Coroutine c in coroutines.ToArray()) {
            if (c.m_Done) continue;
            if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy) {
                c.Stop();
                continue;
            }
            if (c.Ready) c.MoveNext();
        }
    }

    /// <summary>
    /// Blocks the frame for up to five seconds in total while pending WWW requests finish, whereas
    /// Unity never stalls a frame waiting for a request.
    /// </summary>
    static void WaitForRequests() {
        var start = DateTime.UtcNow;
        foreach (Coroutine c in coroutines.ToArray()) {
            if (!(c.m_Waiting is WWW w) || w.isDone || c.m_Frame >= Time.frameCount) continue;
            int left = WwwWaitMilliseconds - (int)(DateTime.UtcNow - start).TotalMilliseconds;
            if (left <= 0) return;
            w.Wait(left);
        }
    }

    static void EndFrame() {
        while (destroyQueue.Count > 0) {
            Object[] list = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object o in list) DestroyNow(o);
        }
        while (endOfFrame.Count > 0) {
            Action[] list = endOfFrame.ToArray();
            endOfFrame.Clear();
            foreach (Action a in list) a();
        }
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
        Coroutine c = new Coroutine(owner, routine);
        coroutines.Add(c);
        c.MoveNext();
        return c;
    }

    internal static void RefreshTree(Transform t) {
        foreach (Component c in t.m_GameObject.m_Components.ToArray())
            if (c is MonoBehaviour mb) Refresh(mb);
        foreach (Transform child in t.m_Children.ToArray()) RefreshTree(child);
    }

    internal static void Refresh(MonoBehaviour mb) {
        if (mb.m_Destroyed) return;
        GameObject go = mb.m_GameObject;
        bool active = go.inScene && go.activeInHierarchy;
        if (active && !mb.m_Awoken) {
            mb.m_Awoken = true;
            Call(mb, "Awake");
            if (mb.m_Destroyed) return;
        }
        bool enable = mb.enabled && go.inScene && go.activeInHierarchy;
        if (enable && !mb.m_EnabledState) {
            mb.m_EnabledState = true;
            Call(mb, "OnEnable");
        } else if (!enable && mb.m_EnabledState) {
            mb.m_EnabledState = false;
            Call(mb, "OnDisable");
        }
        if (!go.activeInHierarchy)
            foreach (Coroutine c in coroutines.ToArray())
                if (c.m_Owner == mb) c.Stop();
    }

    internal static void DestroyNow(Object o) {
        if (o.m_Destroyed) return;
        if (o is GameObject go) {
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyNow(child.m_GameObject);
            foreach (Component c in go.m_Components.ToArray())
                if (!(c is Transform)) DestroyNow(c);
            // Removed while still alive: a destroyed Object equals nothing, so List.Remove would miss it.
            if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
            sceneObjects.Remove(go);
            go.m_Destroyed = true;
            go.m_Transform.m_Destroyed = true;
        } else if (o is Transform t) {
            DestroyNow(t.m_GameObject);
        } else if (o is Component comp) {
            if (comp is MonoBehaviour mb) {
                if (mb.m_EnabledState) {
                    mb.m_EnabledState = false;
                    Call(mb, "OnDisable");
                }
                if (mb.m_Awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
                coroutines.RemoveAll(c => c.m_Owner == mb);
                invokes.RemoveAll(i => i.owner == mb);
            }
            comp.m_GameObject.m_Components.Remove(comp);
            comp.m_Destroyed = true;
        } else {
            o.m_Destroyed = true;
        }
    }

    internal static MethodInfo FindMethod(Type type, string name, int args) {
        var key = (type, name, args);
        if (methods.TryGetValue(key, out MethodInfo found)) return found;
        for (Type t = type; t != null && found == null; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && m.GetParameters().Length == args && !m.ContainsGenericParameters) {
                    found = m;
                    break;
                }
        methods[key] = found;
        return found;
    }

    internal static void Call(MonoBehaviour mb, string name) {
        MethodInfo m = FindMethod(mb.GetType(), name, 0);
        if (m != null) Invoke(mb, m, null);
    }

    internal static bool CallMessage(MonoBehaviour mb, string name, object value) {
        MethodInfo m = FindMethod(mb.GetType(), name, 1);
        if (m != null && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value))) {
            Invoke(mb, m, new[] { value });
            return true;
        }
        m = FindMethod(mb.GetType(), name, 0);
        if (m != null) Invoke(mb, m, null);
        return m != null;
    }

    static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args) {
        try {
            return m.Invoke(mb, args);
        } catch (TargetInvocationException e) {
            Debug.LogException(e.InnerException);
            return null;
        }
    }
}
}
