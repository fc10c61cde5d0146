/*
 * Gives each MonoBehaviour type T one scene instance, found on first use. Reading Instance
 * searches the scene, caches the single object of type T, and throws if there are none or several.
 * OnDestroy clears the cache when that object goes away.
 */
using UnityEngine;
using System;

public class Singleton<T> : MonoBehaviour
    where T : MonoBehaviour
{
    /// <summary>
    /// These statics exist once per closed type T, so each singleton type has its own lock, cache
    /// and flag.
    /// </summary>
    static object _lock = new object();
    private static T _instance;
    static bool applicationIsQuitting = false;

    public static T Instance
    {
        get
            {
                // Lookups return null instead of searching while applicationIsQuitting is set.
                if (applicationIsQuitting)
                {
                    return null;
                }

                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = (T)FindObjectOfType(typeof(T));
                        // The count check runs after caching, so after this throw _instance stays
                        // set and later reads return it without checking.
                        if (FindObjectsOfType(typeof(T)).Length > 1)
                        {
                            throw new Exception(FindObjectsOfType(typeof(T)).Length 
                                + " sigltons of type: " + typeof(T) +
                                " were found in this scene please make sure there is exactaly one");
                        }
                        if (_instance == null)
                        {
                            throw new Exception("No Siglton of type: " + typeof(T) +
                                " were found in this scene please add one");
                        }
                        
                    }
                    return _instance;
                }
            }
    }

    public void OnDestroy()
    {
        // Only the cached instance is dropped, so a later lookup finds the one in the new scene.
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
