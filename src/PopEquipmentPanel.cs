using UnityEngine;

public class PopEquipmentPanel : MonoBehaviour
{
}
