using System.Collections.Generic;
using UnityEngine;

namespace battle
{
    /// <summary>
    /// Keeps what Resources.Load gave for each path until the battle map is destroyed (Clear).
    /// </summary>
    public static class BattleResourceCache
    {
        static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        /// <summary>
        /// A path cached under another type (skills preload effects as Object) is loaded again
        /// as T and replaces the entry.
        /// </summary>
        public static T LoadResource<T>(string path) where T : Object
        {
            Object cached;
            T res = s_cache.TryGetValue(path, out cached) ? cached as T : null;
            if (res == null)
            {
                res = Resources.Load<T>(path);
                s_cache[path] = res;
            }
            return res;
        }

        public static void Clear()
        {
            s_cache.Clear();
        }
    }
}
