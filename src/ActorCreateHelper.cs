/*
 * A coroutine that loads a card model: from Resources if possible, else from an asset bundle file
 * under the local data path. It instantiates the model and passes it to the callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ActorCreateHelper
{
	private static HashSet<string> loadRefCount = new HashSet<string>();

	public delegate void delegateLoadFinish(GameObject go);

	public static System.Collections.IEnumerator LoadActorModel(string res, delegateLoadFinish onLoadFinish)
	{
		string full_path = "Cards/" + res;
		GameObject resObject = Resources.Load<GameObject> (full_path);
		if(resObject != null)
		{
			onLoadFinish(UnityEngine.Object.Instantiate(resObject) as GameObject);
			yield break;
		}

		// loadRefCount serialises bundle loads per resource name. A second request for the same
		// name waits frame by frame until the first request removes the name.
		while(loadRefCount.Contains(res))
		{
			yield return null;
		}

		loadRefCount.Add(res);

		Debug.Log(Engine.local_datapath + full_path + ".unity3d");
		AssetBundleCreateRequest crcLocalBundle = null;
		try
		{
			crcLocalBundle = AssetBundle.CreateFromMemory (File.ReadAllBytes(Engine.local_datapath + full_path + ".unity3d"));
		}
		catch(Exception e)
		{
			// If the file read throws, the error is logged and onLoadFinish is never called. The
			// name is still released so later requests are not blocked.
			Debug.LogError(e.Message);
			loadRefCount.Remove(res);
			yield break;
		}


		yield return crcLocalBundle;

		GameObject cardObject = UnityEngine.Object.Instantiate(crcLocalBundle.assetBundle.mainAsset) as GameObject;
		//unload file from memory
		crcLocalBundle.assetBundle.Unload(false);
		onLoadFinish(cardObject);

		loadRefCount.Remove(res);
	}
}
