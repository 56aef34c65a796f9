// Indexes of UIManager.UIList.
public enum UIWindowType
{
    UISharePanel = 42,
    UISpaceStation = 43,
}
