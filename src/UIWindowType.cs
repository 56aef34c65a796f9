// Indexes of UIManager.UIList.
public enum UIWindowType
{
    UISharePanel = 9,
    UISpaceStation = 10,
}
