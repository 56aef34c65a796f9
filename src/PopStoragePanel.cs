using UnityEngine;

public class PopStoragePanel : MonoBehaviour
{
    // Storage filter last chosen in StoragePanel: 0 all, 1 parts, 2 equipments, 3 props, 4 gems.
    public int sltclassfiy;
}
