using UnityEngine;

public class SaleNumSetPanel : MonoBehaviour
{
}
