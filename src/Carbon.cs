public class Carbon
{
    // UICarbon.Open's filter on config_activity.in_it.
    public enum CarbonType
    {
        PVE_CARBON = 1,
    }
}
