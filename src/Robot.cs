/// <summary>
/// Named card quality grades, numbered from 0 in the order declared.
/// </summary>
public class Robot
{
    // config_card.quality.
    public enum grade
    {
        C,
        B,
        A,
        S,
        SS,
        SSS,
        F4S,
        F5S,
        FYUSHI,
    }
}
