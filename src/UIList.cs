// Indexes of UIManager.UIList.
public static class UIList
{
    public const int PageGroup = 11;
}
