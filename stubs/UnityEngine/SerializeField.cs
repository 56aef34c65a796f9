// Part of the stand-in for the Unity engine: marks a private field that Unity serializes.
using System;

namespace UnityEngine {

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }
}
