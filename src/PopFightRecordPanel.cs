using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fight log of the real-time arena (UIPanelGroup): one row per GameArenaLog of the local player.
/// </summary>
public class PopFightRecordPanel : MonoBehaviour {
    public UIGrid grid;
    public GameObject son;
    List<GameObject> rows = new List<GameObject>();

    /// <summary>
    /// Rebuilds the rows: date, attacker and defender, and the outcome.
    /// </summary>
    public void CreateRecordList()
    {
        foreach (GameObject row in rows)
        {
            Destroy(row);
        }
        rows.Clear();
        foreach (GameArenaLog log in GamePlayer.LocalPlayer.ArenaMember.logs)
        {
            GameObject row = NGUITools.AddChild(grid.gameObject, son);
            row.transform.Find("Date").GetComponent<UILabel>().text = log.date;
            row.transform.Find("Attacker").GetComponent<UILabel>().text = log.attackerName;
            row.transform.Find("Target").GetComponent<UILabel>().text = log.targetName;
            row.transform.Find("Victory").gameObject.SetActive(log.victory);
            rows.Add(row);
        }
        grid.repositionNow = true;
    }
}
