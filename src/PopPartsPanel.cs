using UnityEngine;

public class PopPartsPanel : MonoBehaviour
{
}
