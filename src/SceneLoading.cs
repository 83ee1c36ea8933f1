/*
 * Drives the loading screen. Start resets the static progress counters, removes leftover update
 * objects and starts a ResourcesManager coroutine chosen by network reachability. Other code then
 * moves loadingstate along and fills the static counters, and Update reads them each frame to draw
 * the bar, tip text and size or unpack lines. Downloading fills the first 80% of the bar and
 * loading fills the last 20%.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class SceneLoading : SceneBase
{
    private AsyncOperation _Async;
    public GameObject loadingBar;
    public GameObject loadingLight;
    public GameObject progress;
    public GameObject loadingTip;
    public GameObject size_progress;
    public GameObject zip_progress;
    private Image loadingBarImg;
    private Image loadingLightImg;
    private Text progressText;
    private Text size_progressText;
    private Text zip_progressText;
    private Text loadingTipText;

    /// <summary>
    /// These are static so other code can report progress without a reference to this scene. Start
    /// zeroes the count fields but not the two byte totals.
    /// </summary>
    public static long finishDownloadSize = 0;
    public static long totalDownloadSize = 0;
    public static int finishDownloadCount = 0;
    public static int totalDownloadCount = 0;
    public static int finishUnCompressCount = 0;
    public static int totalUnCompressCount = 0;
    public static int finishLoadCount = 0;
    public static int totalLoadCount = 0;

    /// <summary>
    /// Selects which Update branch draws. This class only reads it, so the phase changes when other
    /// code assigns it.
    /// </summary>
    public static LoadingState loadingstate = LoadingState.checkupdate;

    public AsyncOperation Async
    {
        get { return _Async; }
        set { _Async = value; }
    }


    void Start()
    {
		finishDownloadCount = 0;
		totalDownloadCount = 0;
		finishUnCompressCount = 0;
		totalUnCompressCount = 0;
		finishLoadCount = 0;
		totalLoadCount = 0;
        // Removes any existing objects with these names before a new update check starts.
        // OnDestroy does the same when the scene goes away.
        DestroyImmediate(GameObject.Find("UpdateWorker"));
        DestroyImmediate(GameObject.Find("AssetBundleManager"));
        size_progress.SetActive(false);
        zip_progress.SetActive(false);

        loadingBarImg = loadingBar.GetComponent<Image>();
        loadingLightImg = loadingLight.GetComponent<Image>();
        progressText = progress.GetComponent<Text>();
        size_progressText = size_progress.GetComponent<Text>();
        zip_progressText = zip_progress.GetComponent<Text>();
        loadingTipText = loadingTip.GetComponent<Text>();
        loadingBarImg.fillAmount = 0;

        // Either kind of reachable network runs the update check, while no network goes straight
        // to the no-update path.
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            Debug.Log("Network is reachable via WiFi or cable 网络通过WiFi或有线网络是可达的");
            StartCoroutine(ResourcesManager.Instance.CheckUpdateResource());
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            Debug.Log("Network is reachable via carrier data network 网络通过运营商数据网络是可达的");
            StartCoroutine(ResourcesManager.Instance.CheckUpdateResource());
        }
        else if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Network is not reachable 网络不可达");
            StartCoroutine(ResourcesManager.Instance.OnNoUpdate());
        }
    }

    void OnDestroy()
    {
        DestroyImmediate(GameObject.Find("UpdateWorker"));
        DestroyImmediate(GameObject.Find("AssetBundleManager"));
    }

    /// <summary>
    /// Overwrites the finished count rather than adding to it, so callers pass the running total.
    /// </summary>
    public static void FinishCountListener(int count)
    {
        finishDownloadCount = count;
        Debug.Log("完成进度： " + finishDownloadCount + "/" + totalDownloadCount);
    }

    /// <summary>
    /// Picks the largest unit whose value is at least 0.01. For example, 5,242,880 bytes gives
    /// 5.00Mb, while 5000 bytes is 0.0048 Mb, so it shows 4.88Kb. 5 bytes gives 5.00Bytes.
    /// </summary>
    private string SizeConvert(long byteNum)
    {
        string unit = "Mb";
        double result = (double)byteNum / 1024f / 1024f;
        if (result < 0.01f)
        {
            unit = "Kb";
            result = (double)byteNum / 1024;
            if (result < 0.01f)
            {
                unit = "Bytes";
                result = byteNum;
            }
        }
        return result.ToString("F2") + unit;
    }

    void Update()
    {
        #region 资源检测
        if (loadingstate == LoadingState.checkupdate)
        {
            loadingTipText.text = "正在检测资源版本.";
        }
        #endregion
        #region 资源下载
        else if (loadingstate == LoadingState.downloading)
        {
            // Recomputed from zero each frame by summing the per-item byte counts in
            // ResourcesManager.
            finishDownloadSize = 0;
            foreach (KeyValuePair<string, long> item in ResourcesManager.Instance.wwwDownloadedSizeDic)
            {
                finishDownloadSize += item.Value;
            }
            loadingTipText.text = "正在下载资源,请稍候.";
            size_progress.SetActive(false);
            // With a byte total known, the bar tracks bytes; otherwise it tracks file counts.
            // Either way download fills at most 0.8, so 40 of 100 MB gives 0.32.
            if (totalDownloadSize > 0)
            {
                size_progress.SetActive(true);
                size_progressText.text = "已下载 " + SizeConvert(finishDownloadSize) + " / 共 " + SizeConvert(totalDownloadSize);
                loadingBarImg.fillAmount = finishDownloadSize * 0.8f / totalDownloadSize;
            }
            else {
                size_progress.SetActive(true);
                size_progressText.text = "已下载 " + finishDownloadCount + " 个 / 共 " + totalDownloadCount + " 个";
                loadingBarImg.fillAmount = finishDownloadCount * 0.8f / totalDownloadCount;
            }

            zip_progress.SetActive(false);
            // Unpack progress is shown within the downloading state whenever a total to unpack is
            // set, and the tip text changes to match.
            if (totalUnCompressCount > 0)
            {
                loadingTipText.text = "正在解压资源,请稍候.";
                zip_progress.SetActive(true);
                zip_progressText.text = "已解压 " + finishUnCompressCount + " 个 / 共 " + totalUnCompressCount + " 个";
            }
        }
        #endregion
        #region 加载内容
        else if (loadingstate == LoadingState.loadgame)
        {
            size_progress.SetActive(false);
            zip_progress.SetActive(false);
            if (totalLoadCount > 0)
            {
                // Loading fills the remaining 20%: 3 of 6 items gives 0.8 + 0.1 = 0.9.
                loadingBarImg.fillAmount = 0.8f + finishLoadCount * 0.2f / totalLoadCount;
            }
            loadingTipText.text = "正在创建AR世界,马上开始.";
        }
        #endregion
        // The cast truncates, so 0.999 shows 99%. The glow image's alpha then follows the same
        // fill amount.
        progressText.text = (int)(loadingBarImg.fillAmount * 100) + "%";

        loadingLightImg.color = new Color(loadingLightImg.color.r, loadingLightImg.color.g, loadingLightImg.color.b, loadingBarImg.fillAmount);
    }

    public enum LoadingState
    {
        checkupdate, //检测资源
        downloading,//正在下载
        unCompress,//解压资源
        loadgame,//加载
    };
}
