/*
 * Gives each subclass T one lazily built instance, created with new T() on the first read of
 * instance and returned thereafter.
 */
using UnityEngine;

public abstract class PureSingleton<T> where T : new()
{
    private static T _instance;
    protected PureSingleton() { }
    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = _instance == null ? new T() : default(T);
            }
            return _instance;
        }
    }
}
