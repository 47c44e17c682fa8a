/*
 * Gives each subclass T one shared instance, found in the scene on first access or else created on
 * a new GameObject; the cached reference is cleared on quit.
 */
using UnityEngine;
using Utilities;

/// <summary>
/// Generic MonoBehaviour singleton.  Provides access to the singleton via its static property 'instance'.
/// </summary>
public abstract class MonoSingleton<T> : EMonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;
    public static bool hasInstance = false;
    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
            }

            if (_instance == null)
            {
                // Fallback when no scene object exists: a new GameObject named after the type
                // carries the component.
                _instance = new GameObject("Temp Instance of " + typeof(T).ToString(), typeof(T)).GetComponent<T>();
            }

            // Set on every read and never reset here, not even on quit.
            hasInstance = true;

            return _instance;
        }
    }

    void OnApplicationQuit()
    {
        _instance = null;
    }
}
