using UnityEngine;

/// <summary>
/// Lets a one-finger drag pan the battle camera over the ground.
/// </summary>
public class TouchCamera : MonoBehaviour
{
    public float speed = 0.02f;
    Vector2 _last;

    void Update()
    {
        if (Input.touchCount != 1)
        {
            return;
        }
        Touch touch = Input.GetTouch(0);
        if (touch.phase != TouchPhase.Began)
        {
            Vector2 delta = (touch.position - _last) * speed;
            transform.position = transform.position - new Vector3(delta.x, 0, delta.y);
        }
        _last = touch.position;
    }
}
