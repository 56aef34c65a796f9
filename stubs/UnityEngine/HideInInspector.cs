// Part of the stand-in for the Unity engine: field attributes read by the inspector and by serialization.
using System;

namespace UnityEngine {

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }
}
