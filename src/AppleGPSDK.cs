/*
 * Empty AppleSDKBase subclass; AppleSDKMgr checks for this type to choose its verification
 * request.
 */
using UnityEngine;

public class AppleGPSDK : AppleSDKBase
{
}
