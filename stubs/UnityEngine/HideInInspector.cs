// Part of the stand-in for the Unity engine: a field the inspector does not show.
using System;

namespace UnityEngine {

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }
}
