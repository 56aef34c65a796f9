/// <summary>
/// Pairs a ConditionType with the string array lines. A new instance starts at MapLoad, the enum's
/// zero value, with lines null.
/// </summary>
public class config_script
{
    public enum ConditionType
    {
        MapLoad,
        SecondStart,
        Win,
        Lost,
    }

    public ConditionType condition;
    public string[] lines;
}
