using UnityEngine;

public class PopRolePanel : MonoBehaviour
{
}
