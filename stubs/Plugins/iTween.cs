// Stand-in for iTween: MoveTo, ScaleTo and ShakeScale animate an object over the frames, then call its "oncomplete" method.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    enum Kind
    {
        Move,
        Scale,
        Shake
    }

    [SerializeField] Kind kind;
    [SerializeField] string oncomplete;
    [SerializeField] GameObject oncompletetarget;
    object oncompleteparams;
    [SerializeField] Vector3 start;
    [SerializeField] Vector3 end;
    [SerializeField] float time;
    [SerializeField] float delay;
    [SerializeField] float elapsed;
    [SerializeField] bool islocal;
    [SerializeField] bool begun;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move, "position");
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale, "scale");
    }

    public static void ShakeScale(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Shake, "amount");
    }

    // A new tween replaces one of the same kind still running on the object.
    static void Launch(GameObject target, Hashtable args, Kind kind, string key)
    {
        foreach (iTween other in target.GetComponents<iTween>())
        {
            if (other.kind != kind)
                continue;
            if (other.begun && kind == Kind.Shake)
                other.transform.localScale = other.start;
            other.enabled = false;
            Destroy(other);
        }
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.oncomplete = args["oncomplete"] as string;
        t.oncompletetarget = args["oncompletetarget"] as GameObject ?? target;
        t.oncompleteparams = args["oncompleteparams"];
        // Only a Vector3 under this key is read, so a missing key throws. iTween also takes "x",
        // "y", "z" or a Transform.
        t.end = (Vector3)args[key];
        t.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
        t.delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        t.islocal = args.Contains("islocal") && (bool)args["islocal"];
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay)
            return;
        if (!begun)
        {
            begun = true;
            start = kind != Kind.Move ? transform.localScale : islocal ? transform.localPosition : transform.position;
        }
        // Progress runs linearly and the shake follows a fading sine. iTween eases with
        // easeOutExpo by default and shakes by random offsets.
        float p = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
        if (kind == Kind.Move && islocal)
            transform.localPosition = Vector3.Lerp(start, end, p);
        else if (kind == Kind.Move)
            transform.position = Vector3.Lerp(start, end, p);
        else if (kind == Kind.Scale)
            transform.localScale = Vector3.Lerp(start, end, p);
        else
            transform.localScale = start + end * ((1f - p) * Mathf.Sin(p * 40f));
        if (p < 1f)
            return;
        Destroy(this);
        if (!string.IsNullOrEmpty(oncomplete))
            oncompletetarget.SendMessage(oncomplete, oncompleteparams);
    }
}
