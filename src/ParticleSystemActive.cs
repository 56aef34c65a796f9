/*
 * Deactivates its GameObject once it has been active longer than _time seconds; re-enabling
 * restarts the countdown, and ResPlayer reactivates it and replays the optional particle system.
 */
using UnityEngine;

public class ParticleSystemActive : MonoBehaviour
{
    public ParticleSystem ps ;
    public float _time = 5f;
    float tempTime = 0;
    void Start()
    {

    }

    void Update()
    {
        tempTime += Time.deltaTime;
        if (tempTime > _time)
        {
            gameObject.SetActive(false);
        }
    }
    void OnEnable()
    {
        tempTime = 0;
    }

    public void ResPlayer()
    {
        gameObject.SetActive(true);
        tempTime = 0;
        if (ps != null)
                ps.Play();
    }

    public float time
    {
        get { return _time; }
        set { _time = value; }

    }

}
