/// <summary>
/// A task row; config_task extends it with the rewards. needNum holds the counts the task asks
/// for, showType where the share task is offered (showType_enum).
/// </summary>
public class Task
{
    public enum showType_enum
    {
        BeforeActive,
        AppStore,
    }

    public int id;
    public string name;
    public int[] needNum;
    public int showType;
}
