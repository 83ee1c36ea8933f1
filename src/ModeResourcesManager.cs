/*
 * Downloads every file listed for a module and unpacks the zip archives among them on a background
 * thread. GetModeResource first rebuilds the lists and totals from ResourcesManager. It then
 * starts a coroutine that keeps at most two WWW downloads in flight and re-queues any that fail or
 * stall for 30 seconds. Finished zips reach the worker through a locked queue as in-memory
 * streams, while other files are written straight to the persistent data path. Once the download
 * and unpack counts both reach their totals and no archive failed, the module is marked done and
 * finishDelegateEvent fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using EasyAR;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Random = UnityEngine.Random;

public class ModeResourcesManager : MonoBehaviour
{
    private static readonly object uncompress_lockObj = new object();

    public long finishDownloadSize = 0; //已经下载的大小
    public int finishDownloadCount = 0;
    public int finishUnCompressCount = 0;
    public long totalDownloadSize = 0;
    public int totalDownloadCount = 0; //下载总数量
    public int totalUnCompressCount = 0; //解压总数量
    private string mode_prefab_name;

    private Thread unCompressThread; //解压线程
    /// <summary>
    /// IsUnCompressFinish clears this on the main thread to end the worker loop, and the worker
    /// reads it without a lock.
    /// </summary>
    private bool threadFlag;
    /// <summary>
    /// The worker sets this when an archive throws. It is reset each time a worker starts and is
    /// checked once both counts are done.
    /// </summary>
    private bool unCompressFailed;

    private static int MAX_DOWNLOAD_REQUEST = 2; //同时2个下载请求，实际到最后一般是1个
    /// <summary>
    /// Keys still to be started, in order. Failed or timed-out keys are appended to the end for a
    /// retry.
    /// </summary>
    private List<string> downLoadList = new List<string>();
    /// <summary>
    /// Maps each key to its size text until that file is saved. Entries leave only on success, and
    /// StartDownLoad runs until the map is empty.
    /// </summary>
    private Dictionary<string, string> allWaitingDownloadDic = new Dictionary<string, string>();
    /// <summary>
    /// In-flight downloads, keyed by full URL rather than by list key. Its count caps how many run
    /// at once.
    /// </summary>
    private Dictionary<string, string> downloadingDic = new Dictionary<string, string>();
    public Dictionary<string, long> wwwDownloadedSizeDic = new Dictionary<string, long>(); //每个www下载资源 已经下载的大小
    /// <summary>
    /// Shared by the main thread and the worker, and both sides lock on the queue object itself.
    /// </summary>
    private Queue<ZipFileData> zipDataQueue = new Queue<ZipFileData>();

    public delegate void FinishDelegate();

    public event FinishDelegate finishDelegateEvent;

    private void Start()
    {
    }

    public void BegainDownloadMode(string mode_name)
    {
        // The coroutines belong to this component, so deactivating or destroying its GameObject
        // stops them.
        StartCoroutine(GetModeResource(mode_name));
    }

    //先根据文件后缀判断哪些是zip包，计算出总大小totalDownloadSize

    #region CalculateList

    public void CalculateList(string mode_name)
    {
        // All counters and lists are reset before being refilled, so each module starts from zero.
        // downloadingDic is cleared by GetModeResource instead.
        finishDownloadSize = 0;
        finishDownloadCount = 0;
        finishUnCompressCount = 0;
        totalDownloadSize = 0;
        totalDownloadCount = 0;
        totalUnCompressCount = 0;
        downLoadList.Clear();
        wwwDownloadedSizeDic.Clear();
        allWaitingDownloadDic.Clear();
        List<string> urlList;
        List<string> sizeList;

        // An unknown module leaves every total at zero. Both finish checks then pass at once, and
        // the module is marked done with nothing fetched.
        if (ResourcesManager.Instance.modeDic.TryGetValue(mode_name, out urlList))
        {
            // The size list must be at least as long as the URL list, and each size is a decimal
            // byte count as text. A URL listed twice makes the dictionary Add throw.
            sizeList = ResourcesManager.Instance.modeSizeDic[mode_name];
            for (int i = 0; i < urlList.Count; i++)
            {
                this.downLoadList.Add(urlList[i]);
                this.totalDownloadCount++;
                this.wwwDownloadedSizeDic.Add(urlList[i], 0);
                this.totalDownloadSize += long.Parse(sizeList[i]);
                allWaitingDownloadDic.Add(urlList[i], sizeList[i]);
                // Only names ending in .zip count toward the unpack total. For example, three
                // files with one zip give totalDownloadCount 3 and totalUnCompressCount 1.
                if (urlList[i].EndsWith(".zip"))
                {
                    this.totalUnCompressCount++;
                }
            }
            mode_prefab_name = urlList[0];
        }
    }

    #endregion

    public IEnumerator GetModeResource(string mode_name)
    {
        CalculateList(mode_name);
        downloadingDic.Clear();
        // Entry names in archives are decoded with code page 936 through SharpZipLib's global
        // default, which applies to every zip read in the process.
        ZipConstants.DefaultCodePage = Encoding.GetEncoding(936).CodePage;
        string dataPath = Util.PersistentDataPath; //数据目录   
        string url = Util.SourceWebUrl + AppConst.ResourcesVersion;

        // The download coroutine and the worker start together; the worker polls an empty queue
        // until the first zip arrives.
        StartCoroutine(StartDownLoad(url, dataPath));
        StartUnCompressThread();
        // Checked once per frame. IsUnCompressFinish also stops the worker once its count is
        // reached.
        while (!IsUnCompressFinish() || !IsDownFinish())
        {
            yield return new WaitForEndOfFrame();
        }
        // An archive that could not be unpacked leaves the module unfinished.
        if (unCompressFailed)
        {
            yield break;
        }
        GlobalManager.Instance.SaveFinishState(mode_name);
        // At least one handler must be subscribed by now, because an event with no handlers is
        // null.
        finishDelegateEvent.Invoke();
    }

    IEnumerator CreatePrefab(string url)
    {
        yield return new WaitForEndOfFrame();
    }

    private IEnumerator StartDownLoad(string url, string localPath)
    {
        // Starts at most one new download per frame, and only while fewer than
        // MAX_DOWNLOAD_REQUEST are in flight.
        while (allWaitingDownloadDic.Count > 0)
        {
            if (downloadingDic.Count < MAX_DOWNLOAD_REQUEST && downLoadList.Count > 0)
            {
                string key = downLoadList[0];
                // The same key gives both the remote URL under the versioned base address and the
                // local path under the data directory.
                string fileUrl = System.IO.Path.Combine(url, key).Trim();
                string file = System.IO.Path.Combine(localPath, key).Trim();
                string file_size = allWaitingDownloadDic[key];
                // If that URL is already in flight, the key stays at the head of the list and is
                // tried again next frame.
                if (!downloadingDic.ContainsKey(fileUrl))
                {
                    downloadingDic.Add(fileUrl, allWaitingDownloadDic[key]);
                    downLoadList.RemoveAt(0);
                    BeginDownload(fileUrl, file, file_size, key);
                }
            }
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
    }

    private void Update()
    {
    }

    public bool IsDownFinish()
    {
        return finishDownloadCount >= totalDownloadCount;
    }

    private void BeginDownload(string url, string file, string file_size, string keyInList)
    {
        StartCoroutine(WWWDownloadAssets(url, file, file_size, keyInList));
    }

    private IEnumerator WWWDownloadAssets(string url, string dataPath, string file_size, string keyInList)
    {
        Debug.Log("开始WWW下载: url=" + url);
        float startTime = Time.realtimeSinceStartup;
        float elapsedTime = 0;
        float timeOut = 0;
        WWW www = new WWW(url);
        while (!www.isDone)
        {
            // Estimated bytes so far are the listed size times progress. For example, a
            // 2,000,000-byte file at progress 0.25 gives 500,000.
            var size = (long)(long.Parse(file_size) * www.progress);
            // The 30-second clock runs only while the estimate stays the same from frame to frame,
            // and any change restarts it.
            if (wwwDownloadedSizeDic[keyInList] == size)
            {
                timeOut = Time.realtimeSinceStartup - startTime;
                if (timeOut >= 30.0f)
                {
                    Debug.Log(keyInList + " timeOut>=30.0 s :" + timeOut);
                    // On a timeout the key is re-queued, its slot freed and the stalled WWW disposed.
                    downLoadList.Add(keyInList);
                    downloadingDic.Remove(url);
                    www.Dispose();
                    yield break;
                }
            }
            else
            {
                startTime = Time.realtimeSinceStartup;
            }
            wwwDownloadedSizeDic[keyInList] = size;
            yield return new WaitForEndOfFrame();
        }
        //如果已经下载结束，判断是否是zip包，是的话则加入解压列表
        if (www.isDone)
        {
            if (www.error == null)
            {
                // startTime was last reset when progress moved, so the logged cost covers the time
                // since that change rather than the whole download.
                elapsedTime = Time.realtimeSinceStartup - startTime;
                Debug.Log("下载成功:" + url + "  cost :" + elapsedTime + " seconds");
                string downloadFileDirPath = System.IO.Path.GetDirectoryName(dataPath); //得到文件夹目录
                if (!Directory.Exists(downloadFileDirPath))
                {
                    Directory.CreateDirectory(downloadFileDirPath); //不存在文件夹目录，则创建
                }
                if (url.EndsWith(".zip"))
                {
                    // The target folder is the file path with .zip removed; Replace strips every
                    // .zip in the path, not only the suffix. The bytes are wrapped in a
                    // MemoryStream, so the archive itself is never written to disk.
                    var zipData = new ZipFileData(dataPath.Replace(".zip", string.Empty), new MemoryStream(www.bytes));
                    lock (zipDataQueue)
                    {
                        zipDataQueue.Enqueue(zipData);
                    }
                }
                else
                {
                    File.WriteAllBytes(dataPath, www.bytes);
                }
                // Counters and maps change only after the bytes are saved or queued.
                finishDownloadCount++;
                downLoadList.Remove(keyInList);
                allWaitingDownloadDic.Remove(keyInList);
                downloadingDic.Remove(url);
            }
            else
            {
                Debug.Log("www err=" + www.error + " url=" + url);
                //下载失败的，仍然加回到downLoadList，取出来再下载
                downLoadList.Add(keyInList);
                downloadingDic.Remove(url);
            }
        }
        www.Dispose();
        www = null;
    }


    #region multi-thread uncompress【多线程解压】

    void StartUnCompressThread()
    {
        // Any earlier worker is aborted first, so one worker at a time drains the queue.
        StopUnCompressThread();
        unCompressThread = new Thread(OnUnCompressUpdate);
        threadFlag = true;
        unCompressFailed = false;
        // As a background thread, it does not keep the process alive at exit.
        unCompressThread.IsBackground = true;
        unCompressThread.Start();
    }

    void StopUnCompressThread()
    {
        if (unCompressThread != null && unCompressThread.IsAlive)
        {
            unCompressThread.Abort();
            unCompressThread = null;
        }
    }

    void OnUnCompressUpdate()
    {
        // The loop ends only when the main thread clears threadFlag.
        while (threadFlag)
        {
            // The main thread takes the same lock to enqueue.
            lock (zipDataQueue)
            {
                //此处，一次只解压一个
                if (zipDataQueue.Count > 0)
                {
                    var data = zipDataQueue.Dequeue();
                    // A corrupt archive or a wrong password is counted as done and marks the run
                    // failed, so the waiting coroutine ends.
                    try
                    {
                        UnCompressInMemory(data.path, data.stream);
                    }
                    catch (Exception e)
                    {
                        Debug.Log("解压失败 targetDirection=" + data.path + " err=" + e.Message);
                        unCompressFailed = true;
                    }
                    finishUnCompressCount++;
                }
            }
            // Sleeping 1 ms per pass keeps the empty-queue poll from spinning.
            Thread.Sleep(1);
        }
    }

    void UnCompressInMemory(string targetDirectory, Stream stream)
    {
        Debug.Log("开始解压 targetDirection=" + targetDirectory);
        if (!Directory.Exists(targetDirectory))
        {
            Directory.CreateDirectory(targetDirectory);
        }
        // The password comes from AppConst.ZipPwd, and the two handlers passed here do nothing.
        ShapZipUtil.ExtractZipFile(
            stream,
            targetDirectory, AppConst.ZipPwd, ProgressHandlerFun, 0.1, CompletedFileHandlerFun);
        // This close runs only when extraction returns; on an exception it is skipped.
        if (stream != null)
        {
            stream.Close();
            stream.Dispose();
        }
        // A collection is forced after each archive is unpacked.
        GC.Collect();
        GC.Collect(1);
    }

    void ProgressHandlerFun(object sender, ProgressEventArgs e)
    {
    }

    private void CompletedFileHandlerFun(object sender, ScanEventArgs e)
    {
    }

    public bool IsUnCompressFinish()
    {
        // With no zips, totalUnCompressCount is 0, so this is true on the first check and the
        // worker is told to stop at once.
        bool flag = finishUnCompressCount >= totalUnCompressCount;
        if (flag)
        {
                threadFlag = false;
        }
        return flag;
    }

    #endregion
}

/// <summary>
/// Pairs a target folder with the archive stream for the worker. The constructor leaves fileName
/// empty.
/// </summary>
public class ZipFileData
{
    public Stream stream;
    public string path = string.Empty;
    public string fileName = string.Empty;

    public ZipFileData(string path, Stream stream)
    {
        this.path = path;
        this.stream = stream;

    }
}
