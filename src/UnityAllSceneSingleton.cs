/*
 * Instance returns UnitySceneSingleton<T>.Instance and marks its GameObject DontDestroyOnLoad on
 * every read, so that object survives scene loads.
 */
using UnityEngine;

/// <summary>
/// 全局单例：同 UnitySceneSingleton，但切换场景时不销毁
/// </summary>
public class UnityAllSceneSingleton<T> : MonoBehaviour where T : Component
{
    public static T Instance
    {
        get
        {
            T instance = UnitySceneSingleton<T>.Instance;
            DontDestroyOnLoad(instance.gameObject);
            return instance;
        }
    }
}
