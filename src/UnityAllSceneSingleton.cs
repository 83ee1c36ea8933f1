using UnityEngine;

/// <summary>
/// 全局单例：同 UnitySceneSingleton，但切换场景时不销毁
/// </summary>
public class UnityAllSceneSingleton<T> : MonoBehaviour where T : Component
{
    private static T _Instance;

    public static T Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = Object.FindObjectOfType<T>();
                if (_Instance == null)
                {
                    _Instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                DontDestroyOnLoad(_Instance.gameObject);
            }
            return _Instance;
        }
    }
}
