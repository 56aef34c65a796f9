using UnityEngine;
using System.Collections;

/// <summary>
/// A result star that lights up after its delay, in seconds.
/// </summary>
public class UIStar : MonoBehaviour
{
    public GameObject star;

    public void Show(bool show, int delay)
    {
        star.SetActive(false);
        if (show)
        {
            StartCoroutine(LightUp(delay));
        }
    }

    IEnumerator LightUp(int delay)
    {
        yield return new WaitForSeconds(delay);
        star.SetActive(true);
    }
}
