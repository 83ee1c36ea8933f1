/*
 * Holds app-wide state in static fields and runs startup. Awake records the single instance, keeps
 * the screen awake, sets the frame rate and picks the AR license key from the bundle identifier.
 * Start then resets the image-target map, initialises the scene and resource managers and loads
 * the logo scene. Static helpers format byte counts and read a remote file's size with an HTTP
 * HEAD request. Per-module download completion is kept in PlayerPrefs, and a scan of scene meshes
 * totals vertices and triangles into static counters.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using EasyAR;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalManager : MonoBehaviour
{
    public static string currentSceneName = null;
    public static string nextSceneName = null;
    /// <summary>
    /// Start replaces this with a fresh empty map, so anything added before Start runs is dropped.
    /// </summary>
    public static Dictionary<string, GameObject> ImageTargetsDic = new Dictionary<string, GameObject>();
    public float f_UpdataInterval = 0.5f;

    /// <summary>
    /// Set in Awake; Instance returns null before that.
    /// </summary>
    private static GlobalManager _Instance;
    private float f_LastInterval;
    private int i_Frame;
    private float f_FPS;
    public static int verts;
    public static int tris;

    private static bool _verifyFlag;
    private static bool _verifyErrorFlag;
    #region EasyARKey

    public static string EasyARKey;
    #endregion

    #region auditFlag

    public static string auditFlag;
    #endregion

    #region iosVerdorid【设备唯一标识码】

    public static string iosVerdorid;
    #endregion

    #region ipv6UseLocalResouses【IPv6网络环境下是否使用本地资源】

    public static bool ipv6UseLocalResouses;
    #endregion

    #region getUserActive【是否已经统计了用户激活】

    public static bool getUserActive;
    #endregion

    #region newVersionUpdate【是否需要强制更新】

    public static bool newVersionUpdate;
    #endregion
    #region isIOSReviewStatus【是否是苹果审核状态】
    public static bool isIOSReviewStatus;
    #endregion

    public static GlobalManager Instance
    {
        get { return _Instance; }
    }

    public static bool VerifyFlag
    {
        get { return GlobalManager._verifyFlag; }
        set { GlobalManager._verifyFlag = value; }
    }

    /// <summary>
    /// UseLocalResult reads and writes _verifyErrorFlag, and Start sets it to false.
    /// </summary>
    public static bool UseLocalResult
    {
        get { return GlobalManager._verifyErrorFlag; }
        set { GlobalManager._verifyErrorFlag = value; }
    }

    private void Awake()
    {
        GlobalManager._Instance = this;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = AppConst.GameFrameRate;
        // The bundle identifier picks the AR license key. An identifier not listed here leaves
        // EasyARKey as it was.
        if (Application.identifier == "com.renbevia.arglobe") //agloble android
        {
            GlobalManager.EasyARKey = "YOUR_EASYAR_KEY_1";
        }
        else if (Application.identifier == "com.weltato.arglobe") //测试 and
        {
            GlobalManager.EasyARKey = "YOUR_EASYAR_KEY_2";
        }
        else if (Application.identifier == "com.renbevia.arglobe.galtevik")
        {
            GlobalManager.EasyARKey = "YOUR_EASYAR_KEY_3";
        }
        else if (Application.identifier == "com.weltato.arglobe.boom")
        {
            GlobalManager.EasyARKey = "YOUR_EASYAR_KEY_4";
        }
        else if (Application.identifier == "com.seltelor.arglobe.deli")
        {
            GlobalManager.EasyARKey = "YOUR_EASYAR_KEY_5";
        }
    }

    // Use this for initialization
    void Start()
    {
        ImageTargetsDic = new Dictionary<string, GameObject>();
        // SceneMgr.Init is called before SceneMgr.Instance is read two lines below.
        SceneMgr.Init();
        ResourcesManager.Init();
        UseLocalResult = false;
        StartCoroutine(SceneMgr.Instance.ChangeScene("SceneLogo", false));
        // The device identifier is stored on every platform, not only iOS.
        GlobalManager.iosVerdorid = SystemInfo.deviceUniqueIdentifier;
        this.f_LastInterval = Time.realtimeSinceStartup;
        this.i_Frame = 0;
    }

    public static string SizeConvert(long byteNum)
    {
        string sizeChar = "Mb";
        // Values under 0.01 Mb fall through to Kb, then to Bytes. For example, 5,000 bytes gives
        // about 0.0048 Mb, so it becomes 4.88Kb.
        double endNum = byteNum/1024.0/1024.0;
        if (endNum < 0.01f)
        {
            sizeChar = "Kb";
            endNum = byteNum/1024.0;
            if (endNum < 0.01f)
            {
                sizeChar = "Bytes";
                endNum = byteNum;
            }
        }
        // F2 keeps two decimals. For 0 bytes both checks pass, giving 0.00Bytes.
        return endNum.ToString("F2") + sizeChar;
    }

    public static long GetRemoteHTTPFileSize(string sURL)
    {
        // Sends a blocking HEAD request and returns the Content-Length value. Any exception gives
        // 0, and a response without a length gives -1.
        long length = 0;
        try
        {
            var req = (HttpWebRequest) WebRequest.Create(sURL);
            req.Method = "HEAD";
            var resp = (HttpWebResponse) req.GetResponse();
            length = resp.ContentLength;
            resp.Close();
        }
        catch
        {
            length = 0;
        }
        return length;
    }

    public void SaveFinishState(string mode_name)
    {
        // Completion is stored per module and per channel as the value 1. IsDownloadedAllResource
        // reads the same key with 0 as its default, so any other stored value counts as not
        // downloaded.
        PlayerPrefs.SetInt(mode_name + AppConst.Channel, 1);
    }

    public bool IsDownloadedAllResource(string mode_name)
    {
        if (PlayerPrefs.GetInt(mode_name + AppConst.Channel, 0) == 1)
        {
            return true;
        }
        return false;
    }

    #region GetObjectStats【渲染面数】
    private void GetObjectStats()
    {
        // The totals are reset, then summed over every active GameObject in the loaded scenes.
        verts = 0;
        tris = 0;
        GameObject[] allObjects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach (GameObject obj in allObjects)
        {
            GetObjectStats(obj);
        }
    }

    private void GetObjectStats(GameObject obj)
    {
        Component[] filters = obj.GetComponents<MeshFilter>();
        foreach (MeshFilter f in filters)
        {
            // Triangle indices can only be read from readable meshes, so unreadable ones add
            // vertices but no triangles. Every three indices form one triangle.
            if (f.sharedMesh.isReadable)
            {
                tris += f.sharedMesh.triangles.Length / 3;
            }
            verts += f.sharedMesh.vertexCount;
        }
    }
    #endregion

    void Update()
    {
    }
}
