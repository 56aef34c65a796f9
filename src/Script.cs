using UnityEngine;

/// <summary>
/// Plays one battle script (a config_script row) in GameMapFB. When its condition comes up it
/// shows its lines one after another in UIPanelDialog; a line "alias|text" is said by the battler
/// with that alias, and a click on the dialog goes on to the next line. A script plays once.
/// </summary>
public class Script
{
    config_script _data;
    int _line = -1;
    bool _next;

    public Script(int scriptId)
    {
        _data = DataSet.GetScript(scriptId);
    }

    public bool Trigger(config_script.ConditionType condition)
    {
        if (_line >= 0 || _data.condition != condition)
        {
            return false;
        }
        _line = 0;
        _next = true;
        UIEventListener.Get(UIPanelDialog.Instance.gameObject).onClick = OnClickDialog;
        return true;
    }

    void OnClickDialog(GameObject go)
    {
        _next = true;
    }

    /// <summary>
    /// Returns true once the last line has been clicked away.
    /// </summary>
    public bool Update()
    {
        if (!_next)
        {
            return false;
        }
        _next = false;
        if (_line >= _data.lines.Length)
        {
            UIPanelDialog.Instance.Hide();
            return true;
        }
        string[] line = _data.lines[_line++].Split('|');
        UIPanelDialog.Instance.Show();
        UIPanelDialog.Instance.Init(GameMap.Instance.FindBattlerByAlias(line[0]), line[1]);
        return false;
    }
}
