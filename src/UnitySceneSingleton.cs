/*
 * Resolves one T on demand: the cached one, else an active T found in the loaded scenes, else a
 * new GameObject named after T with a T added.
 */
using UnityEngine;

/// <summary>
/// 场景单例：取场景中已有的 T，没有则新建一个名为 T 的对象挂上 T
/// </summary>
public class UnitySceneSingleton<T> : MonoBehaviour where T : Component
{
    private static T _Instance;

    public static T Instance
    {
        get
        {
            // Unity's == also treats a destroyed object as null, so the lookup runs again after
            // the instance is destroyed.
            if (_Instance == null)
            {
                _Instance = Object.FindObjectOfType<T>();
                if (_Instance == null)
                {
                    _Instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _Instance;
        }
    }
}
