using UnityEngine;

/// <summary>
/// A screen's rules panel, shown with SetActive(true); a tap on it hides it again.
/// </summary>
public class PopRolePanel : MonoBehaviour
{
    void OnClick()
    {
        gameObject.SetActive(false);
    }
}
