/// <summary>
/// Holds one process-wide static flag, which is false until some code sets it.
/// </summary>
public static class Uibool
{
    public static bool boo;
}
