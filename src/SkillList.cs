/// <summary>
/// One turn's entry of the SkillListAI argument: skill slot indexes (GameMap.SKILL_INDEX) tried
/// in order for attacks and for counterattacks.
/// </summary>
public class SkillList
{
    public int[] attackskill;
    public int[] counterskill;
}
