using UnityEngine;

/// <summary>
/// The battle camera: it keeps offset from the target battler, or from the point given to
/// StartMoveTarget until another battler is targeted, and Shake jolts it briefly.
/// </summary>
public class CameraControl : MonoBehaviour
{
    public static CameraControl Instance;

    public GameBattler targetActor;
    public Vector3 offset = new Vector3(0, 8, -6);
    public float speed = 5;
    public float shakeTime = 0.3f;

    GameBattler _lastActor;
    Vector3 _point;
    bool _usePoint;
    float _shake;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void StartMoveTarget(Vector3 point)
    {
        _point = point;
        _usePoint = true;
        _lastActor = targetActor;
    }

    public void Shake()
    {
        _shake = shakeTime;
    }

    void LateUpdate()
    {
        if (targetActor != _lastActor)
        {
            _lastActor = targetActor;
            _usePoint = false;
        }
        if (!_usePoint && targetActor == null)
        {
            return;
        }
        Vector3 look = _usePoint ? _point : targetActor.transform.position;
        Vector3 pos = Vector3.Lerp(transform.position, look + offset, Mathf.Min(1f, Time.deltaTime * speed));
        if (_shake > 0)
        {
            _shake -= Time.deltaTime;
            pos = pos + (Vector3)(Random.insideUnitCircle * 0.1f);
        }
        transform.position = pos;
    }
}
