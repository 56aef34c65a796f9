using UnityEngine;

/// <summary>
/// Slides its panel out to outPosition and back to where it started.
/// </summary>
public class InOutPanel : MonoBehaviour
{
    public Vector3 outPosition;
    Vector3 inPosition;

    void Awake()
    {
        inPosition = transform.localPosition;
    }

    public void Out()
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", outPosition, "islocal", true, "time", 0.3f));
    }

    public void In()
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", inPosition, "islocal", true, "time", 0.3f));
    }
}
