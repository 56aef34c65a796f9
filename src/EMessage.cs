/// <summary>
/// Keys of MessageCenter.
/// </summary>
public enum EMessage
{
    Apple_Login,
    Apple_Login_In_Result,
    Apple_Login_Success,
    Apple_Pay_Result,
}
