/// <summary>
/// Turns a Unix time in seconds into a local date and time.
/// </summary>
public static class TimerUtils
{
    public static System.DateTime backtime(long time)
    {
        return System.DateTimeOffset.FromUnixTimeSeconds(time).LocalDateTime;
    }
}
