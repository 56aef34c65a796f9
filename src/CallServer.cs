using UnityEngine;

/// <summary>
/// One row of the login screen's server list; a click selects its server and closes the list.
/// </summary>
public class CallServer : MonoBehaviour
{
    public UILabel servername;
    public int index;

    public void ServerShow(string name)
    {
        servername.text = name;
    }

    public void OnClick()
    {
        Login.Instance.selectedIndex = index;
        Login.Instance.Destroyserobj();
        Login.Instance.spritebk.SetActive(false);
    }
}
