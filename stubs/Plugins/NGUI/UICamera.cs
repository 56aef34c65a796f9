// Stand-in for NGUI's UICamera: gives the UI's camera and whether a touch reaches an object; no pointer ever hovers a widget.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    static List<UICamera> list = new List<UICamera>();

    public static GameObject hoveredObject;

    // The camera of the first enabled UICamera, else the camera under the UI root.
    public static Camera mainCamera
    {
        get
        {
            if (list.Count > 0)
                return list[0].GetComponent<Camera>();
            return UIRoot.list.Count > 0 ? UIRoot.list[0].GetComponentInChildren<Camera>() : null;
        }
    }

    // A touch reaches only an enabled collider: a disabled UIImageButton has turned its own off.
    public static bool Touchable(GameObject go)
    {
        foreach (UIImageButton button in go.GetComponents<UIImageButton>())
            if (!button.isEnabled)
                return false;
        return true;
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }
}
