// Part of the stand-in for the Unity engine: the request that AssetBundle.CreateFromMemory returns, finished at once.

namespace UnityEngine {

public class AssetBundleCreateRequest : AsyncOperation {
    public AssetBundle assetBundle { get; private set; }

    internal AssetBundleCreateRequest(AssetBundle bundle) {
        assetBundle = bundle;
        Complete();
    }
}
}
