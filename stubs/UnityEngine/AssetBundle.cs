// Part of the stand-in for the Unity engine: an asset bundle, read from a zip archive whose entries are the assets by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {

public class AssetBundle : Object {
    readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
    Object m_MainAsset;

    public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) {
        AssetBundle bundle = new AssetBundle();
        using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read)) {
            foreach (ZipArchiveEntry e in zip.Entries) {
                if (e.FullName.EndsWith("/")) continue;
                MemoryStream ms = new MemoryStream();
                using (Stream s = e.Open()) s.CopyTo(ms);
                string key = Path.ChangeExtension(e.FullName, null);
                // The bundle takes the name of its first asset, its main asset.
                if (bundle.name == null) bundle.name = key;
                bundle.entries[key] = ms.ToArray();
            }
        }
        return new AssetBundleCreateRequest(bundle);
    }

    public Object mainAsset {
        get {
            if (m_MainAsset == null && !m_Destroyed) m_MainAsset = Placeholders.Prefab(name);
            return m_MainAsset;
        }
    }

    // The scripts load only the tables, as TextAssets.
    public Object Load(string name, Type type) {
        if (m_Destroyed || !entries.TryGetValue(name, out byte[] data)) return null;
        return new TextAsset { name = Path.GetFileNameWithoutExtension(name), m_Bytes = data };
    }

    public void Unload(bool unloadAllLoadedObjects) {
        entries.Clear();
        if (unloadAllLoadedObjects && m_MainAsset != null) m_MainAsset.m_Destroyed = true;
        m_Destroyed = true;
    }
}
}
