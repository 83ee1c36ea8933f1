/*
 * Runs the resource step that comes before each scene switch: it decides whether files must be
 * fetched, downloads them, unpacks the archives, then builds scene content and loads the next
 * scene. For the game scene, CheckUpdateResource compares the version of a remote file list with
 * the saved local list. When they differ it fills localFileDic and remoteFileDic, reads the mode
 * config through GetModeConfig and goes on to OnUpdateResource; otherwise OnNoUpdate runs. The
 * main menu and verification scenes go straight to OnUpdateResource. Downloads run as coroutines,
 * at most MAX_DOWNLOAD_REQUEST at once, and finished zip bytes pass through the locked
 * zipDataQueue to a background thread that extracts them. Progress lives in static SceneLoading
 * counters; once the download and unpack counts reach their totals, LoadFromLocal starts
 * InitializeGame, which creates image targets and the mode prefab before loading the target scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using System.Threading;
using System.Text;
using AssetBundles;
using LitJson;

/// <summary>
/// Singleton component reached through Instance; every coroutine and message box in this class is
/// started on, or added to, its own GameObject.
/// </summary>
public class ResourcesManager : UnityAllSceneSingleton<ResourcesManager> {
    static public int wwwProgress = 0;
    /// <summary>
    /// Cap on parallel WWW requests, checked by StartDownLoad against downloadingDic.Count; with 2,
    /// a third queued file waits until one of the running two succeeds, fails or times out.
    /// </summary>
    static int MAX_DOWNLOAD_REQUEST = 2;

    /// <summary>
    /// Last error left by TryToConnectWithWWW after all its attempts failed; callers reset it to
    /// empty before a request and poll it together with their callback result to know when to stop
    /// waiting.
    /// </summary>
    string webErrorStr = string.Empty;

    private static ResourcesManager ins = null;

    /// <summary>
    /// Set by CheckUpdateResource: true when the version strings differ, when the local list is
    /// missing, or when it cannot be parsed. It decides whether the remote list is parsed and
    /// OnUpdateResource runs, or OnNoUpdate runs instead.
    /// </summary>
    private bool updateResourceFlag = false;

    /// <summary>
    /// Number of image-target name groups DynamicCreateImageTarget has finished; InitializeGame
    /// waits until it equals imageTargetNamesList.Count.
    /// </summary>
    private int globeMakerCount;
    
    //localFilesXml  本地存储信息
    private Dictionary<string, List<string>> localFileDic = new Dictionary<string, List<string>>();
    //remoteFilesXml 远程存储信息
    private Dictionary<string, List<string>> remoteFileDic = new Dictionary<string, List<string>>();
    
    /// <summary>
    /// Keyed by download key (a relative file path or a zip name), with the expected size as text.
    /// An entry is removed only after a successful download, so StartDownLoad keeps looping until
    /// this is empty.
    /// </summary>
    private Dictionary<string, string> waitingDownloadDic = new Dictionary<string, string>();
    /// <summary>
    /// Keyed by URL rather than by download key, one entry per request in flight; its count caps
    /// parallel requests, and an entry is dropped on success, on error or on timeout.
    /// </summary>
    private Dictionary<string, string> downloadingDic = new Dictionary<string, string>();
    private Dictionary<string, string> downloadErrorDic = new Dictionary<string, string>();
    private Dictionary<string, string> downloadCompleteDic = new Dictionary<string, string>();
    /// <summary>
    /// Estimated bytes received per download key, computed as expected size times WWW progress; a
    /// 2,000,000-byte file at progress 0.25 records 500,000. Image-target archives are queued with
    /// size "0", so their estimate stays 0.
    /// </summary>
    public Dictionary<string, long> wwwDownloadedSizeDic = new Dictionary<string, long>();

    /// <summary>
    /// Files that must be fetched even when absent locally. GetModeConfig fills it from modes
    /// flagged necessary, from modes whose prefab already exists (remote branch only), and from the
    /// others section. OnUpdateResource downloads a missing file only if its download name is
    /// listed here.
    /// </summary>
    List<string> necessaryDownList = new List<string>(); 

    //读取模式配置列表 key为模式名，list包含模式预制体名和该模式的文件列表（可能是整个文件夹的压缩包，可能是一些单个文件）
    public Dictionary<string, List<string>> modeDic = new Dictionary<string, List<string>>();
    /// <summary>
    /// Parallel to modeDic: index 0 holds the mode's total size attribute, then one size for each
    /// non-incremental file, in the same order as the files in modeDic.
    /// </summary>
    public Dictionary<string, List<string>> modeSizeDic = new Dictionary<string, List<string>>();

    //识别图列表名。
    public List<string> imageTargetNamesList = new List<string>();
    //下载队列
    List<string> downLoadList = new List<string>();
    /// <summary>
    /// downLoadList and downLoadListKey form one queue split over two lists; index i of each
    /// describes the same download, so every add and remove must change both together.
    /// </summary>
    List<string> downLoadListKey = new List<string>();

    //解压线程
    Thread unCompressThread = null;
    private readonly static object uncompress_lockObj = new object();
    /// <summary>
    /// Loop condition of the unpack thread: set true when the thread starts and cleared by
    /// IsUnCompressFinish once every expected archive has been counted.
    /// </summary>
    private bool threadFlag = false;
    /// <summary>
    /// Raised by the unpack thread when any archive throws; OnUpdateResource then leaves the saved
    /// remote list unpromoted, so the next start checks the files again.
    /// </summary>
    private bool unCompressFailed = false;
    //解压队列
    private Queue<ZipFileData> zipDataQueue = new Queue<ZipFileData>();

    //存所有的CloudRecognition
    public Dictionary<string, EasyAR.EasyImageTargetBehaviour> imageTargetDic = new Dictionary<string, EasyAR.EasyImageTargetBehaviour>();

    private ResourcesManager() { }

    /// <summary>
    /// Touching Instance creates the singleton before any coroutine here is started; the result is
    /// kept in ins.
    /// </summary>
    public static void Init()
    {
        ins = ResourcesManager.Instance;
    }

    private void WebErrorProcess()
    {
    }

    /// <summary>
    /// Fills modeDic, modeSizeDic and necessaryDownList from config.xml. With from_remote the file
    /// is downloaded and saved to persistent data; otherwise that saved copy is read. On download
    /// failure or a missing local copy it shows a message box and returns with modeDic empty.
    /// </summary>
    public IEnumerator GetModeConfig(bool from_remote)
    {
        string commonConfigXml = "config.xml";
        //外置 读写路径
        string dataPath = Util.PersistentDataPath;
        //外部源文件 地址
        string url = Util.SourceWebUrl;

        // All three tables are cleared first, so a failed run leaves modeDic empty, which is the
        // signal CheckUpdateResource and OnNoUpdate test to stop.
        modeDic.Clear();
        modeSizeDic.Clear();
        necessaryDownList.Clear();

        float startTime = Time.realtimeSinceStartup;

        XmlDocument xml = new XmlDocument();

        if (from_remote)
        {
            Debug.Log("远程下载" + commonConfigXml + " 这个文件");

            string listUrl = url + commonConfigXml;

            //先与服务器通讯下载列表   
            WWW www = new WWW(listUrl);
            yield return www;
            if (www.error != null)
            {
                Debug.Log("download commonConfigXml config.xml failed !!! www.error=" + www.error);
                www.Dispose();
                // The message box component is added to this object before its Instance is used;
                // WWWerrorButton removes it again when the button is pressed.
                this.gameObject.AddComponent<GUIMessageBoxManager>();
                GUIMessageBoxManager.Instance.Show(new Vector2(0, 0),
                    new Vector2(1000, 300), "检测资源失败，请检查网络", () => { WWWerrorButton(); }, 1);
                yield break;
            }

            Stream s = new MemoryStream(www.bytes);
            xml.Load(s);

            // The root must be downloadlist; only its allmodes and others children are read, and
            // other children are passed over.
            XmlNodeList nodeList = xml.SelectSingleNode("downloadlist").ChildNodes;
            foreach (XmlElement xl in nodeList)
            {
                if (xl.Name == "allmodes")
                {
                    XmlNodeList modeList = xl.ChildNodes;
                    foreach (XmlElement node in modeList)
                    {
                        if (node.Name == "mode")
                        {
                            List<string> files_list = new List<string>();
                            List<string> files_size_list = new List<string>();
                            string mode_name = node.GetAttribute("name");
                            string mode_prefab_name = node.GetAttribute("prefab");
                            string necessary_flag = node.GetAttribute("necessary");
                            string mode_total_size = node.GetAttribute("size");

                            // The prefab path always goes in first, at index 0, which
                            // GenerateModePrefab reads as the bundle to load.
                            files_list.Add(mode_prefab_name);
                            files_size_list.Add(mode_total_size);
                            XmlNodeList fileNodeList = node.ChildNodes;
                            foreach (XmlElement node_child in fileNodeList)
                            {
                                if (node_child.Name == "file")
                                {
                                    string file_path = node_child.GetAttribute("path");
                                    string incremental = node_child.GetAttribute("incremental");
                                    string file_size = node_child.GetAttribute("size");
                                    // Only the exact text "false" includes a file; a missing
                                    // attribute reads as an empty string, so that file is left out
                                    // of the mode.
                                    if (incremental == "false")
                                    {
                                        // Mode files are fetched as archives, so the path gets
                                        // .zip appended; a path Models/earth becomes
                                        // Models/earth.zip.
                                        files_list.Add(file_path + ".zip");
                                        files_size_list.Add(file_size);
                                    }
                                }
                            }
                            // Dictionary.Add throws on a repeated mode name, which ends this
                            // coroutine partway through.
                            modeDic.Add(mode_name, files_list);
                            modeSizeDic.Add(mode_name, files_size_list);

                            // Here a mode also counts as needed when its prefab file already
                            // exists in persistent data, so its missing files are fetched too; the
                            // local branch below checks only the necessary flag.
                            if (necessary_flag == "true" || File.Exists(Util.PersistentDataPath + mode_prefab_name))
                            {
                                foreach (string file in files_list)
                                {
                                    // The Contains check keeps each path once when several modes
                                    // share a file.
                                    if (!necessaryDownList.Contains(file))
                                    {
                                        necessaryDownList.Add(file);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (xl.Name == "others")
                {
                    // Entries under others are added as written, without .zip, and are matched
                    // against download names as they stand.
                    XmlNodeList filesList = xl.ChildNodes;
                    foreach (XmlElement node in filesList)
                    {
                        if (node.Name == "file")
                        {
                            string file_path = node.GetAttribute("path");

                            if (!necessaryDownList.Contains(file_path))
                            {
                                necessaryDownList.Add(file_path);
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < necessaryDownList.Count; i++)
            {
                Debug.Log("necessaryDownList=" + necessaryDownList[i]);
            }
            Debug.Log("远程下载" + commonConfigXml + "  成功" + modeDic.Count);
            string filesXmlPath = dataPath + commonConfigXml;
           
            // Saved so that a later call with from_remote false, from OnNoUpdate, can rebuild the
            // same tables offline.
            xml.Save(filesXmlPath);

            www.Dispose();
        }
        else //直接读本地
        {
            Debug.Log("本地加载" + commonConfigXml + " 这个文件");

            string filesXmlPath = dataPath + commonConfigXml;

            if (File.Exists(filesXmlPath))
            {
                xml.Load(filesXmlPath);

                XmlNodeList nodeList = xml.SelectSingleNode("downloadlist").ChildNodes;
                foreach (XmlElement xl in nodeList)
                {
                    if (xl.Name == "allmodes")
                    {
                        XmlNodeList modeList = xl.ChildNodes;
                        foreach (XmlElement node in modeList)
                        {

                            if (node.Name == "mode")
                            {
                                List<string> files_list = new List<string>();
                                List<string> files_size_list = new List<string>();
                                string mode_name = node.GetAttribute("name");
                                string mode_prefab_name = node.GetAttribute("prefab");
                                string necessary_flag = node.GetAttribute("necessary");
                                string mode_total_size = node.GetAttribute("size");


                                files_list.Add(mode_prefab_name);
                                files_size_list.Add(mode_total_size);

                                XmlNodeList fileNodeList = node.ChildNodes;
                                foreach (XmlElement node_child in fileNodeList)
                                {
                                    if (node_child.Name == "file")
                                    {
                                        string file_path = node_child.GetAttribute("path");
                                        string incremental = node_child.GetAttribute("incremental");
                                        string file_size = node_child.GetAttribute("size");
                                        if (incremental == "false")
                                        {
                                            files_list.Add(file_path + ".zip");
                                            files_size_list.Add(file_size);
                                        }
                                    }
                                }
                                modeDic.Add(mode_name, files_list);
                                modeSizeDic.Add(mode_name, files_size_list);

                                // Unlike the remote branch, an existing local prefab does not make
                                // a mode needed here.
                                if (necessary_flag == "true")
                                {
                                    foreach (string file in files_list)
                                    {
                                        if (!necessaryDownList.Contains(file))
                                        {
                                            necessaryDownList.Add(file);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (xl.Name == "others")
                    {
                        XmlNodeList filesList = xl.ChildNodes;
                        foreach (XmlElement node in filesList)
                        {
                            if (node.Name == "file")
                            {
                                string file_path = node.GetAttribute("path");
                                if (!necessaryDownList.Contains(file_path))
                                {
                                    necessaryDownList.Add(file_path);
                                }
                            }
                        }
                    }
                }
                Debug.Log("本地加载" + commonConfigXml + "  成功");
            }
            else
            {
                // modeDic stays empty in this case, so OnNoUpdate stops after showing the message
                // box.
                Debug.Log("本地没有 " + filesXmlPath + " 这个文件，为什么会从本地加载？");
                this.gameObject.AddComponent<GUIMessageBoxManager>();
                GUIMessageBoxManager.Instance.Show(new Vector2(0, -Screen.height / 2), new Vector2(1000, 300),
                     "本地文件错误，请联网重新下载", () => { WWWerrorButton(); }, 1);
            }
        }
        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Debug.Log("下载模式配置文件 用时 :" + elapsedTime + " seconds");
    }

    /// <summary>
    /// Closes and removes the message box component added on failure, unloads the loading scene and
    /// starts the change to the main menu on this object.
    /// </summary>
    public void WWWerrorButton()
    {
        GUIMessageBoxManager.Instance.Close();
        DestroyObject(this.gameObject.GetComponent<GUIMessageBoxManager>()); 

        SceneMgr.Instance.UnloadLastScene(Util.SceneName.SceneLoading);
        StartCoroutine(SceneMgr.Instance.ChangeScene(Util.SceneName.SceneMainMenu, true));
    }

    public delegate void WWWCallBack(WWW www);

    //尝试同远程服务器交互times次 成功执行callback 如果还是错误 弹出提示
    public IEnumerator TryToConnectWithWWW(string url, int times, WWWCallBack callback)
    {
        // Makes up to times requests one after another. On the first success it hands the live WWW
        // to callback and returns without disposing it. If every attempt fails, the last error
        // goes to webErrorStr.
        bool wwwConfigError = false;
        string errorStr = string.Empty;
        // The test runs before the decrement: with times 3 the loop body runs three times, and the
        // logged times values read 2, 1 and 0.
        while (times-- > 0)
        {
            WWW www = new WWW(url);
            while (!www.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (www.error != null)
            {
                errorStr = www.error;
                Debug.Log("download remote file failed !!! error=" + errorStr + ",,,times=" + times + ",,,url="+url);
                wwwConfigError = true;
                www.Dispose();
                www = null;
            }
            else
            {
                callback(www);
                times = 0;
                wwwConfigError = false;
                yield break;
            }
        }
        if (wwwConfigError)
        {
            webErrorStr = errorStr;
        }
    }

    /// <summary>
    /// Path taken when nothing needs downloading or the remote list cannot be reached. The main
    /// menu goes straight to LoadFromLocal, and verification does nothing. The game scene reads the
    /// version, rebuilds the mode tables from the saved config.xml, resets the SceneLoading
    /// counters and then loads.
    /// </summary>
    public IEnumerator OnNoUpdate()
    {
        if (GlobalManager.nextSceneName == Util.SceneName.SceneMainMenu)
        {
            LoadFromLocal();
        }
        else if (GlobalManager.nextSceneName == Util.SceneName.SceneVerification)
        {
        }
        else if (GlobalManager.nextSceneName == Util.SceneName.SceneGame)
        {
            SceneLoading.loadingstate = SceneLoading.LoadingState.downloading;
            string dataPath = Util.PersistentDataPath;

            string localFilesXmlPath = dataPath + AppConst.localFilesXml;

            // A version 1.2 in the local list gives ResourcesVersion v1_2; when the list file is
            // missing, ResourcesVersion keeps whatever value it had.
            string localVersion = "0.0";
            if (File.Exists(localFilesXmlPath))
            {
                XmlDocument localXml = new XmlDocument();
                localXml.Load(localFilesXmlPath);
                XmlNode localXmlNode = localXml.SelectSingleNode("files");
                for (int i = 0; i < localXmlNode.Attributes.Count; i++)
                {
                    if (localXmlNode.Attributes[i].Name == "version")
                    {
                        localVersion = localXmlNode.Attributes[i].Value;
                    }
                }
                AppConst.ResourcesVersion = "v" + localVersion.Replace(".", "_");
            }

            //获取所有模式及其对应预制体名   
             yield return StartCoroutine(GetModeConfig(false));
             //本地模式配置文件缺失时已提示返回主界面
             if (modeDic.Count == 0)
             {
                 yield break;
             }

            SceneLoading.finishDownloadCount = 0;
            SceneLoading.finishUnCompressCount = 0;
            SceneLoading.finishDownloadSize = 0;

            // Totals start at 1 rather than 0 on this path, where no download or unpack is
            // started.
            SceneLoading.totalDownloadCount = 1;
            SceneLoading.totalUnCompressCount = 1;
            SceneLoading.totalDownloadSize = 1;

            yield return new WaitForEndOfFrame();

            LoadFromLocal();
        }
        yield return new WaitForEndOfFrame();
    }


    /// <summary>
    /// 资源更新检测   1.对比本地与远程XML的版本号  2.对新的 旧的资源文件进行md5比较   与update函数成对使用
    /// </summary>
    public IEnumerator CheckUpdateResource()
    {
        // Emptied first so archives left over from an earlier run are not unpacked into this one.
        zipDataQueue.Clear();
        // Only the game scene compares file lists; the main menu and verification go straight to
        // OnUpdateResource.
        if (GlobalManager.nextSceneName == Util.SceneName.SceneMainMenu)
        {
            StartCoroutine(ResourcesManager.Instance.OnUpdateResource());
        }
        else if (GlobalManager.nextSceneName == Util.SceneName.SceneVerification)
        {
            // Verification sets each total and the load count to 1; OnUpdateResource has no branch
            // work for this scene and goes on to LoadFromLocal.
            SceneLoading.totalDownloadCount = 1;
            SceneLoading.totalUnCompressCount = 1;
            SceneLoading.finishLoadCount = 1;
            SceneLoading.totalLoadCount = 1;
            StartCoroutine(ResourcesManager.Instance.OnUpdateResource());
        }
        else if (GlobalManager.nextSceneName == Util.SceneName.SceneGame)
        {
            SceneLoading.loadingstate = SceneLoading.LoadingState.checkupdate;
            updateResourceFlag = false;

            Debug.Log("资源更新检测 开始");

            string dataPath = Util.PersistentDataPath;

            string url = Util.SourceWebUrl;

            webErrorStr = string.Empty;
            localFileDic.Clear();
            remoteFileDic.Clear();

            // The remoteFilesXml file in persistent data is the saved copy of the last downloaded
            // list, and localFilesXml describes the files installed now; a successful update
            // copies the first over the second.
            string sourceFilesXmlPath = dataPath + AppConst.remoteFilesXml;
            string localFilesXmlPath = dataPath + AppConst.localFilesXml;

            string remoteFilesXmlUrl = url + AppConst.remoteFilesXml;

            // Different defaults, so a list with no version attribute on either side still counts
            // as changed and the files get checked.
            string localVersion = "0.0";
            string remoteVersion = "1.0";
            //同时分析两个文件列表


            float startTime = Time.realtimeSinceStartup;
            int retryCount = 3;


            WWW www1 = null;

            // The lambda captures www1; the loop below waits until the callback sets it or
            // TryToConnectWithWWW stores an error after three failed attempts.
            StartCoroutine(TryToConnectWithWWW(remoteFilesXmlUrl, retryCount, (WWW www) => { www1 = www; }));

            while (www1 == null && string.IsNullOrEmpty(webErrorStr))
            {
                yield return new WaitForEndOfFrame();
            }

            float elapsedTime = Time.realtimeSinceStartup - startTime;
            Debug.Log("下载列表文件 用时 :" + elapsedTime + " seconds");
            startTime = Time.realtimeSinceStartup;
            // Offline fallback: with a saved local list its version is read and OnNoUpdate runs;
            // without one the message box button sends the player back to the main menu.
            if (!string.IsNullOrEmpty(webErrorStr))
            {
                if (File.Exists(localFilesXmlPath))
                {
                    XmlDocument localXml = new XmlDocument();
                    localXml.Load(localFilesXmlPath);
                    XmlNode localXmlNode = localXml.SelectSingleNode("files");
                    for (int i = 0; i < localXmlNode.Attributes.Count; i++)
                    {
                        if (localXmlNode.Attributes[i].Name == "version")
                        {
                            localVersion = localXmlNode.Attributes[i].Value;
                        }
                    }
                    AppConst.ResourcesVersion = "v" + localVersion.Replace(".", "_");
                    StartCoroutine(ResourcesManager.Instance.OnNoUpdate());

                }
                else
                {
                    this.gameObject.AddComponent<GUIMessageBoxManager>();
                    GUIMessageBoxManager.Instance.Show(new Vector2(0, 0),
                        new Vector2(1000, 300), "检测资源失败，请检查网络", () =>
                         {

                             WWWerrorButton();

                         }, 1);
                }
                Debug.Log("资源更新检测 结束  联网失败");
                yield break;
            }

            float st = Time.realtimeSinceStartup;

            XmlDocument remote_xml = new XmlDocument();
            Stream s = new MemoryStream(www1.bytes);
            remote_xml.Load(s);

            XmlNode remote_xml_node = remote_xml.SelectSingleNode("files");
            for (int i = 0; i < remote_xml_node.Attributes.Count; i++)
            {
                if (remote_xml_node.Attributes[i].Name == "version")
                {
                    remoteVersion = remote_xml_node.Attributes[i].Value;
                }
                else if (remote_xml_node.Attributes[i].Name == "audit")
                {
                    // The remote list can also carry an audit attribute, which is stored on
                    // GlobalManager.
                    GlobalManager.auditFlag = remote_xml_node.Attributes[i].Value;
                }
            }

            float et = Time.realtimeSinceStartup - st;
            Debug.Log("创建远程XML对象 用时 :" + et + " seconds");

            //更新完成后,临时资源文件越来越多,所以要每次都确保本地资源文件列表是最新的,才能正常判断更新
           
            //从本地拷贝远程配置文件表
            if (File.Exists(sourceFilesXmlPath))
            {
                File.Copy(sourceFilesXmlPath, localFilesXmlPath, true);
                File.Delete(sourceFilesXmlPath);

                //更新本地配置文件表的版本号

                XmlDocument localXml = new XmlDocument();
                localXml.Load(localFilesXmlPath);
                XmlNode localXmlNode = localXml.SelectSingleNode("files");
                for (int i = 0; i < localXmlNode.Attributes.Count; i++)
                {
                    if (localXmlNode.Attributes[i].Name == "version")
                    {
                        // localVersion still holds its default "0.0" here, since only the offline
                        // branch assigned it earlier. The copied list therefore reads as version
                        // 0.0, and unless the remote version is also 0.0, the md5 comparison below
                        // runs.
                        localXmlNode.Attributes[i].Value = localVersion;
                    }
                }
                localXml.Save(localFilesXmlPath);
            }
            
            if (File.Exists(localFilesXmlPath))
            {
                Debug.Log("资源更新检测   新旧资源版本号比较");
                try
                {
                    XmlDocument localXml = new XmlDocument();
                    localXml.Load(localFilesXmlPath);

                    XmlNode localXmlNode = localXml.SelectSingleNode("files");
                    for (int i = 0; i < localXmlNode.Attributes.Count; i++)
                    {
                        if (localXmlNode.Attributes[i].Name == "version")
                        {
                            localVersion = localXmlNode.Attributes[i].Value;
                        }
                    }

                    // Plain string comparison with no ordering: any difference, such as "1.10"
                    // against "1.1", triggers the file-by-file check.
                    if (localVersion != remoteVersion)
                    {
                        float s_time = Time.realtimeSinceStartup;
                        Debug.Log(localVersion + "/" + remoteVersion);
                        XmlNodeList localFileList = localXmlNode.ChildNodes;

                        string key = string.Empty;

                        foreach (XmlElement xl in localFileList)
                        {
                            if (xl.Name == "file")
                            {
                                // Each entry holds, in order: belong (the archive the file comes
                                // in, empty when it is fetched alone), belong_size, md5 and size.
                                // OnUpdateResource reads these as indexes 0 to 3.
                                List<string> file_list = new List<string>();
                                key = xl.GetAttribute("path");
                                
                                file_list.Add(xl.GetAttribute("belong"));    //append file    
                                file_list.Add(xl.GetAttribute("belong_size"));    //append file size
                                file_list.Add(xl.GetAttribute("md5"));    //md5
                                file_list.Add(xl.GetAttribute("size"));    //size
                                // Add throws on a repeated path, and the catch below then handles
                                // it the same way as a damaged list.
                                localFileDic.Add(key, file_list);
                            }
                        }

                        // The local list is deleted once its contents are in localFileDic; a new
                        // one appears only when a later update promotes the saved remote list.
                        File.Delete(localFilesXmlPath);
                        updateResourceFlag = true;

                        float e_time = Time.realtimeSinceStartup - s_time;
                        Debug.Log("本地 读取并删除列表文件 用时 :" + e_time + " seconds");
                    }
                    else
                    {
                        Debug.Log(localVersion + "/" + remoteVersion);
                        Debug.Log("资源更新检测   资源版本号相同 不用更新");
                        updateResourceFlag = false;
                    }
                }
                catch (System.Exception e)
                {
                    //资源列表文件损坏时，删除本地资源列表，重新下载
                    Debug.Log("1 err  :" + localFilesXmlPath + ",e:" + e);
                    // A list that cannot be read is deleted and treated as missing, so every file
                    // is compared against the remote list.
                    File.Delete(localFilesXmlPath);
                    updateResourceFlag = true;
                }
            }
            else
            {
                Debug.Log("资源更新检测 没有发现旧的资源 重新下载");
                updateResourceFlag = true;
            }

            elapsedTime = Time.realtimeSinceStartup - startTime;
            Debug.Log("判断列表文件 用时 :" + elapsedTime + " seconds");
            // ResourcesVersion follows the remote version, so 2.3 becomes v2_3; OnUpdateResource
            // uses it as the server folder to download from.
            AppConst.ResourcesVersion = "v" + remoteVersion.Replace(".", "_");
            Debug.Log("资源更新检测 结束");

            if (updateResourceFlag) //需要更新 开启协成下载资源
            {
                float s_time = Time.realtimeSinceStartup;
                // remoteFileDic uses the same four-item layout as localFileDic, so the two lists
                // can be compared index by index.
                XmlNodeList fileList2 = remote_xml_node.ChildNodes;
                string key = string.Empty;
                foreach (XmlElement xl in fileList2)
                {
                    if (xl.Name == "file")
                    {
                        List<string> file_list = new List<string>();
                        key = xl.GetAttribute("path");
                        file_list.Add(xl.GetAttribute("belong"));    //append file    
                        file_list.Add(xl.GetAttribute("belong_size"));    //append file size
                        file_list.Add(xl.GetAttribute("md5"));    //md5
                        file_list.Add(xl.GetAttribute("size"));    //size
                        remoteFileDic.Add(key, file_list);
                    }
                }
                // Saved so OnUpdateResource can promote it to the local list once every download
                // and unpack has succeeded.
                remote_xml.Save(sourceFilesXmlPath);

                if (s != null)
                {
                    s.Close();
                    s.Dispose();
                }

                float e_time = Time.realtimeSinceStartup - s_time;
                Debug.Log("远程 读取并保存列表文件 用时 :" + e_time + " seconds");

                Debug.Log("update_flag  :" + updateResourceFlag + ":" + sourceFilesXmlPath);

                //点开始游戏才获取对应模式列表


                yield return StartCoroutine(GetModeConfig(true));
                //模式配置文件获取失败时已提示返回主界面
                if (modeDic.Count == 0)
                {
                    yield break;
                }

                Debug.Log("读取到模式数量为：" + modeDic.Count);
                // Reached only when GetModeConfig found at least one mode.
                StartCoroutine(ResourcesManager.Instance.OnUpdateResource());
            }
            else
            {
                if (s != null)
                {
                    s.Close();
                    s.Dispose();
                }

                StartCoroutine(ResourcesManager.Instance.OnNoUpdate());
            }
        }
      
    }

    /// <summary>
    /// Empties both halves of the queue together.
    /// </summary>
    public void ClearDownloadQueue()
    {
        downLoadList.Clear();
        downLoadListKey.Clear();
    }
    public void AddItemDownloadQueue(string key, string fullUrl)
    {
        downLoadList.Add(fullUrl);
        downLoadListKey.Add(key);
    }
    /// <summary>
    /// Reads index 0 of both lists without removing it; on an empty queue it throws, so
    /// StartDownLoad checks the count first.
    /// </summary>
    public void GetFirstFromDownloadQueue(out string key, out string url)
    {
        key = downLoadListKey[0];
        url = downLoadList[0];
    }
    /// <summary>
    /// Drops the head of both lists; called only after the head has been moved into downloadingDic.
    /// </summary>
    public void RemoveFirstFromDownloadQueue()
    {
        downLoadList.RemoveAt(0);
        downLoadListKey.RemoveAt(0);
    }
    /// <summary>
    /// Removes by value from each list separately; when the item is no longer queued, each Remove
    /// just returns false and nothing changes.
    /// </summary>
    public void RemoveItemFromDownloadQueue(string key, string url)
    {
        downLoadList.Remove(url);
        downLoadListKey.Remove(key);
    }
    public int GetDownloadQueueCount()
    {
        return downLoadList.Count;
    }

    /// <summary>
    /// Resets all download state, then works per target scene. For the main menu it checks the user
    /// activation flag and downloads missing image-target archives; for the game scene it builds
    /// the download set by comparing remoteFileDic with localFileDic. Both start StartDownLoad and
    /// the unpack thread and wait until downloads and unpacking are both finished. Every path ends
    /// in LoadFromLocal.
    /// </summary>
    public IEnumerator OnUpdateResource()
    {
        Debug.Log("OnUpdateResource()");
        wwwDownloadedSizeDic.Clear();

        ClearDownloadQueue();
        waitingDownloadDic.Clear();
        downloadingDic.Clear();
        downloadErrorDic.Clear();
        downloadCompleteDic.Clear();
        SceneLoading.loadingstate = SceneLoading.LoadingState.downloading;
        if (GlobalManager.nextSceneName == Util.SceneName.SceneMainMenu)
        {
            // Cached result of an earlier check, stored per channel as 1 or 0.
            GlobalManager.VerifyFlag = PlayerPrefs.GetInt("VerifyFlag" + AppConst.Channel, 0) == 1 ? true : false;
            bool uselocal = false;
            Debug.Log("检测验证结果...");

            // With no network, or with a stored success, the remote check is skipped and uselocal
            // records that the cached flag stands.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("NetworkReachability.NotReachable...");
                uselocal = true;
            }
            else
            {
                if (GlobalManager.VerifyFlag)
                {
                    Debug.Log("本地存在验证成功记录！");
                    uselocal = true;
                }
                else
                {
                    // Up to three attempts; the loop breaks on the first response without an
                    // error, and each failed attempt restores the cached flag and sets uselocal.
                    for (int i = 0; i < 3; i++)
                        {
                            Debug.Log("others plantform");

                            // The query is built by joining the device id, platform and product
                            // into the URL; the using block disposes the WWW when it is left,
                            // including on break.
                            using (WWW www = new WWW(AppConst.testDataPath + SystemInfo.deviceUniqueIdentifier + "&platform=android&product=" + AppConst.ProductType))
                            {
                                while (!www.isDone)
                                {
                                    yield return new WaitForEndOfFrame();
                                }

                                if (www.isDone)
                                {

                                    Debug.Log("url:" + www.url);

                                    if (string.IsNullOrEmpty(www.error))
                                    {
                                        // JsonMapper.ToObject throws on text that is not JSON,
                                        // which ends this coroutine.
                                        JsonData jd = JsonMapper.ToObject(www.text);
                                        Debug.Log("====www.text:" + www.text);
                                        bool useractive = jd[AppConst.UserActivate].ValueAsBoolean();

                                        GlobalManager.VerifyFlag = useractive;
                                        PlayerPrefs.SetInt("VerifyFlag" + AppConst.Channel, GlobalManager.VerifyFlag ? 1 : 0);
                                        GlobalManager.getUserActive = useractive;

                                        www.Dispose();

                                        uselocal = false;
                                        break;
                                    }
                                    else
                                    {
                                        Debug.Log("CheckUserActivate() 网络发生错误: " + www.error);
                                        GlobalManager.VerifyFlag = PlayerPrefs.GetInt("VerifyFlag" + AppConst.Channel, 0) == 1 ? true : false;
                                        uselocal = true;
                                    }
                                }
                                www.Dispose();
                            }
                        }
                }
            }
            GlobalManager.UseLocalResult = uselocal;
            // Cleared on every run; it is refilled from whichever image-target XML is read below,
            // and DynamicCreateImageTarget walks it later.
            imageTargetNamesList.Clear();

            #region

            // Archives come from StreamingAssets by default, or from the server when a target's
            // remote attribute is "true"; each unpacks into its own folder under ImageTargets in
            // persistent data.
            string root_path = Util.GetStreamingAssetsPath() + "/ImageTargets";
            string remote_path = Util.SourceWebUrl + "ImageTargets";

         
            string targetPath = Path.Combine(Util.PersistentDataPath, "ImageTargets").Replace("\\", "/");

            string imageTargetsXmlLocal = targetPath + "/" + AppConst.imageTargetsXml;

            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            string imageTargetsXmlUrl = remote_path + "/" + AppConst.imageTargetsXml;


            int retryCount = 3;
         
            //没有读到list文件后不往下走
            WWW www1 = null;
            // Reset before polling, so an error left from an earlier request cannot end the wait
            // at once.
            webErrorStr = string.Empty;
            
            StartCoroutine(TryToConnectWithWWW(imageTargetsXmlUrl, retryCount, (WWW www) => { www1 = www; }));

            while (www1 == null && string.IsNullOrEmpty(webErrorStr))
            {
                yield return new WaitForEndOfFrame();
            }

            // After polling, www1 is null only when every attempt failed; that case reads the
            // saved XML, which refills the name list but queues no downloads.
            if (www1 == null || www1.isDone)
            {
                //识别图列表加载失败时处理
                if (www1 == null || www1.error != null)
                {
                    if (File.Exists(imageTargetsXmlLocal))
                    {
                        XmlDocument local_xml = new XmlDocument();
                          
                        local_xml.Load(imageTargetsXmlLocal);


                        string fileNameLocal = "imagetargets";
                        XmlNodeList fileNodeList = local_xml.SelectSingleNode(fileNameLocal).ChildNodes;
                        foreach (XmlElement xl in fileNodeList)
                        {
                            if (xl.Name == "target")
                            {
                                string fname = xl.GetAttribute("fname");
                                imageTargetNamesList.Add(fname);
                                

                            }
                        }
                    }
                    else
                    {
                        Debug.Log("加载识别图列表失败！！");
                    }
                }
                else
                {
                    XmlDocument remote_xml = new XmlDocument();
                    Stream s = new MemoryStream(www1.bytes);
                    remote_xml.Load(s);

                    string fileName = "imagetargets";
                    XmlNodeList fileNodeList = remote_xml.SelectSingleNode(fileName).ChildNodes;

                    foreach (XmlElement xl in fileNodeList)
                    {
                        if (xl.Name == "target")
                        {
                            string fname = xl.GetAttribute("fname");
                            string isremote = xl.GetAttribute("remote");


                            string zipname = fname + ".zip";

                            // Backslashes are replaced so that file paths and URLs built with
                            // Path.Combine use forward slashes on every platform.
                            string newpath = Path.Combine(targetPath, fname).Replace("\\", "/");
                            string localpath = Path.Combine(root_path, zipname).Trim().Replace("\\", "/");

                            imageTargetNamesList.Add(fname);

                            if (isremote == "true")
                            {
                                localpath = Path.Combine(remote_path, zipname).Trim().Replace("\\", "/");
                            }

                            // A target is queued only when its unpacked folder is absent, so an
                            // existing folder is never fetched again. The path check passes over
                            // names that would resolve outside targetPath.
                            if (!Directory.Exists(newpath) && IsDownloadTargetWithinFolder(targetPath, zipname))
                            {
                                // The size is stored as "0" because the target XML carries none;
                                // waitingDownloadDic.Add throws if the same target name appears
                                // twice.
                                waitingDownloadDic.Add(zipname, "0");
                                AddItemDownloadQueue(zipname, localpath);

                                wwwDownloadedSizeDic.Add(zipname, 0);

                                // Each archive adds one to the download total and one to the
                                // unpack total, counted on top of the values SceneLoading already
                                // holds.
                                SceneLoading.totalDownloadCount++;
                                if (zipname.EndsWith(".zip"))
                                {
                                    SceneLoading.totalUnCompressCount++;
                                }

                                Debug.Log("waitingDownloadDic.Add:"+ zipname + ",,,downLoadList.Add:"+ localpath);
                            }
                        }
                    }

                    // The remote list overwrites the saved copy, so the next offline start uses
                    // the same target names.
                    remote_xml.Save(imageTargetsXmlLocal);

                    // Downloads run as a coroutine on the main thread while the worker thread
                    // empties zipDataQueue; the wait ends when both finished counters reach their
                    // totals.
                    StartCoroutine(StartDownLoad(targetPath));
                    StartUnCompressThread();

                    while (!IsUnCompressFinish() || !IsDownFinish())
                    {
                        yield return new WaitForEndOfFrame();
                    }

                }
            }

            #endregion
        }
        else if (GlobalManager.nextSceneName == Util.SceneName.SceneVerification)
        {
        }
        else if (GlobalManager.nextSceneName == Util.SceneName.SceneGame)
        {
            float startTime = Time.realtimeSinceStartup;

            List<string> md5List = new List<string>();
            // This is a static setting of the zip library, so entry names in every later
            // extraction in this process are decoded with code page 936.
            ZipConstants.DefaultCodePage = System.Text.Encoding.GetEncoding(936).CodePage;

            //外置 读写路径
            string dataPath = Util.PersistentDataPath;
            //外部源文件 地址
            string url = Util.SourceWebUrl + AppConst.ResourcesVersion;
            

            Debug.Log("比较单个文件的新旧md5");

            //需要对资源文件进行md5比较
            foreach (KeyValuePair<string, List<string>> files in remoteFileDic)
            {
                string key = files.Key;
                List<string> md5_size = files.Value;

                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                // Keys are relative paths appended directly to the data path; a key that resolves
                // outside that folder is skipped.
                string localPathkey = (dataPath + key).Trim();

                if (!IsWithinFolder(dataPath, localPathkey))
                {
                    continue;
                }

                // The target directory is created ahead of time, since non-zip files are later
                // written with File.WriteAllBytes, which does not create folders.
                string dirPath = Path.GetDirectoryName(localPathkey);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }


                List<string> local_md5_size;

                //如果本地存储路径下有这个文件且 他的md5与本地保存的远程配置文件中相同 skip
                if (File.Exists(localPathkey) && localFileDic.TryGetValue(key, out local_md5_size))
                {
                    string remote_md5 = md5_size[2];
                    string local_md5 = local_md5_size[2];
                    if (remote_md5 != local_md5)
                    {
                        string add2zip_name = string.Empty;
                        string add2zip_size = string.Empty;
                        long all_item_size = 0;

                        //需要下载的md5不同的文件列表
                        if (md5_size[0] == string.Empty)
                        {
                            add2zip_name = key;
                            add2zip_size = md5_size[3];
                            // long.Parse throws on an empty or non-numeric size, which ends this
                            // coroutine.
                            all_item_size = long.Parse(md5_size[3]);


                        }
                        else
                        {
                            // The archive name is the key cut at the last place belong occurs,
                            // plus belong and .zip: key Models/earth/tex.png with belong earth
                            // gives Models/earth.zip, sized by belong_size. Substring throws when
                            // belong does not occur in the key.
                            string need_download_filename = key.Substring(0, key.LastIndexOf(md5_size[0])) + md5_size[0];
                            string zipname = need_download_filename + ".zip";
                            add2zip_name = zipname;
                            add2zip_size = md5_size[1];
                            all_item_size = long.Parse(md5_size[1]);
                        }

                        // The ContainsKey test keeps one entry per archive, so files sharing a zip
                        // add its size once. A changed file is queued even when it is not in
                        // necessaryDownList.
                        if (!waitingDownloadDic.ContainsKey(add2zip_name) && IsDownloadTargetWithinFolder(dataPath, add2zip_name))
                        {
                            Debug.Log("MD5与本地文件不同:"+localPathkey+",去下载文件:" + add2zip_name);
                            waitingDownloadDic.Add(add2zip_name, add2zip_size);

                            SceneLoading.totalDownloadSize += all_item_size;
                        }
                    }
                }
                else//如果本地存储路径下没有这个文件  下载
                {

                    string add2zip_name = string.Empty;
                    string add2zip_size = string.Empty;
                    long all_item_size = 0;

                    if (md5_size[0] == string.Empty)
                    {
                        add2zip_name = key;
                        add2zip_size = md5_size[3];
                        all_item_size = long.Parse(md5_size[3]);


                    }
                    else
                    {
                        string need_download_filename = key.Substring(0, key.LastIndexOf(md5_size[0])) + md5_size[0];
                        string zipname = need_download_filename + ".zip";
                        add2zip_name =zipname;
                        add2zip_size = md5_size[1];
                        all_item_size = long.Parse(md5_size[1]);
                    }

                    //在用户使用过程中还需要从远程下载什么文件 
                    if (!waitingDownloadDic.ContainsKey(add2zip_name) && necessaryDownList.Contains(add2zip_name) && IsDownloadTargetWithinFolder(dataPath, add2zip_name))
                    {
                        waitingDownloadDic.Add(add2zip_name, add2zip_size);
                        SceneLoading.totalDownloadSize += all_item_size;
                    }
                }
            }

            float elapsedTime = Time.realtimeSinceStartup - startTime;
            Debug.Log("< 文件md5比较 总时间 :" + elapsedTime + " 秒 >");
            Debug.Log("check md5 and create download list succes!   需下载的文件总大小：" + SceneLoading.totalDownloadSize);

            startTime = Time.realtimeSinceStartup;
            // Each waiting entry becomes a queued URL with a size estimate of 0;
            // wwwDownloadedSizeDic was cleared at the start, so Add does not meet an old key.
            foreach (var item in waitingDownloadDic)
            {
                string localPath = Path.Combine(url, item.Key).Trim();
                AddItemDownloadQueue(item.Key, localPath);
                wwwDownloadedSizeDic.Add(item.Key, 0);
                SceneLoading.totalDownloadCount++;
                Debug.Log("wwwDownloadedSizeDic.Add:" + item.Key + ",,,downLoadList.Add:" + localPath);
                // Only .zip keys raise the unpack total, since the worker counts one unpack per
                // archive it dequeues.
                if (item.Key.EndsWith(".zip"))
                {
                    SceneLoading.totalUnCompressCount++;
                }
            }
            Debug.Log("SceneLoading.totalDownloadCount="+ SceneLoading.totalDownloadCount+ ",SceneLoading.totalUnCompressCount="+ SceneLoading.totalUnCompressCount);
           
            StartCoroutine(StartDownLoad(dataPath));

            StartUnCompressThread();

            while (!IsUnCompressFinish() || !IsDownFinish())
            {
                yield return new WaitForEndOfFrame();
            }

            elapsedTime = Time.realtimeSinceStartup - startTime;
            Debug.Log("< 下载解压总时间 :" + elapsedTime + " 秒 >");


            string sourceFile = Util.PersistentDataPath + AppConst.remoteFilesXml;
            string localFilesXmlPath = Util.PersistentDataPath + AppConst.localFilesXml;
            //有包解压失败时不更新本地资源列表，下次启动重新下载
            if (File.Exists(sourceFile) && !unCompressFailed)
            {
                // Promoting the list means the next CheckUpdateResource finds the remote version
                // stored locally and skips the download.
                File.Copy(sourceFile, localFilesXmlPath, true);
                File.Delete(sourceFile);
            }
        }

        // Runs after every scene branch, so memory from finished downloads is released before the
        // scene is built.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        yield return new WaitForEndOfFrame();

        LoadFromLocal();
    }

    //开始下载 
    private IEnumerator StartDownLoad(string localPath)
    {
        // Checks once per frame until every waiting key has downloaded. Failed or timed-out items
        // stay in waitingDownloadDic and go back to the end of the queue, so they are retried with
        // no limit.
        while (waitingDownloadDic.Count > 0)
        {
            //还没到下载并行数量上限 且还有等待下载任务在等 开新下载  最多MAX_DOWNLOAD_REQUEST个并行

            if (downloadingDic.Count < MAX_DOWNLOAD_REQUEST && GetDownloadQueueCount() > 0)
            {
                string url, keyInList;
                GetFirstFromDownloadQueue(out keyInList, out url);
                //启动文件对应的资源。启动下载。
                string file = Path.Combine(localPath, keyInList).Trim();

                Debug.Log("url = " + url + ",,,key = "+ keyInList + ",,,localfile=" + file);

                // One request per URL at a time: if the head URL is already in flight, it stays at
                // the head and is checked again next frame.
                string fileSize = waitingDownloadDic[keyInList];
                if (!downloadingDic.ContainsKey(url))
                {
                    downloadingDic.Add(url, waitingDownloadDic[keyInList]);
                    RemoveFirstFromDownloadQueue();
                    BeginDownload(url, file, fileSize, keyInList);
                }

            }

            yield return new WaitForEndOfFrame();

        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Both paths are made absolute, and the path must start with the base plus a separator. With
    /// base /data, /data/a/b.zip passes, /data/../x.zip resolves to /x.zip and fails, and /data
    /// itself fails because it lacks the separator. The comparison is ordinal, so case must match.
    /// </summary>
    private static bool IsWithinFolder(string baseFolder, string path)
    {
        string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
        return full.StartsWith(root, System.StringComparison.Ordinal);
    }

    private static bool IsDownloadTargetWithinFolder(string baseFolder, string key)
    {
        string file = Path.Combine(baseFolder, key).Trim();
        // Checks both the download target and the folder it unpacks into; Replace removes every
        // .zip in the path, not just the ending.
        return IsWithinFolder(baseFolder, file) && IsWithinFolder(baseFolder, file.Replace(".zip", string.Empty));
    }
    /// <summary>
    /// 下载是否完成
    /// </summary>
    public bool IsDownFinish()
    {
        // Uses >= so that a finished count above the total still ends the wait.
        return SceneLoading.finishDownloadCount >= SceneLoading.totalDownloadCount;
    }
    public bool IsUnCompressFinish()
    {
        // This check stops the worker: once the unpack count reaches its total it clears
        // threadFlag and aborts the thread, so the waiting loops in OnUpdateResource end it.
        bool flag = SceneLoading.finishUnCompressCount >= SceneLoading.totalUnCompressCount;
        if (flag)
        {
            threadFlag = false;

            //关闭解压线程
            StopUnCompressThread();
        }
        return flag;
    }

    /// <summary>
    /// 开始下载
    /// </summary>
    /// <param name="url"></param>
    /// <param name="file"></param>
    void BeginDownload(string url, string file,string file_size, string keyInList)
    {
        //启动下载
        StartCoroutine(WWWDownloadAssets(url, file, file_size, keyInList));
    }

    /// <summary>
    /// Downloads one URL; dataPath here is the local target file. A stall timer requeues the item
    /// when progress stays the same for 30 seconds. On success, zip bytes are queued for unpacking
    /// and other files are written directly, then the item leaves all tracking.
    /// </summary>
    IEnumerator WWWDownloadAssets(string url, string dataPath, string file_size, string keyInList)
    {
        float startTime = Time.realtimeSinceStartup;
        float elapsedTime = 0;

        float timeOut = 0.0f;
        using (WWW www = new WWW(url))
        {
            Debug.Log("开始WWW下载: url="+url);
            //进度通知
            float lastProgress = 0f;
            while (!www.isDone)
            {
                float progress = www.progress;
                // Estimate: a size of 1,000,000 at progress 0.4 records 400,000 bytes.
                long size = (long)(long.Parse(file_size) * progress);
              
                //以进度判断是否停滞：识别图包的大小记为0，估算的已下载大小始终为0
                if(progress == lastProgress)
                {
                    timeOut = Time.realtimeSinceStartup - startTime;
                    if (timeOut >= 30.0f)
                    {
                        Debug.Log(keyInList+" timeOut>=30.0 s :" + timeOut);

                        // On timeout the key goes back on the queue and the URL slot is freed,
                        // while the waiting entry stays, so StartDownLoad starts it again; the
                        // using block disposes the request.
                        AddItemDownloadQueue(keyInList, url);
                        downloadingDic.Remove(url);
                        yield break;
                    }
                }
                else
                {
                    startTime = Time.realtimeSinceStartup;
                }
                wwwDownloadedSizeDic[keyInList] = size;
                lastProgress = progress;
                yield return new WaitForEndOfFrame();
            }

            if (www.isDone)
            {
        
                //判断是否有错误
                if (string.IsNullOrEmpty(www.error))
                {
                    elapsedTime = Time.realtimeSinceStartup - startTime;
                    Debug.Log("下载成功:" + url + "  cost :" + elapsedTime + " seconds");

                    // An archive is detected by the URL ending. It unpacks into the local path
                    // with .zip removed, so ImageTargets/cats.zip goes into ImageTargets/cats.
                    if (url.EndsWith(".zip"))
                    {
                        ZipFileData zipData = new ZipFileData(dataPath.Replace(".zip", string.Empty), new System.IO.MemoryStream(www.bytes));
                        // Locked because the worker thread dequeues from the same queue.
                        lock (zipDataQueue)
                        {
                            zipDataQueue.Enqueue(zipData);
                        }
                    }
                    else
                    {
                        File.WriteAllBytes(dataPath, www.bytes);
                    }

                    RemoveItemFromDownloadQueue(keyInList, url);
                    waitingDownloadDic.Remove(keyInList);
                    downloadingDic.Remove(url);
                    
                    // Counts only successes; errors and timeouts requeue the item without
                    // counting.
                    SceneLoading.finishDownloadCount++;
                }
                else
                {
                    //下载文件出错
                    Debug.Log("www err=" + www.error + " url=" + url);
                    // On error the item returns to the end of the queue and its URL slot is freed;
                    // it stays in waitingDownloadDic, so it is retried.
                    AddItemDownloadQueue(keyInList, url);
                    downloadingDic.Remove(url);
                }
            }
            //释放
            www.Dispose();
        }
    }



    /// <summary>
    /// Empty callbacks passed to the extractor in UnCompressInMemory.
    /// </summary>
    private void ProgressHandlerFun(object sender, ProgressEventArgs e)
    {
    }
    private void CompletedFileHandlerFun(object sender, ScanEventArgs e)
    {
    }

    //创建解压线程
    private void StartUnCompressThread()
    {
        // Any earlier thread is aborted first, so only one worker reads zipDataQueue; the failure
        // flag is reset for each run.
        StopUnCompressThread();

        unCompressThread = new Thread(OnUnCompressUpdate);
        threadFlag = true;
        unCompressFailed = false;
        // As a background thread it does not keep the process running at exit.
        unCompressThread.IsBackground = true;
        unCompressThread.Start();
    }
    //关闭线程
    private void StopUnCompressThread()
    {
        // Aborts only a live thread; a finished thread's reference is left in place and replaced
        // on the next start.
        if (unCompressThread != null && unCompressThread.IsAlive)
        {
            unCompressThread.Abort();
            unCompressThread = null;
        }
    }
    //解压线程工作
    private void OnUnCompressUpdate()
    {
        // Checks about every millisecond while threadFlag is set. Each archive is extracted while
        // the queue lock is held, so a download that finishes meanwhile waits for the lock before
        // it can enqueue.
        while (threadFlag)
        {
            lock (zipDataQueue)
            {
                if (zipDataQueue.Count > 0)
                {
                    ZipFileData zipData = zipDataQueue.Dequeue();
                    //包损坏或密码错误时记为已处理，等待的协程才能结束
                    try
                    {
                        UnCompressInMemory(zipData.path, zipData.stream);
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log("解压失败 targetDirection=" + zipData.path + " err=" + e.Message);
                        unCompressFailed = true;
                    }

                    // Counted even when extraction throws, so finishUnCompressCount still reaches
                    // its total and the waiting coroutine can end.
                    SceneLoading.finishUnCompressCount++;
                }
            }
            Thread.Sleep(1);
        }
    }
    //解压数据
    private void UnCompressInMemory(string targetDirectory, System.IO.Stream stream)
    {
        // Runs on the worker thread; the target folder is created before extraction.
        Debug.Log("开始解压 targetDirection=" + targetDirectory);

        if (!Directory.Exists(targetDirectory))
        {
            Directory.CreateDirectory(targetDirectory);
        }
       
        // Extracts with AppConst.ZipPwd; the 0.1 interval and both handlers go to empty callbacks
        // here.
        ShapZipUtil.ExtractZipFile(
            stream, targetDirectory, AppConst.ZipPwd, new ProgressHandler(this.ProgressHandlerFun), 0.1,
            new CompletedFileHandler(this.CompletedFileHandlerFun));

        // The memory stream is closed here, after extraction, so the bytes taken from the WWW are
        // released.
        if (stream != null)
        {
            stream.Close();
            stream.Dispose();
        }
        System.GC.Collect();
        System.GC.Collect(1);
    }

    /// <summary>
    /// 从本地文件加载
    /// </summary>
    void LoadFromLocal()
    {
        // Sets the loading state and starts InitializeGame as a separate coroutine, so the caller
        // returns at once.
        SceneLoading.loadingstate = SceneLoading.LoadingState.loadgame;
        
        StartCoroutine(InitializeGame());
    }

    /// <summary>
    /// 获取目录下所有文件及其名字Key-value（文件名，文件path)
    /// </summary>
    /// <param name="marksDirectory"></param>
    /// <returns></returns>
    public Dictionary<string, string> GetDirectoryName_FileDic(string marksDirectory)
    {
        // A missing folder gives an empty dictionary rather than an exception, so a target name
        // with no unpacked folder creates no targets.
        if (!Directory.Exists(marksDirectory))
            return new Dictionary<string, string>();

        return GetAllImagesFiles(marksDirectory);
    }

    /// <summary>
    /// 获取目录下所有图片文件（文件名，文件path)
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    private Dictionary<string, string> GetAllImagesFiles(string path)
    {
        // Only the top folder is scanned, and keys are names without extension. Add throws when
        // two images share a name, such as a.jpg and a.png, and the extension test is
        // case-sensitive, so .JPG is skipped.
        Dictionary<string, string> allFiles = new Dictionary<string, string>();
        string[] files = Directory.GetFiles(path);

        foreach (string filepath in files)
        {
            //获取文件扩展名
            if (Path.GetExtension(filepath) == ".jpg" || Path.GetExtension(filepath) == ".bmp" || Path.GetExtension(filepath) == ".png")
            {
                allFiles.Add(Path.GetFileNameWithoutExtension(filepath), filepath);
            }
        }

        return allFiles;
    }

    public void ClearTexture(string marksDirectory)
    {
        // Deletes every .jpg, .bmp and .png directly in the folder; unlike
        // GetDirectoryName_FileDic it throws when the folder is missing.
        Dictionary<string, string> dic = GetAllImagesFiles(marksDirectory);

        foreach (var item in dic)
        {
            File.Delete(item.Value);
        }
    }

    /// <summary>
    /// 动态创建 ImageTarget 
    /// </summary>
    /// <returns></returns>
    private IEnumerator DynamicCreateImageTarget()
    {
        // Instantiates the EasyAR startup prefab and pauses every tracker. For each name in
        // imageTargetNamesList it then creates one ImageTarget per image in that name's folder,
        // bound to the trackers in rotation, and afterwards restarts tracking. globeMakerCount and
        // finishLoadCount rise once per name, which InitializeGame waits on.
        Debug.Log("DynamicCreateImageTarget Start !!");

        // Everything created here goes under this new root object.
        GameObject easyar_parentGO = new GameObject("easyar_temp");
       
        globeMakerCount = 0;

        imageTargetDic.Clear();

        //创建EasyAR_Startup

        #region

        string easyar_name = "EasyAR_Startup";
        string easyar_path = "Prefabs/" + easyar_name;

        ResourceRequest resourceRequest = Resources.LoadAsync<GameObject>(easyar_path);
        while (!resourceRequest.isDone)
        { yield return 0; }

        GameObject easyar_go = Instantiate(resourceRequest.asset) as GameObject;
        if (easyar_go == null)
        {
            UnityEngine.Debug.LogError("从Resources文件夹中创建游戏对象失败，path=" + easyar_path);
        }
        else
        {
            easyar_go.name = easyar_name;
            easyar_go.transform.parent = easyar_parentGO.transform;
        }

        #endregion

        // One load step for the startup prefab, part of the 2 + names total that InitializeGame
        // sets.
        SceneLoading.finishLoadCount++;
        //创建ImageTargets
        #region 

        GameObject easyar_imagetargets = new GameObject("imagetargets_temp");
        //设置父亲
        easyar_imagetargets.transform.SetParent(easyar_parentGO.transform);
        //现暂停所有识别图跟踪
        for (int i = 0; i < EasyAR.ARBuilder.Instance.ImageTrackerBehaviours.Count; i++)
        {
            EasyAR.ImageTrackerBaseBehaviour tracker = EasyAR.ARBuilder.Instance.ImageTrackerBehaviours[i];
            // Tracking is stopped while targets are added and bound, and is started again after
            // the last name.
            tracker.StopTrack();
        }
        // Takes the first AR camera, which must exist; RenderReality is switched off here and not
        // turned back on in this method.
        EasyAR.ARCameraBaseBehaviour augmenter = EasyAR.ARBuilder.Instance.ARCameraBehaviours[0];
        augmenter.RenderReality = false; 

        //加载资源
        string imagetargetPrefabPath = @"Prefabs/ImageTargets/";
          
        string imagetargetMakerPath = Util.PersistentDataPath + "ImageTargets/";

        Debug.Log("GetPersistentDataPath()=" + Util.GetPersistentDataPath()+",,,,Util.PersistentDataPath="+ Util.PersistentDataPath);

        Debug.Log("222imageTargetNamesList.Count ====" + imageTargetNamesList.Count);
        for (int j = 0; j < imageTargetNamesList.Count; j++)
        {

            string types = imageTargetNamesList[j];

            // Each target name has its own folder of unpacked images, which the main-menu download
            // path fills.
            string makers_path = imagetargetMakerPath + types + "/";

            Dictionary<string, string> imageTargetName_FileDic = GetDirectoryName_FileDic(makers_path);

            // Reset for each name, so each group binds from tracker 0; with 3 trackers and 5
            // images the order is 0, 1, 2, 0, 1.
            int trackerIndex = 0;

            Debug.Log("创建文件夹makers_path=" + makers_path + "下的makers ,共有" + imageTargetName_FileDic.Count + "个");

            //创建所有存储好了的ImageTargets
            foreach (KeyValuePair<string, string> obj in imageTargetName_FileDic)
            {
                //ImageTarget名字
                string prefab_name = obj.Key;
                //获取预制件路径
                string prefab_path = imagetargetPrefabPath + prefab_name;
                // The prefab is found in Resources by the image's base name, so
                // ImageTargets/cats/lion.jpg loads Prefabs/ImageTargets/lion.
                Debug.Log("prefab_path:" + prefab_path);
                //创建
                resourceRequest = Resources.LoadAsync<GameObject>(prefab_path);

                while (!resourceRequest.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }
                GameObject imagetarget = Instantiate(resourceRequest.asset) as GameObject;
                if (imagetarget == null)
                {
                    UnityEngine.Debug.LogError("从Resources文件夹中创建游戏对象失败，path=" + prefab_path);
                }
                else
                {
                    Debug.Log("trackerIndex:" + trackerIndex + ", max=" + EasyAR.ARBuilder.Instance.ImageTrackerBehaviours.Count);
                    EasyAR.ImageTrackerBaseBehaviour tracker = EasyAR.ARBuilder.Instance.ImageTrackerBehaviours[trackerIndex];
                    trackerIndex++;
                    if (trackerIndex >= EasyAR.ARBuilder.Instance.ImageTrackerBehaviours.Count)
                        trackerIndex = 0;

                    // The group prefix keeps the same image name in two groups distinct;
                    // imageTargetDic.Add still throws on a repeat within one group.
                    imagetarget.name = types+"_"+prefab_name;
                    imagetarget.transform.SetParent(easyar_imagetargets.transform);

                    EasyAR.EasyImageTargetBehaviour imgTarget = imagetarget.GetComponent<EasyAR.EasyImageTargetBehaviour>();
                    if (imgTarget == null)
                    {
                        imgTarget = imagetarget.AddComponent<EasyAR.EasyImageTargetBehaviour>();
                    }
                    imgTarget.Name = imagetarget.name;
                    imgTarget.Path = obj.Value;
                    // The image is read from its absolute path in persistent data rather than from
                    // packaged assets.
                    imgTarget.Storage = EasyAR.StorageType.Absolute;
                    imgTarget.Bind(tracker);
                    imageTargetDic.Add(imgTarget.Name, imgTarget);

                    Debug.Log("创建成功=" + imagetarget.name);
                }
            }

            // Counted for every name, including names whose folder held no images, so
            // InitializeGame's wait always ends once the loop completes.
            globeMakerCount++;

            SceneLoading.finishLoadCount++;
            yield return new WaitForEndOfFrame();
        }

        #endregion

        //恢复所有识别图跟踪
        for (int i = 0; i < EasyAR.ARBuilder.Instance.ImageTrackerBehaviours.Count; i++)
        {
            EasyAR.ImageTrackerBaseBehaviour tracker = EasyAR.ARBuilder.Instance.ImageTrackerBehaviours[i];
            tracker.StartTrack();
        }

        Debug.Log("globeMakerCount=" + globeMakerCount);
    }






    /// <summary>
    /// Initializes the game.
    /// </summary>
    /// <returns>The game.</returns>
    protected IEnumerator InitializeGame()
    {
        // Last step of every load path: builds what the next scene needs, loads it additively,
        // unloads the loading scene and records the current scene.
        Debug.Log("所有资源文件下载完成，可以开始创建游戏物体");

        switch (GlobalManager.nextSceneName)
        {
            case Util.SceneName.SceneMainMenu:
                SceneLoading.totalLoadCount = 1;
                GlobalManager.newVersionUpdate = false;

                // Compares only the major number: build 1.9 against remote 2.0 compares 1 with 2
                // and sets newVersionUpdate, while 1.2 against 1.9 does not. int.Parse throws on a
                // non-numeric part.
                if (int.Parse(AppConst.BuildVersion.Split('.')[0]) < int.Parse(AppConst.RemoteBuildVersion.Split('.')[0]))
                {
                    GlobalManager.newVersionUpdate = true;
                }
                SceneLoading.finishLoadCount++;
                yield return SceneManager.LoadSceneAsync(Util.SceneName.SceneMainMenu, LoadSceneMode.Additive);

                SceneMgr.Instance.UnloadLastScene(Util.SceneName.SceneLoading);
                
                GlobalManager.currentSceneName = GlobalManager.nextSceneName;

                System.GC.Collect();
                System.GC.Collect(1);
                break;
            case Util.SceneName.SceneVerification:
                SceneLoading.totalLoadCount = 1;
                SceneLoading.finishLoadCount++;

                // Verification loads through SceneMgr rather than directly, then the loading scene
                // is unloaded.
                yield return StartCoroutine(SceneMgr.Instance.ChangeScene(Util.SceneName.SceneVerification, false));
                SceneMgr.Instance.UnloadLastScene(Util.SceneName.SceneLoading);

                GlobalManager.currentSceneName = GlobalManager.nextSceneName;

                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                System.GC.Collect(1);
                break;
            case Util.SceneName.SceneGame:
                //先等待AssetBundleManager初始化完成，再创建ImageTarget和模式预制体
                AssetBundleLoadManifestOperation request = AssetBundleManager.Initialize();
                if (request != null)
                    yield return StartCoroutine(request);

                // Two fixed steps, for the startup prefab and for mode0, plus one per target name,
                // matching the increments made in DynamicCreateImageTarget and below.
                SceneLoading.totalLoadCount = 2 + imageTargetNamesList.Count;

                //创建imagetarget
                StartCoroutine(DynamicCreateImageTarget());

                //等待imagetarget创建完成再继续执行
                while (globeMakerCount < imageTargetNamesList.Count)
                {
                    // Waits until the creation coroutine has finished every name before the mode
                    // prefab is built.
                    yield return new WaitForEndOfFrame();
                }

                //模式0
                {
                    GameObject parentGo = new GameObject("earth_temp");
                    yield return StartCoroutine(GenerateModePrefab("mode0", parentGo));
                }

                // mode0 is recorded as finished after its prefab has been built.
                GlobalManager.Instance.SaveFinishState("mode0");

                SceneLoading.finishLoadCount++;

                float startTime = Time.realtimeSinceStartup;

                yield return SceneManager.LoadSceneAsync(Util.SceneName.SceneGame, LoadSceneMode.Additive);
               
                float elapsedTime = Time.realtimeSinceStartup - startTime;
                Debug.Log("ChangeScene(SceneGame) Finished loading  " + elapsedTime + " seconds");

                SceneMgr.Instance.UnloadLastScene(Util.SceneName.SceneLoading);
                GlobalManager.currentSceneName = GlobalManager.nextSceneName;

                Resources.UnloadUnusedAssets();

                System.GC.Collect();
                System.GC.Collect(1);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 初始化AssetBundleManager
    /// </summary>
   public IEnumerator AssetBundleInit()
    {
        AssetBundleLoadManifestOperation request = AssetBundleManager.Initialize();
        if (request != null)
            yield return StartCoroutine(request);
    }

    /// <summary>
    /// 根据名字加载模式对应的预制体
    /// </summary>
    /// <param name="mode_name"></param>
    /// <returns></returns>
    public IEnumerator GenerateModePrefab(string mode_name, GameObject parentGo)
    {
        // Looks up mode_name in modeDic; index 0 is the prefab's relative path and also the bundle
        // name, and its last path segment is the asset name, so bundles/earth/earth_prefab gives
        // earth_prefab. An unknown mode or a missing file does nothing.
        List<string> mode_list;  //存储模式文件内容

        if (modeDic.ContainsKey(mode_name))  //根据mode_name匹配modeDic字典
        {
            mode_list = modeDic[mode_name];

            string mode_prefab_path = Util.PersistentDataPath + mode_list[0];  //文件列表第一个为预制件

            if (File.Exists(mode_prefab_path))
            {
                string assetbundle_name = mode_list[0];
                string asset_name = assetbundle_name.Substring(assetbundle_name.LastIndexOf("/") + 1);

                yield return StartCoroutine(ResourcesManager.Instance.InstantiateGameObjectAsync(assetbundle_name, asset_name, parentGo, mode_name));
            }
        }
    }

    public IEnumerator InstantiateGameObjectAsync(string assetBundleName, string assetName, GameObject parent, string go_name = "GameObject")
    {
        // Loads through AssetBundleManager, which InitializeGame or AssetBundleInit must have set
        // up first.
        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject));

        
        if (request == null)
        {
            Debug.Log("request == null ?? ");
            // A null request returns here, before the bundle is unloaded.
            yield break;
        }

        yield return StartCoroutine(request);

        GameObject prefab = request.GetAsset<GameObject>();

        if (prefab != null)
        {
            GameObject go = Instantiate<GameObject>(prefab);
            // The default go_name "GameObject" means the object is named after the asset; any
            // other value names it directly.
            if (go_name == "GameObject")
            {
                go.name = assetName;
            }
            else
            {
                go.name = go_name;
            }
            go.transform.parent = parent.transform;
        }

        // The bundle is unloaded after instantiation, and also when the asset came back null.
        UnloadAssetBundle(assetBundleName);
    }

    public string GetRuntimePlatformFolder()
    {
        // Android and iPhone map to their own folder names; every other platform gives Windows.
        string folder = "Windows";
        if (Application.platform == RuntimePlatform.Android)
            folder = "Android";
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            folder = "iOS";
        else if (Application.platform == RuntimePlatform.WindowsEditor)
            folder = "Windows";
        return folder;
    }

    /// <summary>
    /// Releases a bundle through AssetBundleManager after its asset has been instantiated.
    /// </summary>
    public void UnloadAssetBundle(string assetBundleName)
    {
        //资源释放
        AssetBundleManager.UnloadAssetBundle(assetBundleName);
    }


    public T LoadFileFromAssetBundle<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
    {
        float startTime = Time.realtimeSinceStartup;

        // Synchronous: returns null when the bundle file is missing from persistent data.
        if (!File.Exists(Util.PersistentDataPath + assetBundleName))
        {
            Debug.Log("File : " + Util.PersistentDataPath + assetBundleName + " not found! ");
            return null;
        }
        AssetBundle assetBundle = AssetBundle.LoadFromFile(Util.PersistentDataPath + assetBundleName);
        T t = assetBundle.LoadAsset<T>(assetName);
        // Unload(false) frees the bundle but keeps the loaded asset usable by the caller.
        assetBundle.Unload(false);
        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Debug.Log("Finished LoadFileFromAssetBundle assetName:"+assetName+" in " + elapsedTime + " seconds");

        return t;
    }






    public delegate void LoadFileFromAssetBundleAsyncCallBack(Object obj);
    /// <summary>
    /// 异步从assetbundle加载资源
    /// </summary>
    /// <typeparam name="T">预制体类型</typeparam>
    /// <param name="assetBundleName">Asset bundle name.</param>
    /// <param name="assetName">Asset name.</param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public IEnumerator LoadFileFromAssetBundleAsync<T>(string assetBundleName, string assetName, LoadFileFromAssetBundleAsyncCallBack callback) where T : UnityEngine.Object
    {
        // Same as LoadFileFromAssetBundle, spread over frames. The callback gets request.asset,
        // and is not called when the file is missing; the bundle is unloaded with false after the
        // callback.
        float startTime = Time.realtimeSinceStartup;

        if (!File.Exists(Util.PersistentDataPath + assetBundleName))
        {
            Debug.Log("File : " + Util.PersistentDataPath + assetBundleName + " not found! ");
            yield break;
        }
        AssetBundleCreateRequest abcr = AssetBundle.LoadFromFileAsync(Util.PersistentDataPath + assetBundleName);
        while (!abcr.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        AssetBundle assetBundle = abcr.assetBundle;

        AssetBundleRequest request = assetBundle.LoadAssetAsync<T>(assetName);
        while (!request.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        callback(request.asset);
        assetBundle.Unload(false);

        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Debug.Log("Finished LoadFileFromAssetBundleAsync"+ elapsedTime +" seconds");
    }
}
