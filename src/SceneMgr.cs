/*
 * Switches scenes by loading the next one additively and then unloading the one recorded in
 * GlobalManager.currentSceneName. ChangeScene is a coroutine that callers start themselves. With
 * needloading it loads the loading scene in place of the target and only records the target in
 * nextSceneName. Without it, it loads the target directly and records it as both current and next.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 管理场景跳转
/// </summary>
public class SceneMgr : UnityAllSceneSingleton<SceneMgr>
{
    private static SceneMgr ins;

    private AsyncOperation _Async;

    public static void Init()
    {
        ins = SceneMgr.Instance;
    }

    public AsyncOperation Async
    {
        get { return _Async; }
        set { _Async = value; }
    }

    /// <summary>
    /// 改变场景
    /// </summary>
    public IEnumerator ChangeScene(string name, bool needloading)
    {
        _Async = null;

        if (needloading)
        {
            Debug.Log("ChangeScene=" + name);
            _Async = SceneManager.LoadSceneAsync("SceneLoading", LoadSceneMode.Additive);
            _Async.allowSceneActivation = false;

            // Unity holds progress at 0.9 while activation is disallowed, so this waits until the
            // scene is loaded but not yet active.
            while (!_Async.isDone && _Async.progress < 0.9f)
            {
                yield return null;
            }

            _Async.allowSceneActivation = true;
            yield return new WaitForEndOfFrame();

            // currentSceneName is not changed on this path, so it still names the scene being
            // left.
            if (GlobalManager.currentSceneName != null)
            {
                UnloadLastScene(GlobalManager.currentSceneName);
            }
            GlobalManager.nextSceneName = name;
        }
        else {
            Debug.Log("no loading ChangeScene=" + name);
            _Async = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
            _Async.allowSceneActivation = false;

            while (!_Async.isDone && _Async.progress < 0.9f)
            {
                Debug.Log("LoadSceneAsync " + name + "  Async.progress=" + _Async.progress);
                yield return null;
            }

            _Async.allowSceneActivation = true;
            yield return new WaitForEndOfFrame();


            if (GlobalManager.currentSceneName != null)
            {
                UnloadLastScene(GlobalManager.currentSceneName);
            }
            GlobalManager.currentSceneName = name;
            GlobalManager.nextSceneName = name;
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// 卸载当前界面
    /// </summary>
    public void UnloadLastScene(string name)
    {
        Debug.Log("UnloadLastScene=" + name);
        // Starts the unload without waiting for it.
        SceneManager.UnloadSceneAsync(name);
    }

}
