/// <summary>
/// Language choice of the first start, kept in the user setting; none means not chosen yet.
/// </summary>
public class UISelectLanguageMgr
{
    public bool IsSelect()
    {
        return Engine.Setting.langulage != UserSetting.Langulage.none;
    }

    public void Select(UserSetting.Langulage langulage)
    {
        Engine.Setting.langulage = langulage;
        Engine.SaveUserSetting();
    }
}
