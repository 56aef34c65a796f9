/*
 * Empty AppleSDKBase subclass; AppleSDKMgr picks its login verification by this type.
 */
using UnityEngine;

public class Apple51SDKMgr : AppleSDKBase
{
}
