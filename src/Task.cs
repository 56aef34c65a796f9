/// <summary>
/// A task row; config_task extends it with the rewards. needNum holds the counts the task asks
/// for, showType the list it is in: 0-4 the task panel's tabs, 10-11 the welfare tiers, the
/// share panel's own lists (showType_enum) and 12 the holiday event's score rewards.
/// </summary>
public class Task
{
    public enum showType_enum
    {
        BeforeActive = 6,
        AppStore,
    }

    public int id;
    public string name;
    public int[] needNum;
    public int showType;
}
