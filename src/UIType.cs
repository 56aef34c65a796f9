// Indexes of UIManager.UIList.
public enum UIType
{
    UITASK = 4,
    TOPUP = 5,
    PopBuyPanel = 6,
    /// <summary>
    /// Index 7 has no name here; the values need not run without gaps.
    /// </summary>
    PopVFightChoiceDifficultyPanel = 8,
    TYPE_LOGIN = 37,
}
