/*
 * AppleSDKBase subclass holding two statics: tokenkey is sent as the sid in the server login
 * request, and account_pp receives the reply's accountId.
 */
using UnityEngine;
using LitJson;

public class PPSDKMgr : AppleSDKBase
{
    public static string tokenkey;

    public static string account_pp;
}
