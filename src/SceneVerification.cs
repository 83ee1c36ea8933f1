/*
 * Verifies a scanned activation code with a server before allowing entry to the game. Start shows
 * a warning box when there is no network, and both of its buttons return to the main menu.
 * connetServer checks the code's prefix, sends the device and location details, and acts on the
 * numeric _no in the JSON reply. Rejections offer a rescan, while acceptances save a per-channel
 * verified flag and enter the game after two seconds. scanFlag keeps one check running at a time.
 */
using UnityEngine;
using System.Collections;
using GUIMessageBox;
using LitJson;

public class SceneVerification : MonoBehaviour
{
    private static SceneVerification _Instance;
    public static SceneVerification Instance
    {
        get
        {
            return _Instance;
        }
    }
    /// <summary>
    /// Set while a code is being checked so repeat calls return at once. The rescan button,
    /// IntoGame and the Android back key clear it.
    /// </summary>
    private bool scanFlag;

    void Awake()
    {
        _Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            Debug.Log("Network is reachable via WiFi or cable 网络通过WiFi或有线网络是可达的");
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            Debug.Log("Network is reachable via carrier data network 网络通过运营商数据网络是可达的");
        }
        else if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Network is not reachable 网络不可达");
            // The message box component is added to this object before its Instance is used.
            this.gameObject.AddComponent<GUIMessageBoxManager>();
            GUIMessageBoxManager.Instance.Show(new Vector2(0, 0), new Vector2(1000f, 300), "当前网络不可用,应用程序需要联网进行验证", () => OnMessageButton1(), () => OnMessageButton2(), GUIMessageBoxManager.TypeMessageBox.TMB_TITLE_AND_TWIN_BUTTONS);
        }
    }


    /// <summary>
    /// Started as a coroutine with the scanned text. The part before the first '-' must equal
    /// AppConst.ActivatePackageType, or a rescan prompt is shown instead.
    /// </summary>
    public IEnumerator connetServer(string s)
    {
        if (scanFlag) yield break;
        scanFlag = true;

        if (!string.IsNullOrEmpty(s))
        {
            string[] code_type = s.Split('-');
            if (code_type[0] == AppConst.ActivatePackageType)
            {
                string long_url = string.Empty;

                // The query carries the device's unique id, the whole scanned string as sn, the
                // product and channel, and the country, province and city from BaiduIPLocation.
                long_url = AppConst.testScanPath + SystemInfo.deviceUniqueIdentifier +
                    "&sn=" + s + "&product=" + AppConst.ProductType +
                    "&channel=" + AppConst.Channel +
                    "&country=" + BaiduIPLocation._instance.getCountry + "&province=" + BaiduIPLocation._instance.getProvince + "&city=" + BaiduIPLocation._instance.getCity;

                WWW getData = new WWW(long_url);
                yield return getData;

                if (getData.isDone)
                {
                    string JSONresult = getData.text;
                    Debug.Log("getData.text=" + JSONresult);

                    // A non-empty error is only logged.
                    if (string.IsNullOrEmpty(getData.error))
                    {
                        #region	

                        // The reply must be JSON with an _no field. 4008, 4004 and 4002 each show
                        // a box with a rescan button, while 4006 and 1000 both accept the code.
                        JsonData getDataTemp = JsonMapper.ToObject(JSONresult);
                        int _no = int.Parse(getDataTemp["_no"].ToString());

                        if (_no == 4008)
                        {
                            Debug.Log("验证失败，产品产品类型有误 ");
                            this.gameObject.AddComponent<GUIMessageBoxManager>();
                            GUIMessageBoxManager.Instance.Show(new Vector2(0, 0), new Vector2(1000f, 300), "验证失败，产品产品类型有误", () => OnButtonRescan());
                        }

                        if (_no == 4004)
                        {
                            Debug.Log("验证失败，超出验证次数 ");
                            this.gameObject.AddComponent<GUIMessageBoxManager>();
                            GUIMessageBoxManager.Instance.Show(new Vector2(0, 0), new Vector2(1000f, 300), "二维码超出验证次数上限\n请更换新的二维码", () => OnButtonRescan());
                        }
                        if (_no == 4002)
                        {
                            Debug.Log("验证失败，序列号不合法 ");
                            this.gameObject.AddComponent<GUIMessageBoxManager>();
                            GUIMessageBoxManager.Instance.Show(new Vector2(0, 0), new Vector2(1000f, 300), "这个二维码无效", () => OnButtonRescan());
                        }
                        if (_no == 4006)
                        {
                            Debug.Log("已验证 ");
                            // _count is read only on acceptance and shown as the number of further
                            // devices that can still be activated.
                            int validatyCount = int.Parse(getDataTemp["_count"].ToString());//验证次数
                            GlobalManager.getUserActive = true;
                            GlobalManager.VerifyFlag = true;
                            // Saves the flag as 1 under "VerifyFlag" followed by the channel, so
                            // each channel keeps its own record.
                            PlayerPrefs.SetInt("VerifyFlag" + AppConst.Channel, GlobalManager.VerifyFlag ? 1 : 0);

                            this.gameObject.AddComponent<GUIMessageBoxManager>();
                            GUIMessageBoxManager.Instance.Show(new Vector2(0, 0), new Vector2(1000f, 300), "欢迎您回来,准备进入AR世界!\n还可以激活" + validatyCount + "个设备", GUIMessageBoxManager.TypeMessageBox.TMB_TITLE);

                            // IntoGame runs two seconds later, so the welcome box stays visible
                            // until then.
                            Invoke("IntoGame", 2f);
                        }
                        if (_no == 1000)
                        {
                            Debug.Log("验证成功 ");
                            int validatyCount = int.Parse(getDataTemp["_count"].ToString());//验证次数
                            GlobalManager.getUserActive = true;
                            GlobalManager.VerifyFlag = true;
                            PlayerPrefs.SetInt("VerifyFlag" + AppConst.Channel, GlobalManager.VerifyFlag ? 1 : 0);
                            this.gameObject.AddComponent<GUIMessageBoxManager>();
                            GUIMessageBoxManager.Instance.Show(new Vector2(0, 0), new Vector2(1000f, 300), "恭喜您验证成功,准备进入AR世界!\n还可以激活" + validatyCount + "个设备", GUIMessageBoxManager.TypeMessageBox.TMB_TITLE);

                            Invoke("IntoGame", 2f);
                        }
                        #endregion
                    }
                    else
                    {
                        Debug.Log("getData.error=" + getData.error.ToString());
                    }
                }
            }
            else
            {
                this.gameObject.AddComponent<GUIMessageBoxManager>();
                GUIMessageBoxManager.Instance.Show(new Vector2(0, 0), new Vector2(1000f, 300), "请扫描正确的二维码", () => OnButtonRescan());
            }
        }
    }

    //进入游戏
    void IntoGame()
    {
        // Clears the guard and loads the game scene through the loading scene.
        scanFlag = false;
        StartCoroutine(SceneMgr.Instance.ChangeScene("SceneGame", true));
    }

    /// <summary>
    /// Marks the user verified and saves the flag exactly as a server acceptance does, but without
    /// sending any request.
    /// </summary>
    void OnIgnoreVerf()
    {
        GUIMessageBoxManager.Instance.Close();
        GlobalManager.getUserActive = true;
        GlobalManager.VerifyFlag = true;
        PlayerPrefs.SetInt("VerifyFlag" + AppConst.Channel, GlobalManager.VerifyFlag ? 1 : 0);
        Debug.Log("恭喜您验证成功,准备进入AR世界!");

        Invoke("IntoGame", 2f);
    }

    //重新扫描
    void OnButtonRescan()
    {
        // Closing the box and clearing the guard lets the next scan reach the server.
        GUIMessageBoxManager.Instance.Close();
        scanFlag = false;
    }
    /// <summary>
    /// Both warning buttons do the same thing: close the box and go to the main menu without the
    /// loading scene.
    /// </summary>
    void OnMessageButton1()
    {
        GUIMessageBoxManager.Instance.Close();
        StartCoroutine(SceneMgr.Instance.ChangeScene("SceneMainMenu", false));
    }
    void OnMessageButton2()
    {
        GUIMessageBoxManager.Instance.Close();
        StartCoroutine(SceneMgr.Instance.ChangeScene("SceneMainMenu", false));
    }

    // Update is called once per frame
    void Update()
    {
        // On Android, Unity maps the back key to Escape. Pressing it abandons any scan and returns
        // to the main menu.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                scanFlag = false;
                StartCoroutine(SceneMgr.Instance.ChangeScene("SceneMainMenu", false));
            }
        }
    }
}
