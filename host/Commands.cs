// The player's input for the host: taps and typing as command lines, applied between frames, and the screen's text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One command a line: "click name" taps the active object whose hierarchy path ends with name as
/// NGUI's UICamera does, "type name text" sets that UIInput's value, "show" prints the screen,
/// "wait seconds" lets that much game time run before the next command, "tap x y" touches that
/// screen point (a battle's grid cell, as "show" gives them), "back" presses the device's back key.
/// "click name n" taps the n-th of several objects of that name; a disabled button takes no tap.
/// </summary>
public class Commands
{
    /// <summary>
    /// Frames the game must stay idle before the next command: one for a new screen's Start to
    /// wire its buttons, and a few more to spare.
    /// </summary>
    const int IdleFrames = 3;
    int idle;
    int resumeFrame;

    /// <summary>
    /// The game is idle enough for the next command when the waiting screen has been hidden (and
    /// the loading screen closed, unless a dialog asks something over it) for a few frames since
    /// the previous command, and a wait has run out.
    /// </summary>
    public bool Ready
    {
        get { return idle >= IdleFrames && Time.frameCount >= resumeFrame; }
    }

    /// <summary>
    /// Runs one frame and counts the idle frames.
    /// </summary>
    public void Step()
    {
        EngineLoop.Step();
        bool waiting = UIWaiting.Instance != null && UIWaiting.Instance.gameObject.activeInHierarchy;
        bool loading = UIPanelLoading.Instance != null && UIDialog.Instance == null;
        idle = waiting || loading || BattleScene.Busy ? 0 : idle + 1;
    }

    public void Apply(string line, TextWriter output)
    {
        idle = 0;
        string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return;
        }
        GameObject go;
        switch (parts[0])
        {
            case "click":
                int n = 0;
                if (parts.Length > 2 && (!int.TryParse(parts[2], out n) || n < 1))
                {
                    break;
                }
                go = parts.Length > 1 ? Find(parts[1], output, n) : null;
                if (go != null && !UICamera.Touchable(go))
                {
                    output.WriteLine("disabled: " + parts[1]);
                }
                else if (go != null)
                {
                    go.SendMessage("OnPress", true);
                    go.SendMessage("OnPress", false);
                    go.SendMessage("OnClick");
                }
                return;
            case "type":
                go = parts.Length > 1 ? Find(parts[1], output) : null;
                if (go == null)
                {
                    return;
                }
                UIInput[] inputs = go.GetComponents<UIInput>();
                if (inputs.Length == 0)
                {
                    output.WriteLine("not an input: " + parts[1]);
                    return;
                }
                inputs[0].value = parts.Length > 2 ? parts[2] : string.Empty;
                return;
            case "tap":
                float x, y;
                if (parts.Length > 2 && float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x) && float.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y))
                {
                    Input.Tap(new Vector2(x, y));
                    return;
                }
                break;
            case "back":
                Input.PressKey(KeyCode.Escape);
                return;
            case "show":
                Show(output);
                return;
            case "wait":
                float seconds;
                if (parts.Length > 1 && float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                {
                    resumeFrame = Time.frameCount + (int)Math.Ceiling(seconds / EngineLoop.FrameTime);
                    return;
                }
                break;
        }
        output.WriteLine("unknown command: " + line + " (click <name> [<n>], type <name> <text>, tap <x> <y>, back, show, wait <seconds>)");
    }

    static List<GameObject> Active()
    {
        List<GameObject> list = new List<GameObject>();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>(false))
        {
            list.Add(t.gameObject);
        }
        return list;
    }

    static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    /// <summary>
    /// The only active object whose path ends with name, or the n-th of them (from 1) in the
    /// order they are listed.
    /// </summary>
    static GameObject Find(string name, TextWriter output, int n = 0)
    {
        List<GameObject> found = Active().FindAll(go =>
        {
            string path = Path(go.transform);
            return path == name || path.EndsWith("/" + name);
        });
        if (n > 0 ? n <= found.Count : found.Count == 1)
        {
            return found[Math.Max(n, 1) - 1];
        }
        output.WriteLine((found.Count == 0 ? "no such object: " : n > 0 ? "fewer than " + n + ": " : "ambiguous name: ") + name);
        foreach (GameObject go in found)
        {
            output.WriteLine("  " + Path(go.transform));
        }
        return null;
    }

    static void Show(TextWriter output)
    {
        foreach (GameObject go in Active())
        {
            foreach (UILabel label in go.GetComponents<UILabel>())
            {
                output.WriteLine("label  " + Path(go.transform) + ": " + label.text);
            }
            if (Tappable(go))
            {
                output.WriteLine((UICamera.Touchable(go) ? "button " : "disabled ") + Path(go.transform));
            }
            else if (go.name.EndsWith("]") && Array.Exists(go.GetComponents<MonoBehaviour>(), mb => mb is UISprite))
            {
                output.WriteLine("sprite " + Path(go.transform));
            }
        }
        BattleScene.Show(output);
        if (UIDialog.Instance != null)
        {
            output.WriteLine("dialog: " + UIDialog.Instance.labelText.text);
        }
    }

    static bool Tappable(GameObject go)
    {
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            UIEventListener listener = mb as UIEventListener;
            if (listener != null ? listener.onClick != null || listener.onPress != null : mb is UIButtonColor || mb is UIImageButton)
            {
                return true;
            }
            foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (listener == null && (m.Name == "OnClick" || m.Name == "OnPress"))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
