/*
 * After three seconds, logs the persistent data path and switches to the main menu through the
 * loading scene.
 */
using UnityEngine;

public class SceneLogo : MonoBehaviour
{

    void Start()
    {
        Invoke("Leave", 3f);
    }

    void Leave()
    {
        Debug.Log("Application.persistentDataPath=" + Application.persistentDataPath);
        StartCoroutine(SceneMgr.Instance.ChangeScene("SceneMainMenu", true));
    }

    void Update()
    {

    }
}
