// Part of the stand-in for the Unity engine: a text or binary asset.
using System.Text;

namespace UnityEngine {

public class TextAsset : Object {
    internal byte[] m_Bytes = new byte[0];

    public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
}
}
