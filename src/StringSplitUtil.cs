/*
 * Turns a skill range string into a list of grid positions.
 */
using System.Collections.Generic;

public class StringSplitUtil
{
    // "x,y|x,y" as in config_skill.range.
    public List<battle.Position> StringSplit(string range)
    {
        List<battle.Position> list = new List<battle.Position>();
        // Each part between bars is one "x,y" pair; for example, "1,0|2,0" gives (1,0) and (2,0).
        // A part that is empty, has no comma or is not a number makes the parse throw.
        foreach (string item in range.Split('|'))
        {
            string[] pair = item.Split(',');
            list.Add(new battle.Position(int.Parse(pair[0]), int.Parse(pair[1])));
        }
        return list;
    }
}
