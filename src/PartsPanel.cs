/*
 * Laboratory panel whose only behaviour is showing or hiding its own GameObject.
 */
using UnityEngine;

public class PartsPanel : MonoBehaviour
{
    public void SetAct(bool b)
    {
        this.gameObject.SetActive(b);
    }
}
