// Indexes of UIManager.UIList.
public enum UIType
{
    TYPE_LOGIN = 37,
    UITASK = 38,
    TOPUP = 39,
    PopBuyPanel = 40,
    PopVFightChoiceDifficultyPanel = 41,
}
