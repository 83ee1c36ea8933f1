/*
 * Wires the main menu's start and help buttons to one click handler, and on Android turns the back
 * key into a quit prompt. The start handler picks where to go from global flags and network
 * reachability. It goes to the game scene when review status, the chosen verification flag or the
 * debug switch allows it. Otherwise it goes to the verification scene, or shows a notice when
 * offline. Help only reveals the about panel held by the menu manager. Prompts use a message box
 * component that is added to this object when a prompt is needed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class MainMenuInput : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // GameObject.Find returns null when no active object has this name, and GetComponent would
        // then throw. Each lambda passes its own object to OnClick, which switches on the object's
        // name, so these names must match its case labels.
        GameObject btnObj1 = GameObject.Find("Button_Start");
        Button button1 = btnObj1.GetComponent<Button>();
        button1.onClick.AddListener(() => { OnClick(btnObj1); });

        GameObject btnObj2 = GameObject.Find("Button_Help");
        Button button2 = btnObj2.GetComponent<Button>();

        button2.onClick.AddListener(() => { OnClick(btnObj2); });

    }

    /// <summary>
    /// Closes the open message box before acting. Index 1 loads the game scene and index 2 loads
    /// the verification scene. Indexes 0 and 3 only close the box, which is what the offline
    /// notice's button relies on.
    /// </summary>
    void OnMessageButton(int index)
    {
        GUIMessageBoxManager.Instance.Close();
        switch (index)
        {
            case 0:
                //按钮1
                break;
            case 1:
                StartCoroutine(SceneMgr.Instance.ChangeScene("SceneGame", true));// 从当前场景跳转到指定的场景
                break;
            case 2:
                StartCoroutine(SceneMgr.Instance.ChangeScene("SceneVerification", false));// 从当前场景跳转到指定的场景
                break;
            case 3:
                //按钮3
                break;
        }
    }

    private void exit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Only on Android, Escape is the back key. It opens a confirm box: the first callback quits
    /// through exit, and the second only closes the box.
    /// </summary>
    public void OnGUI()
    {
        //KeyCode.Escape是手机上的返回键
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // The message box component is added to this object, once, just before its
                // Instance is used.
                if (gameObject.GetComponent<GUIMessageBoxManager>() == null)
                {
                    gameObject.AddComponent<GUIMessageBoxManager>();
                }

                GUIMessageBoxManager.Instance.Show(new Vector2(0f, 0f), new Vector2(800f, 300f), "是否退出"+AppConst.AppName_CN+"?",
                    () =>
                    {
                        exit();
                    }, () =>
                     {
                         GUIMessageBoxManager.Instance.Close();
                     }, 2);
            }
        }
    }

    public void OnClick(GameObject sender)
    {
        //根据按钮名称判断点击事件
        switch (sender.name)
        {
            case "Button_Start":
                // In review status, verification and network checks are skipped and the game loads
                // at once.
                if (GlobalManager.isIOSReviewStatus)
                {
                    StartCoroutine(SceneMgr.Instance.ChangeScene("SceneGame", true));// 从当前场景跳转到指定的场景
                    return;
                }

                // UseLocalResult chooses which flag decides: the local VerifyFlag, or
                // getUserActive. DEBUG_VERIFICATION overrides both and allows the game.
                bool OpenState = false;
                if (GlobalManager.UseLocalResult)
                {
                    OpenState = GlobalManager.VerifyFlag;
                }
                else
                {
                    OpenState = GlobalManager.getUserActive;
                }

                if (OpenState|| AppConst.DEBUG_VERIFICATION)
                {
                    // Unity's reachability has three values, and once allowed, each of them loads
                    // the game scene; only the log messages differ.
                    if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                    {
                        // 局域网可通
                        StartCoroutine(SceneMgr.Instance.ChangeScene("SceneGame", true));// 从当前场景跳转到指定的场景
                    }
                    else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                    {
                        // 移动网通
                        Debug.Log("Network is reachable via carrier data network 网络通过运营商数据网络是可达的");
                        StartCoroutine(SceneMgr.Instance.ChangeScene("SceneGame", true));// 从当前场景跳转到指定的场景
                    }
                    else if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        // 未链接
                        Debug.Log("Network is not reachable 网络不可达");
                        StartCoroutine(SceneMgr.Instance.ChangeScene("SceneGame", true));// 从当前场景跳转到指定的场景
                    }
                }
                else
                {
                    // 如果判断开关没有开启时候，提示网络可用情况
                    if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                    {
                        // 局域网可通
                        StartCoroutine(SceneMgr.Instance.ChangeScene("SceneVerification", false));// 从当前场景跳转到指定的场景
                    }
                    else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                    {
                        // 移动网通
                        StartCoroutine(SceneMgr.Instance.ChangeScene("SceneVerification", false));// 从当前场景跳转到指定的场景
                    }
                    else if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        // 未链接
                        gameObject.AddComponent<GUIMessageBoxManager>();

                        // With no network, the user stays on the menu. The notice's single
                        // callback calls OnMessageButton(0), which only closes it.
                        GUIMessageBoxManager.Instance.Show(new Vector2(0f, 0f), new Vector2(1000f, 300f), "当前网络不可用,应用程序需要联网进行验证",
                            () =>
                            {
                                OnMessageButton(0);
                            }, 1);
                    }
                }
                break;
            case "Button_Help":
                // Clicking while the panel is already shown changes nothing but the log.
                if (!MainMenuManager.Instance.AboutInfoGO.activeSelf)
                {
                    MainMenuManager.Instance.AboutInfoGO.SetActive(true);
                }
                Debug.Log("Button_Help OnClick()");
                break;
        }
    }
}
