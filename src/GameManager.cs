/*
 * Drives an EasyAR scene in which a globe-like model follows a tracked image and falls back to a
 * preset pose when tracking is lost. Initialize runs one frame after start. It moves the temporary
 * EasyAR and earth objects under this manager's roots, builds the mode buttons from
 * ResourcesManager's dictionaries and loads the default mode. Each FixedUpdate scans the image
 * targets: an active one pulls earthRoot onto it, and one second without a target eases earthRoot
 * and the earth camera back to the saved pose. SwitchModeAndGenerate rebuilds a mode's model from
 * asset bundles, and SwitchMode runs the solar-system and earth-moon managers' leave and init
 * hooks. Tapping a child opens a popup whose flag, text and audio bundles are tracked by key and
 * unloaded together in ClearPopUpWindow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using EasyAR;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// GameManager在加载AR后不会被销毁，所以ModeSelect中跳转为ShareScene，准备一个空场景
/// </summary>

public class GameManager : GameManagerBase
{
    /// <summary>
    /// Set in Awake, so Instance is null until this component has awakened; if several exist, the
    /// last one to awaken wins.
    /// </summary>
    private static GameManager _Instance;
    public GameObject modeSelectBar;
    public GameObject modeScrollbar;
    public GameObject modeContent;
    public GameObject makerTip;
    public GameObject switchIngEffect;
    public GameObject starsParticle;
    public GameObject realiyImage;

    /// <summary>
    /// Filled in Initialize from ui/switch/R1 upwards; the loop bound is this array's length, so
    /// its size of 12 decides how many sprites load.
    /// </summary>
    private static Sprite[] switchSp = new Sprite[12];	//物体放置效果，图片精灵组
    private static int MAX_SWITCHINGEFFECT_FRAME = 12;	//放置效果图片总数
    /// <summary>
    /// Accumulates Time.deltaTime in UpdateSwitchingEffect and is reset to 0 each time it passes
    /// 0.1 seconds, giving one sprite step per tick.
    /// </summary>
    private static float switchingEffectTime = 0.0f;	//放置效果图片展示时间
    public static Frame arframe;

    /// <summary>
    /// Found in InitializeEasyAR under the AR render camera; HideEarth turns it on and
    /// AttachToTarget turns it off, so it is visible while no model is shown on a target.
    /// </summary>
    private GameObject scanEffectGo;
    public Dictionary<string, GameObject> earthDic = new Dictionary<string, GameObject>();  //模式集合

    private static Transform guiTransform;      //Canvas的引用

    /// <summary>
    /// The mode model under earthRoot. Its GameObject name is compared with the AppConst mode names
    /// throughout, so that name, not currentMode, selects the per-mode behaviour in the popup,
    /// exhibition and FixedUpdate code.
    /// </summary>
    public static GameObject currentEarth;    //当前模式Earth模型
    /// <summary>
    /// Created in Initialize at the origin of dimension2 and gets a Camera component on the first
    /// popup or exhibition. CleanDimension2Children skips it by reference, so it survives mode
    /// switches.
    /// </summary>
    public static GameObject rttCameraGo;
    /// <summary>
    /// The copy of the selected object that the render-texture camera frames; assigned in
    /// ShowPopUpWindow and placed under a d_earth_root chain in dimension2.
    /// </summary>
    public static GameObject rttCloneGo;

    /// <summary>
    /// While true, Update plays the switching sprite animation and does nothing else.
    /// SwitchModeAndGenerate sets it and clears it again in its auto-show branch.
    /// </summary>
    private bool isSwitchingMode = false;     //正在切换模式？
    private static Image switchingImage;          //切换模式的Image组件引用
    private static int switchIngEffectFrame;    //切换模式的帧索引
    /// <summary>
    /// True when no return animation is pending. Attaching to a target and every real mode change
    /// set it to false, and DetachToTarget sets it back to true once the camera has arrived. While
    /// it is true and no target is active, FixedUpdate stops early.
    /// </summary>
    private bool fitFinishFlag = true;

    /// <summary>
    /// The model object of the current mode; InitializeEarth and SwitchModeAndGenerate both point
    /// currentEarth at it.
    /// </summary>
    private GameObject generatedEarthGo;        //生成的Earth模型，对应EarthMode预设
    /// <summary>
    /// The pose of earthRoot captured in Initialize after the first frame. HideEarth snaps back to
    /// it, and DetachToTarget eases back to it with longitude added to its yaw.
    /// </summary>
    private Vector3 earthBackupPostion;
    private Quaternion earthBackupRotation;
    private Vector3 earthBackupScale;

    /// <summary>
    /// Copied each FixedUpdate from the TargetData of the active image target, if it has one;
    /// DetachToTarget adds it to the backup yaw when returning.
    /// </summary>
    private float longitude = 0.0f;             //识别到的地球仪子物体数据
    private float latitude = 0.0f;
    private bool isTackoff = false;             //识别图位置丢失计数
    /// <summary>
    /// Seconds without an active target while the model is shown. Reset to 0 on attach and on a
    /// real mode change; once it reaches 1.0 the detach animation runs every fixed step.
    /// </summary>
    private float lostTargetTime = 0;           //识别图丢失时间计数器
    /// <summary>
    /// The scale a child had before ScaleSelectedGo enlarged it on press; restored on release and
    /// then reset to zero.
    /// </summary>
    private Vector3 childrenBackupScale;

    [HideInInspector]
    public float smoothTime = 0.5f;             //相机当前位置到目标位置花费的时间（越小越快）
    [HideInInspector]
    public bool popupWindowFlag = false; 		//弹出窗口显示状态
    /// <summary>
    /// One index serves both earthDataPath.descriptionPath and earthDataPath.audioPath, so entry i
    /// of each list belongs to the same page.
    /// </summary>
    private int descriptionIndex = 0;           //详情索引
    private int audioIndex = 0;                 //音频索引
    /// <summary>
    /// The EarthDataPath of the object whose popup is open; it supplies every asset path used by
    /// the popup and is set back to null when the popup closes.
    /// </summary>
    private EarthDataPath earthDataPath;

    /// <summary>
    /// Gates FixedUpdate. Initialize sets it after its first yield, and the rest of Initialize runs
    /// without another yield, so no FixedUpdate sees the roots or backups half set up.
    /// </summary>
    private bool _GameUpdateFlag = false;

    /// <summary>
    /// Recreated on every ShowPopUpWindow under PopUpPanel and destroyed in ClearPopUpWindow;
    /// popUpWindowAudio is its component and queues or plays the popup's sign, description and page
    /// audio.
    /// </summary>
    private GameObject popUpAudioGo;
    private PopUpWindowAudio popUpWindowAudio;
    /// <summary>
    /// Taken from the SoundAudio child of guiRoot on each popup open; soundAudio plays the object's
    /// sound clip right away rather than queueing it.
    /// </summary>
    private GameObject soundAudioGo;
    private SoundAudio soundAudio;
    /// <summary>
    /// True for every FixedUpdate step in which an image target is active. FixedUpdate uses it to
    /// run the leave hooks only on the first step of an attach and to pause the earth-moon rotation
    /// while attached.
    /// </summary>
    public bool isAttachingTarget = false;      //是否正在追踪目标

    /// <summary>
    /// Starts empty, so the first SwitchMode call with any non-empty name runs the init hooks;
    /// SwitchModeAndGenerate also uses it to find and destroy the old model by name.
    /// </summary>
    private string currentMode = string.Empty;  //当前模式名称

    /// <summary>
    /// key:popUpWindowRemoveableABDic assetBundleKey
    /// value:popUpWindowRemoveableABDic assetBundleElementName
    /// </summary>
    private Dictionary<string, string> popupWindowRemoveableABDic = new Dictionary<string, string>();
    /// <summary>
    /// 魔方模式选择的数量
    /// </summary>
    /// <param name="num"></param>
    public delegate void SetMaxToggleNum(int num);
    /// <summary>
    /// Raised in ShowPopUpWindow with the number of description entries when the opened object has
    /// at least one, so listeners can size their page toggles.
    /// </summary>
    public event SetMaxToggleNum setMaxToggleNumEvent;
    /// <summary>
    /// Returns the component registered in Awake.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            return _Instance;
        }
    }
    /// <summary>
    /// Wraps _GameUpdateFlag; FixedUpdate returns at once while it is false.
    /// </summary>
    public bool GameUpdateFlag
    {
        get
        {
            return _GameUpdateFlag;
        }
        set
        {
            _GameUpdateFlag = value;
        }
    }

    /// <summary>
    /// Registers this component as the singleton before any Start runs, so other scripts can reach
    /// Instance from their own Start.
    /// </summary>
    private void Awake()
    {
        _Instance = this;
    }

    /// <summary>
    /// Overrides the base-class hook and moves all setup into the Initialize coroutine so that it
    /// can wait a frame first.
    /// </summary>
    protected override void ChildStart()
    {
        StartCoroutine(Initialize());
    }

    // 协程：等待一帧画面更新结束后执行
    public IEnumerator Initialize()
    {
        // Real time is used only for the timing log at the end.
        float startTime = Time.realtimeSinceStartup;
        // Waiting for the end of the first frame lets the scene's Start calls run before
        // earthRoot, guiRoot and the temporary objects are read.
        yield return new WaitForEndOfFrame();
        // Set before the rest of the setup, but nothing below yields, so FixedUpdate cannot run
        // until this whole step has finished.
        GameUpdateFlag = true;
        // The saved pose is the one earthRoot has after the first frame, before any target has
        // been seen.
        earthBackupPostion = earthRoot.transform.position;
        earthBackupRotation = earthRoot.transform.rotation;
        earthBackupScale = earthRoot.transform.localScale;

        guiTransform = guiRoot.transform;
        // The render-texture camera object starts at the dimension2 origin without a Camera;
        // ShowPopUpWindow and SelectedGoExhibition add and set up the Camera when first needed.
        rttCameraGo = new GameObject("rttCamera");
        rttCameraGo.transform.parent = dimension2.transform;
        rttCameraGo.transform.localPosition = Vector3.zero;

        InitializeEarth();

        InitializeEasyAR();

        // The current sprite's runtime type is passed to Resources.Load so each R1 to R12 asset is
        // loaded as a sprite; an asset that is missing or of another type leaves a null entry.
        switchingImage = switchIngEffect.transform.Find("Image").GetComponent<Image>();
        for (int a = 0; a < switchSp.Length; a++)
        {
            // With a = 0 this loads ui/switch/R1, and with a = 11 it loads ui/switch/R12.
            switchSp[a] = Resources.Load("ui/switch/R" + (a + 1), switchingImage.sprite.GetType()) as Sprite;
        }
        // The audit flag is stored as text, so only the exact string "true" shows the marker tip;
        // FixedUpdate hides the tip again once a target is seen.
        if (GlobalManager.auditFlag == "true")
        {
            makerTip.SetActive(true);
        }

        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Debug.Log(" GameManager  Initialize " + " " + elapsedTime + " " + "seconds");
    }

    /// <summary>
    /// 初始化Easy
    /// </summary>
    protected void InitializeEasyAR()
    {
        // The EasyAR startup object and the image-target container are moved under arRoot before
        // their temporary parent is destroyed; destroying the parent first would also destroy
        // them.
        GameObject easyGo = GameObject.Find("easyar_temp");
        GameObject virtual_easyGo = easyGo.transform.Find("EasyAR_Startup").gameObject;
        virtual_easyGo.transform.parent = arRoot.transform;

        GameObject virtual_imageTargetGo = easyGo.transform.Find("imagetargets_temp").gameObject;
        virtual_imageTargetGo.transform.parent = arRoot.transform;
        // Renamed so the container is found as ImageTargets under arRoot from now on.
        virtual_imageTargetGo.name = "ImageTargets";

        GameObject.DestroyObject(easyGo);

        // Only the first AR camera behaviour is set up; RenderReality true makes it draw the
        // camera feed.
        ARCameraBaseBehaviour arCameraBaseBehaviour = ARBuilder.Instance.ARCameraBehaviours[0];
        arCameraBaseBehaviour.RenderReality = true;
        // The scan edge effect must exist at this exact path under the startup object moved above.
        scanEffectGo = arRoot.transform.Find("EasyAR_Startup/ARCamera/RenderCamera/ScanEdge").gameObject;
    }

    /// <summary>
    /// 初始化生成Earth
    /// </summary>
    protected void InitializeEarth()
    {
        Debug.Log(" InitializeEarth   begin!!");
        //从AB包组装的临时地球
        GameObject tempEarthGo = GameObject.Find("earth_temp");
        // Clearing the dictionary and destroying any earlier model lets this method start from an
        // empty state if it runs again.
        earthDic.Clear();
        DestroyImmediate(generatedEarthGo);
        generatedEarthGo = null;

        // The default mode's model is looked up inside the temporary earth object that was
        // assembled from the asset bundle.
        Transform tempEarth = tempEarthGo.transform.Find(AppConst.defaultMode);
        if (tempEarth != null)
        {
            // If earthRoot already holds a model with that name, it is reused, and the temporary
            // copy is removed with tempEarthGo at the end of this method.
            Transform rootEarth = earthRoot.transform.Find(AppConst.defaultMode);
            if (rootEarth == null)
            {
                // Reparenting moves the model out of tempEarthGo, so the DestroyObject call at the
                // end does not remove it.
                tempEarth.SetParent(earthRoot.transform);
                generatedEarthGo = tempEarth.gameObject;
            }
            else
            {
                generatedEarthGo = rootEarth.gameObject;
            }
            currentEarth = generatedEarthGo;
            if (generatedEarthGo != null)
            {
                // currentMode is still empty on the first call, so this runs the init hooks of the
                // default mode and adds its colliders.
                SwitchMode(AppConst.defaultMode);
            }
        }

        Debug.Log("########### childcount = " + earthRoot.transform.childCount);
        // attach the modes of scroll panel dynamically 
        int index = 0;
        // One button is built per modeDic entry, and the running index sets its slot, icon and
        // mode name, so buttons follow the dictionary's enumeration order.
        foreach (KeyValuePair<string, List<string>> mode in ResourcesManager.Instance.modeDic)
        {
            string _key = mode.Key;
            List<string> _refList = mode.Value;
            // modeSizeDic must hold every key of modeDic, because its indexer throws
            // KeyNotFoundException for a missing key.
            List<string> _sizeList = ResourcesManager.Instance.modeSizeDic[_key];

            // 0表示ab包地址
            string mode_prefab_address = _refList[0];
            string mode_prefab_path = Util.PersistentDataPath + _refList[0];
            Debug.Log("mode_prefab_path=" + mode_prefab_path);
            // The first button sits at y = -104 and each later one (button height + 25) lower;
            // with a height of 100, index 0 sits at -104, index 1 at -229 and index 2 at -354.
            Vector2 startPostion = new Vector2(0f, -104f);
            Vector2 iconSize = Vector2.zero;
            float border = 25f;


            //从Resource文件夹中生成模式toggle，预设中脚本绑定模式名称
            string resourceName = "Button_Mode";
            string resourcePath = "ui/" + resourceName;
            // The button prefab comes from Resources and carries a ModeData script plus Comingsoon
            // and Download child badges.
            GameObject item = Instantiate<GameObject>(Resources.Load<GameObject>(resourcePath));
            Transform Comingsoon = item.transform.Find("Comingsoon");
            Transform Download = item.transform.Find("Download");

            if (item == null)
            {
                Debug.LogError("从Resources文件夹中创建游戏对象失败，path=" + resourcePath);
            }
            else
            {
                // Buttons are named Button_Mode0, Button_Mode1 and so on in enumeration order.
                item.name = resourceName + index;
                item.transform.SetParent(modeContent.transform);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                RectTransform itemTransform = item.transform as RectTransform;
                // The height is read from the prefab's sizeDelta before SetNativeSize below, so
                // the layout spacing uses the prefab size, not the icon's native size.
                iconSize = itemTransform.sizeDelta;
                itemTransform.anchoredPosition = startPostion + new Vector2(0f, (iconSize.y + border) * index * -1);

                Image icon = item.transform.GetComponent<Image>();
                // Icons are matched by position (ui/mode0, ui/mode1, and so on), not by the mode
                // key.
                icon.sprite = Resources.Load<Sprite>("ui/mode" + index);
                icon.SetNativeSize();

                ModeData modeData = item.transform.GetComponent<ModeData>();
                // The mode name stored on the button is also position based, mode0, mode1, and so
                // on, not the dictionary key.
                modeData.modeName = "mode" + index;

                // A mode is disabled when its bundle file is absent or GlobalManager reports its
                // resources as not fully downloaded. The badge then shows Comingsoon when there is
                // no address and Download when there is one.
                if (!File.Exists(mode_prefab_path) || !GlobalManager.Instance.IsDownloadedAllResource(_key))
                {
                    Button button = item.transform.GetComponent<Button>();
                    button.interactable = false;
                    if (string.IsNullOrEmpty(mode_prefab_address))
                    {
                        Comingsoon.gameObject.SetActive(true);
                    }
                    else
                    {
                        Download.gameObject.SetActive(true);
                    }
                }
            }
            //设置contentSize
            RectTransform contentSize = modeContent.transform as RectTransform;
            // The content height is recomputed on each pass, so the last pass wins: with a height
            // of 100 and three modes it is 125 * 3 + 25 = 400.
            contentSize.sizeDelta = new Vector2(contentSize.sizeDelta.x, (iconSize.y + border) * (index + 1) + border);

            index++;

            // The input component is added only if missing, so running this inside the loop still
            // adds just one.
            if (modeSelectBar.GetComponent<ModeSelectInput>() == null)
            {
                modeSelectBar.AddComponent<ModeSelectInput>();
            }
            // The scrollbar is set back to value 1 on each pass, so the list starts at that end
            // once all buttons exist.
            modeScrollbar.GetComponent<Scrollbar>().value = 1;
        }
        // Destroys the temporary earth along with any mode models that were not moved under
        // earthRoot.
        DestroyObject(tempEarthGo);
        Debug.Log(" InitializeEarth   successed!!");
    }

    /// <summary>
    ///异步切换模式并生成模型
    /// </summary>
    public IEnumerator SwitchModeAndGenerate(string mode)
    {
        // With no current model the coroutine yields once and changes nothing.
        if (currentEarth != null)
        {
            // Remembers whether the model was visible, so the switching effect, auto-show and
            // stars apply only to a model the user was already seeing.
            bool isShowing = false;
            if (currentEarth.activeSelf == true)
            {
                HideStars();
                isShowing = true;
                ShowSwitchingEffect();
            }
            // Starting the switching flag makes Update play the sprite animation while the bundle
            // work below runs across frames.
            isSwitchingMode = true;
            currentEarth.SetActive(false);
            // HideEarth also turns the scan effect on and snaps earthRoot back to its saved pose.
            HideEarth();
            // The old model is removed at once by its mode name, so the Find(mode) below cannot
            // return it, even when the same mode is generated again.
            DestroyImmediate(earthRoot.transform.Find(currentMode).gameObject);

            // 初始化资源 
            yield return StartCoroutine(ResourcesManager.Instance.AssetBundleInit());
            // 生成模型预制
            yield return StartCoroutine(ResourcesManager.Instance.GenerateModePrefab(mode, this.earthRoot));

            generatedEarthGo = earthRoot.transform.Find(mode).gameObject;
            currentEarth = generatedEarthGo;

            if (generatedEarthGo != null)
            {
                Debug.Log("generatedEarthGo succ!!");
                // SwitchMode runs the leave and init hooks only if the name changed, but it always
                // adds colliders to the new model.
                SwitchMode(mode);
                // Only a model that was visible before is shown again right away; this is also
                // where the switching flag, the scan effect and the sprite animation are cleared.
                if (AppConst.AutoShowSwitch && isShowing)
                {
                    isShowing = false;
                    isSwitchingMode = false;
                    scanEffectGo.SetActive(false);
                    currentEarth.SetActive(true);
                    HideSwitchingEffect();
                }
                // The star particles are shown only for the aviation mode, and only while its
                // model is active.
                if (currentEarth.activeSelf == true && currentMode == AppConst.ModeName_Aviation)
                {
                    ShowStars();
                }
            }
            // Removes the AssetBundleManager object left from loading once each switch is done.
            DestroyImmediate(GameObject.Find("AssetBundleManager"));
        }
        else
        {

            yield return 0;
        }
    }

    /// <summary>
    /// 同步模式切换
    /// </summary>
    private void SwitchMode(string mode)
    {
        // Leave hooks are chosen by the old currentMode and init hooks by the new one, so
        // currentMode has to change between the two groups.
        Debug.Log(" wanna Switch mode :" + mode);
        if (currentMode != mode)
        {
            Debug.Log("切换至=>" + mode);
            //Leave==>
            if (currentMode == AppConst.ModeName_SolarSystem)
            {
                GameManagerSolarSystem.Instance.LeaveSolarSystem();
            }
            else if (currentMode == AppConst.ModeName_EarthMoon)
            {
                GameManagerEarthMoon.Instance.LeaveSolarSystem();
                GameManagerEarthMoon.Instance.HideButton();
            }

            // Set before clearing dimension2 and before the init hooks, which may rebuild
            // dimension2 content for the new mode.
            currentMode = mode;
            //清空dimension2下除rttCamera外的游戏对象
            CleanDimension2Children();

            //Init==>
            if (currentMode == AppConst.ModeName_SolarSystem)
            {
                GameManagerSolarSystem.Instance.InitSolarSystem();
            }
            else if (currentMode == AppConst.ModeName_EarthMoon)
            {
                GameManagerEarthMoon.Instance.InitSolarSystem();
                GameManagerEarthMoon.Instance.InitButton();
                GameManagerEarthMoon.Instance.ShowButton();
            }

            // Resetting the timer and clearing fitFinishFlag means that, with no target in view,
            // the next second of FixedUpdate steps is followed by a return animation to the saved
            // pose.
            lostTargetTime = 0;
            fitFinishFlag = false;
        }
        else
        {
        }
        // Runs even when the mode did not change, so colliders are checked again;
        // AddBoxColliderToCurrentEarth skips children that already have one.
        Debug.Log("切换完成 =>" + currentEarth.name);
        AddBoxColliderToCurrentEarth(currentEarth);
    }

    /// <summary>
    /// 显示切换特效
    /// </summary>
    private void ShowSwitchingEffect()
    {
        // Both counters are reset so the animation always starts from the first sprite.
        switchingEffectTime = 0.0f;
        switchIngEffectFrame = 0;
        switchIngEffect.SetActive(true);
    }

    /// <summary>
    /// 隐藏切换特效
    /// </summary>
    private void HideSwitchingEffect()
    {
        switchingEffectTime = 0.0f;
        switchIngEffectFrame = 0;
        switchIngEffect.SetActive(false);
    }

    /// <summary>
    /// 更新切换特效
    /// </summary>
    private void UpdateSwitchingEffect()
    {
        // With a 60 fps frame time of about 0.0167 seconds, the sum passes 0.1 on the seventh
        // frame, so each sprite stays up for about seven frames.
        switchingEffectTime += Time.deltaTime;
        if (switchingEffectTime > 0.1f)
        {
            switchingEffectTime = 0.0f;
            // This advances one sprite per 0.1 s and wraps to frame 0 after the last sprite.
            if (switchIngEffectFrame < switchSp.Length)
            {
                switchingImage.sprite = switchSp[switchIngEffectFrame];
                switchIngEffectFrame++;
            }
            else
            {
                switchIngEffectFrame = 0;
            }
        }
    }
    /// <summary>
    /// 显示星空效果
    /// </summary>
    private void ShowStars()
    {
        // The star particles are turned on only from the aviation checks in SwitchModeAndGenerate
        // and AttachToTarget.
        starsParticle.SetActive(true);
    }
    /// <summary>
    /// 隐藏星空效果
    /// </summary>
    public void HideStars()
    {
        starsParticle.SetActive(false);
    }

    /// <summary>
    /// 清空dimension2下除rttCamera外的游戏对象
    /// </summary>
    public void CleanDimension2Children()
    {
        // Looked up by the object name Dimension2 on every call, not through the dimension2 field.
        GameObject Dimension2 = GameObject.Find("Dimension2");
        List<GameObject> needDestroyGoList = new List<GameObject>();

        // GetComponentsInChildren returns the root first and then active descendants, so the root
        // and the render camera are filtered out by reference and everything else is collected
        // before any destruction starts.
        Transform[] children = Dimension2.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            if (child.gameObject != Dimension2
                && child.gameObject != rttCameraGo)
            {
                needDestroyGoList.Add(child.gameObject);
            }
        }

        foreach (GameObject goTempObject in needDestroyGoList)
        {
            DestroyImmediate(goTempObject);
        }
        needDestroyGoList.Clear();
        // Unloading unused assets and forcing a collection frees what the destroyed preview
        // objects held.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    /// <summary>
    /// 分别切换滚动条、详情及音频
    /// </summary>
    /// <param name="index"></param>
    public void SwitchCountryDescription(int index)
    {
        // Changes the popup to page index, loading its text and restarting its audio; an index at
        // or beyond the description count leaves the popup unchanged.
        descriptionIndex = index;
        Debug.Log("====descriptionIndex=" + descriptionIndex);
        // The popup is found by path under guiRoot on each call.
        GameObject popUpPanel = guiRoot.transform.Find("Canvas/PopUpPanel").gameObject;
        GameObject TextSV = popUpPanel.transform.Find("TextScrollView").gameObject;

        //减少点击，获取/取得可摧毁的资源
        if (descriptionIndex < earthDataPath.descriptionPath.Count)
        {
            // Every asset path follows one rule: strip Assets/, cut at the first dot and
            // lowercase. For example Assets/Info/Item01.txt gives the key info/item01 and the
            // element name item01.
            string assetpath = earthDataPath.descriptionPath[descriptionIndex];
            if (assetpath.Length > 0)
            {
                assetpath = assetpath.Replace("Assets/", string.Empty);
                string[] assetpaths = assetpath.Split('.');
                string assetBundleKey = assetpaths[0].ToLowerInvariant();
                string assetBundleElementName = assetBundleKey.Substring(assetBundleKey.LastIndexOf("/") + 1);
                // The key is recorded even if the load returns null, so ClearPopUpWindow still
                // unloads that bundle.
                TextAsset textAsset = ResourcesManager.Instance.LoadFileFromAssetBundle<TextAsset>(assetBundleKey, assetBundleElementName);
                // Dictionary.Add throws on a duplicate key, so each key is checked before it is
                // recorded.
                if (!popupWindowRemoveableABDic.ContainsKey(assetBundleKey))
                {
                    popupWindowRemoveableABDic.Add(assetBundleKey, assetBundleElementName);
                }

                if (textAsset != null)
                {
                    TextSV.SetActive(true);
                    // The scrollbar is reset only when it is active, so the new page starts from
                    // the same end as the first page does.
                    Scrollbar scroll = TextSV.transform.GetComponentInChildren<Scrollbar>();
                    if (scroll != null && scroll.isActiveAndEnabled)
                    {
                        scroll.value = 1;
                    }

                    Transform textItem = TextSV.transform.Find("Viewport/Content");
                    Text tex = textItem.GetComponent<Text>();
                    tex.text = textAsset.text;
                }
            }

            // audioPath is read with the same index, so it needs at least as many entries as
            // descriptionPath.
            assetpath = earthDataPath.audioPath[descriptionIndex];
            if (assetpath.Length > 0)
            {
                assetpath = assetpath.Replace("Assets/", string.Empty);
                string[] assetpaths = assetpath.Split('.');
                string assetBundleKey = assetpaths[0].ToLowerInvariant();
                string assetBundleElementName = assetBundleKey.Substring(assetBundleKey.LastIndexOf("/") + 1);
                // The current page's clip stops before the new one is requested, so audio from two
                // pages never overlaps.
                popUpWindowAudio.StopAudioClip();
                popUpWindowAudio.PlayAsyncAudio(assetBundleKey, assetBundleElementName);
                if (!popupWindowRemoveableABDic.ContainsKey(assetBundleKey))
                {
                    popupWindowRemoveableABDic.Add(assetBundleKey, assetBundleElementName);
                }
            }
            else
            {
                // A page with an empty audio path silences the audio of the previous page.
                popUpWindowAudio.StopAudioClip();
            }
        }
        else
        {
        }


    }

    /// <summary>
    /// Stops and drops the object sound clip; the next ShowPopUpWindow fetches the SoundAudio
    /// component again.
    /// </summary>
    public void ClearPopUpSoundEffect()
    {

        soundAudio.StopAudioClip();
        soundAudio.ClearAudioClip();
        soundAudio = null;
    }
    /// <summary>
    /// 清空弹出框
    /// </summary>
    public void ClearPopUpWindow()
    {

        // Stops and clears the popup audio before its object is destroyed, then forgets both
        // references; the next open builds new ones.
        popUpWindowAudio.StopAudioClip();
        popUpWindowAudio.Clear();
        DestroyImmediate(popUpAudioGo);
        popUpAudioGo = null;
        DestroyImmediate(popUpWindowAudio);
        popUpWindowAudio = null;
        soundAudioGo = null;


        // Each bundle key recorded while the popup was open is unloaded once; the element names
        // are not needed for unloading.
        foreach (KeyValuePair<string, string> data in popupWindowRemoveableABDic)
        {

            string assetBundleKey = data.Key;
            string assetBundleElementName = data.Value;

            ResourcesManager.Instance.UnloadAssetBundle(assetBundleKey);
        }
        // Emptying the dictionary means the next popup only tracks its own bundles.
        popupWindowRemoveableABDic.Clear();

        // The unloads above can leave assets with no owner, so they are released here.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// 展现弹出框
    /// </summary>
    /// <param name="selectGo"></param>
    /// <param name="flag"></param>
    public void ShowPopUpWindow(GameObject selectGo, bool flag)
    {
        // flag true opens the popup for selectGo and hides earthRoot; flag false closes it,
        // unloads its bundles and shows earthRoot again.
        GameObject popUpPanel = guiRoot.transform.Find("Canvas/PopUpPanel").gameObject;
        soundAudioGo = guiRoot.transform.Find("SoundAudio").gameObject;
        soundAudio = soundAudioGo.GetComponent<SoundAudio>();
        // A new audio object is made on every open, so the null check below always passes and
        // popUpWindowAudio always comes from this object.
        DestroyImmediate(popUpAudioGo);
        popUpAudioGo = new GameObject("popUpAudioGo");
        popUpAudioGo.transform.SetParent(popUpPanel.transform);
        if (popUpAudioGo.GetComponent<PopUpWindowAudio>() == null)
        {
            popUpWindowAudio = popUpAudioGo.AddComponent<PopUpWindowAudio>();
        }

        GameObject selected = popUpPanel.transform.Find("SelectedGameObject").gameObject;
        GameObject CountryInformation = popUpPanel.transform.Find("CountryGameObject").gameObject;
        GameObject TextSV = popUpPanel.transform.Find("TextScrollView").gameObject;
        // All three sections start hidden, and only the one that matches the current model is
        // turned back on.
        selected.SetActive(false);
        CountryInformation.SetActive(false);
        TextSV.SetActive(false);
        if (flag)//true类物体，false非类物体
        {
            if (selectGo != null)
            {
                popUpPanel.SetActive(true);
                // An object with no EarthDataPath gets an empty popup panel and a log line instead
                // of content.
                earthDataPath = selectGo.GetComponent<EarthDataPath>();
                if (earthDataPath != null)
                {
                    // The country model shows a flag image and a sign clip; every other model
                    // shows a 3D preview of the tapped object drawn into a render texture.
                    if (currentEarth.name == AppConst.ModeName_Country)
                    {

                        GameObject flagImage = CountryInformation.transform.Find("NationalFlag").gameObject;
                        Image ImageComp = flagImage.GetComponent<Image>();
                        // The old flag sprite is cleared first, so a failed load shows no image
                        // instead of the previous country's flag.
                        ImageComp.sprite = null;//国旗sprite清空重置
                        string assetpath = earthDataPath.flagPath;
                        if (assetpath.Length > 0)
                        {
                            assetpath = assetpath.Replace("Assets/", string.Empty);
                            string[] assetpaths = assetpath.Split('.');
                            string assetBundleKey = assetpaths[0].ToLowerInvariant();
                            string assetBundleElementName = assetBundleKey.Substring(assetBundleKey.LastIndexOf("/") + 1);
                            Texture2D mytexture = ResourcesManager.Instance.LoadFileFromAssetBundle<Texture2D>(assetBundleKey, assetBundleElementName);

                            if (!popupWindowRemoveableABDic.ContainsKey(assetBundleKey))
                            {
                                popupWindowRemoveableABDic.Add(assetBundleKey, assetBundleElementName);
                            }

                            if (mytexture != null)
                            {
                                //将texture转换为sprite
                                Sprite mySp = Sprite.Create(mytexture, new Rect(0, 0, mytexture.width, mytexture.height), new Vector2(0.5f, 0.5f));
                                // A sprite made from the whole texture with a centred pivot.
                                ImageComp.sprite = mySp;

                                float maxWidth = 650f;
                                // The height is scaled to a fixed width of 650. For example, a
                                // 300x200 flag becomes 650x433.3.
                                float width = maxWidth;
                                float height = mytexture.height * width / mytexture.width;
                                RectTransform r_trans = (RectTransform)ImageComp.transform;
                                r_trans.sizeDelta = new Vector2(width, height);
                            }
                        }
                        else
                        {
                        }

                        // The sign clip is queued on popUpWindowAudio rather than played at once,
                        // ahead of the description audio queued further down.
                        assetpath = earthDataPath.signAudioPath;
                        if (assetpath.Length > 0)
                        {
                            assetpath = assetpath.Replace("Assets/", string.Empty);
                            string[] assetpaths = assetpath.Split('.');
                            string assetBundleKey = assetpaths[0].ToLowerInvariant();
                            string assetBundleElementName = assetBundleKey.Substring(assetBundleKey.LastIndexOf("/") + 1);
                            popUpWindowAudio.AddAsyncAudioList(assetBundleKey, assetBundleElementName);
                            if (!popupWindowRemoveableABDic.ContainsKey(assetBundleKey))
                            {
                                popupWindowRemoveableABDic.Add(assetBundleKey, assetBundleElementName);
                            }
                        }

                        CountryInformation.SetActive(true);
                    }
                    else
                    {
                        if (earthDataPath.selectGameObject != null)
                        {
                            // The render camera goes back to the dimension2 origin on each open,
                            // so the direction computed below always starts from that point.
                            rttCameraGo.transform.parent = dimension2.transform;
                            rttCameraGo.transform.localPosition = Vector3.zero;

                            // The chain d_earth_root, d_<model name>, d_<parent name> copies the
                            // model's and the selected parent's local scales, so the clone keeps
                            // the scale it has under its parent in the AR view.
                            GameObject d_earth_root = new GameObject("d_earth_root");
                            d_earth_root.transform.SetParent(dimension2.transform);
                            d_earth_root.transform.localPosition = Vector3.zero;
                            d_earth_root.transform.localScale = Vector3.one;

                            GameObject d_earth = new GameObject("d_" + currentEarth.name);
                            d_earth.transform.SetParent(d_earth_root.transform);
                            d_earth.transform.localPosition = Vector3.zero;
                            d_earth.transform.localScale = currentEarth.transform.localScale;



                            // The tapped object must have a parent; its name and local scale are
                            // copied into the middle level.
                            GameObject d_selectGameObject = new GameObject("d_" + selectGo.transform.parent.name);
                            d_selectGameObject.transform.SetParent(d_earth.transform);
                            d_selectGameObject.transform.localPosition = Vector3.zero;
                            d_selectGameObject.transform.localScale = selectGo.transform.parent.localScale;

                            // The clone keeps the tapped object's components, so the code below
                            // can read its Renderer, BoxCollider and MoveByEllipse.
                            rttCloneGo = GameObject.Instantiate(selectGo);
                            rttCloneGo.name = "cloneGameObject";
                            rttCloneGo.transform.SetParent(d_selectGameObject.transform);
                            rttCloneGo.transform.localPosition = Vector3.zero;
                            rttCloneGo.transform.localRotation = selectGo.transform.localRotation;
                            rttCloneGo.transform.localScale = selectGo.transform.localScale;

                            // A Camera is added only on the first use; later opens reuse it and
                            // apply the same settings again.
                            Camera rttCamera = rttCameraGo.GetComponent<Camera>();
                            if (rttCamera == null)
                                rttCamera = rttCameraGo.AddComponent<Camera>();

                            rttCamera.nearClipPlane = 0.1f;
                            rttCamera.farClipPlane = 500f;
                            // The camera has depth 2 and clears to a fully transparent colour, so
                            // only the clone is drawn into the texture and the RawImage lets its
                            // background show through.
                            rttCamera.depth = 2f;
                            // Uses the same culling value that DetachToTarget gives earthCamera,
                            // so only objects on the layers in that mask reach the preview.
                            rttCamera.cullingMask = 512;
                            rttCamera.clearFlags = CameraClearFlags.SolidColor;
                            rttCamera.backgroundColor = new Color(1f, 1f, 1f, 0f);

                            if (currentEarth.name == AppConst.ModeName_SolarSystem
                                || currentEarth.name == AppConst.ModeName_EarthMoon)
                            {
                                Vector3 referenceVector = new Vector3(0f, 0f, 1f);
                                // For an object named earth, every descendant of the clone is
                                // removed; index 0 is the clone itself, which is why i > 0 skips
                                // it.
                                if (selectGo.name == "earth")
                                {
                                    Transform[] rttChildren = rttCloneGo.GetComponentsInChildren<Transform>();
                                    for (int i = 0; i < rttChildren.Length; i++)
                                    {
                                        if (i > 0)
                                        {
                                            DestroyImmediate(rttChildren[i].gameObject);
                                        }
                                    }
                                }
                                // The clone must have a Renderer; its material is switched to the
                                // earth-moon manager's light shader.
                                rttCloneGo.GetComponent<Renderer>().material.shader = GameManagerEarthMoon.Instance.lightshader;

                                // FromToRotation turns the clone's z axis toward the
                                // camera-to-clone direction, and the -90 degree turn about x then
                                // tilts it.
                                Vector3 Direction1 = rttCloneGo.transform.position - rttCameraGo.transform.position;
                                rttCloneGo.transform.localRotation = Quaternion.FromToRotation(referenceVector, Direction1);
                                rttCloneGo.transform.Rotate(new Vector3(-90f, 0f, 0f), Space.Self);

                                float zpos = 0.0f;
                                BoxCollider box = rttCloneGo.GetComponent<BoxCollider>();
                                if (box != null)
                                {
                                    Vector3 center = box.center;
                                    Vector3 size = box.size;

                                    Vector3[] points = new Vector3[4];
                                    points[0] = box.transform.TransformPoint(center + new Vector3(-size.x, -size.y, -size.z) * 0.5f);
                                    points[1] = box.transform.TransformPoint(center + new Vector3(size.x, -size.y, -size.z) * 0.5f);
                                    points[2] = box.transform.TransformPoint(center + new Vector3(-size.x, size.y, -size.z) * 0.5f);
                                    points[3] = box.transform.TransformPoint(center + new Vector3(size.x, size.y, -size.z) * 0.5f);

                                    float distance1 = Vector3.Distance(points[0], points[1]);
                                    float distance2 = Vector3.Distance(points[2], points[3]);

                                    float field_View_Half_Angle = Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad;
                                    float fix_Value = 1.5f;

                                    // This uses the top edge of the box's front face in world
                                    // units. With a 60 degree field of view, tan(30 degrees) is
                                    // about 0.577, so a 2-unit edge gives 2 * 1.5 * 0.5 / 0.577,
                                    // about 2.6 units back.
                                    zpos = distance2 * fix_Value * 0.5f / Mathf.Tan(field_View_Half_Angle);
                                }

                                // The camera sits zpos units toward negative z and 0.2 up; with no
                                // BoxCollider zpos stays 0 and the camera is just 0.2 above the
                                // clone.
                                Vector3 cameraBackPos = rttCloneGo.transform.position + new Vector3(0, 0.2f, -zpos);
                                rttCameraGo.transform.position = cameraBackPos;
                                rttCameraGo.transform.LookAt(rttCloneGo.transform.position);
                            }
                            else if (currentEarth.name == AppConst.ModeName_Aviation)
                            {
                                // Turning off the clone's MoveByEllipse keeps the aviation clone
                                // from moving away from the preview camera.
                                MoveByEllipse mbl = rttCloneGo.transform.GetComponent<MoveByEllipse>();
                                if (mbl != null)
                                {
                                    mbl.enabled = false;
                                }

                                Vector3 referenceVector = new Vector3(0f, 0f, 1f);
                                Vector3 Direction1 = rttCloneGo.transform.position - rttCameraGo.transform.position;
                                rttCloneGo.transform.localRotation = Quaternion.FromToRotation(referenceVector, Direction1);

                                // Here the camera is placed 0.5 up and 1 unit toward positive z
                                // from the clone, not back along negative z.
                                rttCameraGo.transform.position = rttCloneGo.transform.position + new Vector3(0.0f, 0.5f, 1.0f);
                                rttCameraGo.transform.LookAt(rttCloneGo.transform.position);
                            }
                            else
                            {
                                Vector3 referenceVector = new Vector3(0f, 0f, 1f);
                                Vector3 Direction1 = rttCloneGo.transform.position - rttCameraGo.transform.position;
                                rttCloneGo.transform.localRotation = Quaternion.FromToRotation(referenceVector, Direction1);
                                rttCameraGo.transform.position = rttCloneGo.transform.position + new Vector3(0.0f, 0.5f, 1.0f);
                                rttCameraGo.transform.LookAt(rttCloneGo.transform.position);
                            }


                            // The texture takes the pixel size of the SelectedGameObject rect,
                            // with fractions truncated by the int casts.
                            RectTransform r_trans = selected.transform as RectTransform;
                            // The render texture takes the pixel size of the SelectedGameObject
                            // rect. A new one is created on every open, and the previous open's
                            // one, still on the RawImage, is destroyed.
                            Destroy(selected.transform.Find("RawImage").GetComponent<RawImage>().texture as RenderTexture);
                            RenderTexture rt = new RenderTexture((int)r_trans.sizeDelta.x, (int)r_trans.sizeDelta.y, 24);
                            // An antiAliasing value of 1 means one sample per pixel, so the
                            // preview is not multisampled.
                            rt.antiAliasing = 1;
                            rttCamera.targetTexture = rt;

                            RawImage ri = selected.transform.Find("RawImage").GetComponent<RawImage>();
                            ri.texture = rttCamera.targetTexture;

                            //Weather模型，此效果用于隐藏clone对象背后的其他模式下的模型
                            if (currentEarth.name == AppConst.ModeName_Weather)
                            {
                                // The weather model gets an opaque background colour, so models of
                                // other modes behind the clone do not show through the preview.
                                rttCamera.backgroundColor = new Color(0.18f, 0.32f, 0.61f, 1);
                            }
                        }

                        // The sign clip is queued for non-country models too, before the
                        // description audio.
                        string assetpath = earthDataPath.signAudioPath;
                        if (assetpath.Length > 0)
                        {
                            assetpath = assetpath.Replace("Assets/", string.Empty);
                            string[] assetpaths = assetpath.Split('.');
                            string assetBundleKey = assetpaths[0].ToLowerInvariant();
                            string assetBundleElementName = assetBundleKey.Substring(assetBundleKey.LastIndexOf("/") + 1);
                            popUpWindowAudio.AddAsyncAudioList(assetBundleKey, assetBundleElementName);
                            if (!popupWindowRemoveableABDic.ContainsKey(assetBundleKey))
                            {
                                popupWindowRemoveableABDic.Add(assetBundleKey, assetBundleElementName);
                            }
                        }
                        selected.SetActive(true);
                    }
                    // Every open starts at page 0, and the listeners get the page count for their
                    // toggles.
                    descriptionIndex = 0;
                    if (earthDataPath.descriptionPath.Count > 0)
                    {
                        descriptionIndex = 0;
                        Debug.Log("data.descriptions.Count=" + earthDataPath.descriptionPath.Count + ",CountryDescriptionIndex=" + descriptionIndex);
                        setMaxToggleNumEvent(earthDataPath.descriptionPath.Count);//滚动条数量

                        string assetpath = earthDataPath.descriptionPath[descriptionIndex];
                        if (assetpath.Length > 0)
                        {

                            assetpath = assetpath.Replace("Assets/", string.Empty);
                            string[] assetpaths = assetpath.Split('.');
                            string assetBundleKey = assetpaths[0].ToLowerInvariant();
                            string assetBundleElementName = assetBundleKey.Substring(assetBundleKey.LastIndexOf("/") + 1);
                            // Only the first description page is loaded here;
                            // SwitchCountryDescription loads later pages.
                            TextAsset textAsset = ResourcesManager.Instance.LoadFileFromAssetBundle<TextAsset>(assetBundleKey, assetBundleElementName);
                            if (!popupWindowRemoveableABDic.ContainsKey(assetBundleKey))
                            {
                                popupWindowRemoveableABDic.Add(assetBundleKey, assetBundleElementName);
                            }
                            if (textAsset != null)
                            {
                                TextSV.SetActive(true);
                                Transform textItem = TextSV.transform.Find("Viewport/Content");
                                Text tex = textItem.GetComponent<Text>();
                                tex.text = textAsset.text;
                                RectTransform r_trans = (RectTransform)textItem;
                                // Centring waits until the end of the frame, after the new text
                                // has set the content's size.
                                StartCoroutine(AdjustTextPostion(TextSV, r_trans));
                            }
                        }

                        // The first page's audio is queued after the sign clip, so the two play in
                        // order.
                        assetpath = earthDataPath.audioPath[descriptionIndex];
                        if (assetpath.Length > 0)
                        {

                            assetpath = assetpath.Replace("Assets/", string.Empty);
                            string[] assetpaths = assetpath.Split('.');
                            string assetBundleKey = assetpaths[0].ToLowerInvariant();
                            string assetBundleElementName = assetBundleKey.Substring(assetBundleKey.LastIndexOf("/") + 1);
                            popUpWindowAudio.AddAsyncAudioList(assetBundleKey, assetBundleElementName);
                            if (!popupWindowRemoveableABDic.ContainsKey(assetBundleKey))
                            {
                                popupWindowRemoveableABDic.Add(assetBundleKey, assetBundleElementName);
                            }
                        }
                    }
                    //加载音频
                    string soundpath = earthDataPath.soundAudioPath;
                    // The object sound plays at once through soundAudio; an empty path clears its
                    // clip so no sound from an earlier object remains.
                    if (soundpath.Length > 0)
                    {

                        soundpath = soundpath.Replace("Assets/", string.Empty);
                        string[] assetpaths = soundpath.Split('.');
                        string assetBundleKey = assetpaths[0].ToLowerInvariant();
                        string assetBundleElementName = assetBundleKey.Substring(assetBundleKey.LastIndexOf("/") + 1);
                        soundAudio.PlayAsyncAudio(assetBundleKey, assetBundleElementName);

                        if (!popupWindowRemoveableABDic.ContainsKey(assetBundleKey))
                        {
                            popupWindowRemoveableABDic.Add(assetBundleKey, assetBundleElementName);
                        }
                    }
                    else
                    {
                        soundAudio.ClearAudioClip();
                    }
                }
                else
                {
                    // Without an EarthDataPath the panel stays open but all three sections stay
                    // hidden.
                    selected.SetActive(false);
                    CountryInformation.SetActive(false);
                    TextSV.SetActive(false);
                    Debug.Log("Not found EarthData.cs scripts on GameObject: " + selectGo.name);
                }
            }


            // While the popup is open the solar-system and earth-moon managers leave their scenes
            // and earthRoot is hidden, whether or not selectGo was null.
            if (currentEarth.name == AppConst.ModeName_SolarSystem)
            {
                GameManagerSolarSystem.Instance.LeaveSolarSystem();
            }
            else if (currentEarth.name == AppConst.ModeName_EarthMoon)
            {
                GameManagerEarthMoon.Instance.LeaveSolarSystem();
            }

            earthRoot.SetActive(false);

        }
        else
        {
            // Closing rebuilds the solar-system bar for those two models before the popup is torn
            // down.
            if (currentEarth.name == AppConst.ModeName_SolarSystem)
            {
                GameManagerSolarSystem.Instance.InitSolarSystemBar();
            }
            else if (currentEarth.name == AppConst.ModeName_EarthMoon)
            {
                GameManagerEarthMoon.Instance.InitSolarSystemBar();
            }

            //重置Text的锚点和滚动量
            Transform textItem = TextSV.transform.Find("Viewport/Content");
            RectTransform r_trans = (RectTransform)textItem;
            // The text content is reset to zero height at the origin, so the next open lays it out
            // from scratch.
            r_trans.sizeDelta = new Vector2(r_trans.sizeDelta.x, 0f);
            r_trans.anchoredPosition = new Vector2(0f, 0f);

            // ClearPopUpWindow unloads every bundle recorded since the popup opened.
            ClearPopUpWindow();
            selectGo = null;
            descriptionIndex = 0;
            earthDataPath = null;
            selected.SetActive(false);
            CountryInformation.SetActive(false);
            TextSV.SetActive(false);
            popUpPanel.SetActive(false);
            earthRoot.SetActive(true);
        }
    }

    //调整text锚点位置至居中
    public IEnumerator AdjustTextPostion(GameObject textGo, RectTransform r_trans)
    {
        // Waits for the end of the frame so the content's size for this frame is final before it
        // is compared with the viewport.
        yield return (new WaitForEndOfFrame());
        if (textGo != null)
        {
            Vector2 viewPortSize = ((RectTransform)textGo.transform).sizeDelta;
            float delta_y = 0f;
            // Taller content is moved up by half of the overflow: 900 high content in a 400 high
            // viewport gives delta_y = -250. Content that fits is placed at 0.
            if (r_trans.sizeDelta.y > viewPortSize.y)
            {
                delta_y = -(r_trans.sizeDelta.y - viewPortSize.y) / 2;
            }
            r_trans.anchoredPosition = new Vector2(r_trans.anchoredPosition.x, delta_y);
            Debug.Log("r_trans.sizeDelta=" + r_trans.sizeDelta + ", viewPortSize=" + viewPortSize + ", delta_y=" + delta_y + ",r_trans.anchoredPosition=" + r_trans.anchoredPosition);
            Scrollbar scroll = textGo.transform.GetComponentInChildren<Scrollbar>();
            if (scroll != null && scroll.isActiveAndEnabled)
            {
                scroll.value = 1;
            }
        }
    }

    /// <summary>
    /// 切换展柜界面
    /// </summary>
    /// <param name="rttCloneGo"></param>
    /// <param name="flag"></param>
    public void SelectedGoExhibition(GameObject rttCloneGo, bool flag)
    {
        GameObject gameStatePanel = guiRoot.transform.Find("Canvas/GameStatePanel").gameObject;
        GameObject exhibitionPanel = guiRoot.transform.Find("Canvas/ExhibitionPanel").gameObject;

        if (flag)
        {
            if (rttCloneGo != null)
            {
                // The country model gets no camera setup; only the panels and earthRoot change for
                // it.
                if (currentEarth.name != AppConst.ModeName_Country)
                {
                    rttCameraGo.transform.parent = dimension2.transform;
                    rttCameraGo.transform.localPosition = Vector3.zero;

                    Camera rttCamera = rttCameraGo.GetComponent<Camera>();
                    if (rttCamera == null)
                        rttCamera = rttCameraGo.AddComponent<Camera>();
                    rttCamera.nearClipPlane = 0.1f;
                    rttCamera.farClipPlane = 500f;
                    // Depth 0 with a depth-only clear and no target texture means the clone is
                    // drawn on top of whatever the cameras before it have drawn.
                    rttCamera.depth = 0f;
                    rttCamera.cullingMask = 512;
                    rttCamera.clearFlags = CameraClearFlags.Depth;
                    rttCamera.targetTexture = null;

                    if (currentEarth.name == AppConst.ModeName_SolarSystem
                                || currentEarth.name == AppConst.ModeName_EarthMoon)
                    {
                        Vector3 referenceVector = new Vector3(0f, 0f, 1f);
                        Vector3 Direction1 = rttCloneGo.transform.position - rttCameraGo.transform.position;
                        rttCloneGo.transform.localRotation = Quaternion.FromToRotation(referenceVector, Direction1);
                        rttCloneGo.transform.Rotate(new Vector3(-90f, 0f, 0f), Space.Self);

                        float zpos = 0.0f;
                        BoxCollider box = rttCloneGo.GetComponent<BoxCollider>();
                        if (box != null)
                        {
                            Vector3 center = box.center;
                            Vector3 size = box.size;

                            Vector3[] points = new Vector3[4];
                            points[0] = box.transform.TransformPoint(center + new Vector3(-size.x, -size.y, -size.z) * 0.5f);
                            points[1] = box.transform.TransformPoint(center + new Vector3(size.x, -size.y, -size.z) * 0.5f);
                            points[2] = box.transform.TransformPoint(center + new Vector3(-size.x, size.y, -size.z) * 0.5f);
                            points[3] = box.transform.TransformPoint(center + new Vector3(size.x, size.y, -size.z) * 0.5f);

                            float distance1 = Vector3.Distance(points[0], points[1]);
                            float distance2 = Vector3.Distance(points[2], points[3]);

                            float field_View_Half_Angle = Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad;
                            float fix_Value = 1.5f;

                            // Same distance rule as the popup preview and FitToScreenSize: the top
                            // edge of the box's front face times 1.5, halved, divided by the
                            // tangent of half the main camera's field of view.
                            zpos = distance2 * fix_Value * 0.5f / Mathf.Tan(field_View_Half_Angle);
                        }

                        Vector3 cameraBackPos = rttCloneGo.transform.position + new Vector3(0, 0.2f, -zpos);
                        rttCameraGo.transform.position = cameraBackPos;
                        rttCameraGo.transform.LookAt(rttCloneGo.transform.position);
                    }
                    else
                    {
                        Vector3 referenceVector = new Vector3(0f, 0f, 1f);
                        Vector3 Direction1 = rttCloneGo.transform.position - rttCameraGo.transform.position;
                        rttCloneGo.transform.localRotation = Quaternion.FromToRotation(referenceVector, Direction1);

                        // Other models get the fixed offset 0.5 up and 1 unit toward positive z
                        // instead.
                        rttCameraGo.transform.position = rttCloneGo.transform.position + new Vector3(0, 0.5f, 1f);
                        rttCameraGo.transform.LookAt(rttCloneGo.transform.position);
                    }
                }
            }


            // While the exhibition is open the mode managers leave their scenes, the earth-moon
            // buttons hide and earthRoot is turned off.
            if (currentEarth.name == AppConst.ModeName_SolarSystem)
            {
                GameManagerSolarSystem.Instance.LeaveSolarSystem();
            }
            else if (currentEarth.name == AppConst.ModeName_EarthMoon)
            {
                GameManagerEarthMoon.Instance.LeaveSolarSystem();
                GameManagerEarthMoon.Instance.HideButton();
            }

            gameStatePanel.SetActive(false);
            exhibitionPanel.SetActive(true);
            earthRoot.SetActive(false);

        }
        else
        {


            // Returning rebuilds the mode bars, shows the earth-moon buttons again and restores
            // the game panel and earthRoot.
            if (currentEarth.name == AppConst.ModeName_SolarSystem)
            {
                GameManagerSolarSystem.Instance.InitSolarSystemBar();
            }
            else if (currentEarth.name == AppConst.ModeName_EarthMoon)
            {
                GameManagerEarthMoon.Instance.InitSolarSystemBar();
                GameManagerEarthMoon.Instance.ShowButton();
            }

            gameStatePanel.SetActive(true);
            exhibitionPanel.SetActive(false);

            earthRoot.SetActive(true);

        }
    }

    //弃用
    public IEnumerator Capture(params Camera[] cameras)
    {
        // 图片大小和位置
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        // 执行方法得到Texture2D
        Texture2D t2d = CaptureCamera(rect, cameras);
        //告诉程序截屏完成  
        yield return t2d;
        //等待0.8秒  
        yield return new WaitForSeconds(0.8f);

        // Yielding the texture only waits a frame, so the share menu opens about 0.8 seconds after
        // the capture.
        ShareManager.Instance.ShowShareMenu();
    }

    /// <summary>
    /// 弃用：截取摄像头内容
    /// </summary>
    /// <param name="rect"></param>
    private Texture2D CaptureCamera(Rect rect, params Camera[] camera)
    {
        // 创建一个RenderTexture对象  
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 24);
        // 临时设置相关相机的targetTexture为rt, 并手动渲染相关相机  
        for (int i = 0; i < camera.Length; i++)
        {
            // Every camera renders into the same texture in array order, so later cameras draw
            // over earlier ones as their clear flags allow.
            camera[i].targetTexture = rt;
            camera[i].Render();
        }

        // 激活这个rt, 并从中中读取像素。  
        RenderTexture.active = rt;
        // RGB24 has no alpha channel, so the saved image is opaque.
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);


        // ReadPixels reads from RenderTexture.active, which is why the texture is made active
        // first.
        screenShot.ReadPixels(rect, 0, 0);// 注：这个时候，它是从RenderTexture.active中读取像素  
        screenShot.Apply();


        // 重置相关参数，以使用Camera继续在屏幕上显示  
        for (int i = 0; i < camera.Length; i++)
        {
            // Cameras go back to drawing to the screen before the shared texture is destroyed.
            camera[i].targetTexture = null;
        }

        RenderTexture.active = null;
        GameObject.Destroy(rt);
        // 最后将这些纹理数据，成一个png图片文件  
        byte[] bytes = screenShot.EncodeToPNG();
        // The file in the persistent data path has a fixed name and is overwritten on every
        // capture.
        string path = Application.persistentDataPath + "/screenshot.png";
        System.IO.File.WriteAllBytes(path, bytes);
        Debug.Log(string.Format("截屏了一张照片: {0}", path));
        DateTime dt = DateTime.Now;
        // The parts are not zero padded: day 5 at 14:03:09 gives image51439.png.
        string photoName = string.Format("image{0}{1}{2}{3}.png", dt.Day, dt.Hour, dt.Minute, dt.Second);
        if (Application.platform == RuntimePlatform.Android)
        {
            //相册路径访问  
            string path_sd = "/sdcard/DCIM/ARPhoto";
            //完整的文件路径  
            string photo_album_path = path_sd + "/" + photoName;
            //判断路径是否存在  
            if (!System.IO.Directory.Exists(path_sd))
            {
                // The album folder is created on first use.
                System.IO.Directory.CreateDirectory(path_sd);
            }
            System.IO.File.WriteAllBytes(photo_album_path, bytes);
            // After writing the album copy, its path is passed to the Android plugin.
            Call_SendToUnity(photo_album_path);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            //完整的文件路径  
            string photo_album_path = Application.persistentDataPath + "/" + photoName;
            Debug.Log("photo_album_path=" + photo_album_path);
            // On iOS the copy goes to the persistent data path only.
            System.IO.File.WriteAllBytes(photo_album_path, bytes);
        }

        return screenShot;
    }

    public void Call_SendToUnity(string p)
    {
        // The using block disposes the Java object reference once the call returns.
        using (AndroidJavaObject jo = new AndroidJavaObject("com.album.albumplugin.AlbumPlugin"))
        {
            jo.Call("SendToUnity", p);
        }
    }

    /// <summary>
    /// 高亮子对象
    /// </summary>
    public void ScaleSelectedGo(GameObject go, bool click)
    {

        // Sphere01 itself is never highlighted or opened; any other object clears both managers'
        // look-at targets first.
        if (go != null && go.name != "Sphere01")
        {
            GameManagerSolarSystem.Instance.ClearLookAtGo();
            GameManagerEarthMoon.Instance.ClearLookAtGo();

            if (click)
            {

                // On press, objects are enlarged 1.5 times except in the country, solar-system and
                // earth-moon models; a scale of (2, 2, 2) becomes (3, 3, 3).
                if (!(currentEarth.name == AppConst.ModeName_Country
                      || currentEarth.name == AppConst.ModeName_SolarSystem
                      || currentEarth.name == AppConst.ModeName_EarthMoon))
                {
                    childrenBackupScale = go.transform.localScale;
                    go.transform.localScale = go.transform.localScale * 1.5f;
                }
            }
            else
            {

                if (!(currentEarth.name == AppConst.ModeName_Country
                      || currentEarth.name == AppConst.ModeName_SolarSystem
                      || currentEarth.name == AppConst.ModeName_EarthMoon))
                {
                    // On release the saved scale comes back and the saved value returns to zero.
                    go.transform.localScale = childrenBackupScale;
                    childrenBackupScale = Vector3.zero;
                }
                // The popup opens on release in every mode, including those that skip the scaling.
                ShowPopUpWindow(go, true);
            }
        }
    }

    /// <summary>
    /// 添加碰撞体
    /// </summary>
    /// <param name="earth"></param>
    private void AddBoxColliderToCurrentEarth(GameObject earth)
    {
        // Only direct children of <model name>/Sphere01 get colliders, and the child named youting
        // is skipped.
        Transform sphereTransform = earthRoot.transform.Find(earth.name + "/Sphere01");
        GameObject Sphere01 = sphereTransform != null ? sphereTransform.gameObject : null;
        if (Sphere01 != null)
        {
            //获取孩子
            Transform[] children = Sphere01.GetComponentsInChildren<Transform>();
            // Starts at 1 because GetComponentsInChildren returns Sphere01 itself first; the
            // parent check then limits the rest to direct children.
            for (int i = 1; i < children.Length; ++i)
            {
                Transform child = children[i];
                if (child.parent == Sphere01.transform)
                {
                    if (child.name == "youting")
                        continue;
                    // Existing colliders are kept, so repeated SwitchMode calls do not stack
                    // colliders.
                    if (child.gameObject.GetComponent<BoxCollider>() == null)
                    {
                        child.gameObject.AddComponent<BoxCollider>();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 隐藏地球仪
    /// </summary>
    public void HideEarth()
    {
        // Snaps earthRoot back to the saved pose at once, unlike the eased return in
        // DetachToTarget.
        scanEffectGo.SetActive(true);
        currentEarth.SetActive(false);
        earthRoot.transform.position = earthBackupPostion;
        earthRoot.transform.localScale = earthBackupScale;
        earthRoot.transform.rotation = earthBackupRotation;
    }

    /// <summary>
    /// 绑定目标物体
    /// </summary>
    private void AttachToTarget(GameObject targetobj)
    {
        // The first attach step, while the model is still hidden, snaps earthRoot onto the target
        // and plays the attach clip; later steps only ease toward the target.
        scanEffectGo.SetActive(false);
        if (currentEarth != null)
        {
            if (currentEarth.activeSelf == true)
            {//代表已经由视图的缩小变为放大去扫描摄像头画面。

                // In FixedUpdate, deltaTime is the fixed step: at 0.02 seconds, position and
                // rotation close 8% of the remaining gap per step and scale closes 20%.
                earthRoot.transform.position = Vector3.Lerp(earthRoot.transform.position, targetobj.transform.position, Time.deltaTime * 4.0f);
                earthRoot.transform.localScale = Vector3.Lerp(earthRoot.transform.localScale, targetobj.transform.localScale, Time.deltaTime * 10.0f);
                earthRoot.transform.rotation = Quaternion.Lerp(earthRoot.transform.rotation, targetobj.transform.rotation, Time.deltaTime * 4.0f);
            }
            else
            {
                currentEarth.SetActive(true);

                //有摄像设备
                earthRoot.transform.position = targetobj.transform.position;
                earthRoot.transform.localScale = targetobj.transform.localScale;
                earthRoot.transform.rotation = targetobj.transform.rotation;
                DataAudio.Instance.StopAudioClip();
                // The attach sound is loaded from Resources on each snap.
                DataAudio.Instance.PlayAudioClip(Resources.Load<AudioClip>("attach"), 0.0f);
            }
        }

        // The earth camera copies the main camera's pose and field of view. Attached, the main
        // camera uses 768, the bits of 256 and 512 together, and the earth camera draws nothing.
        Camera cam = Camera.main;
        earthCameraGo.transform.position = cam.gameObject.transform.position;
        earthCameraGo.transform.rotation = cam.gameObject.transform.rotation;
        cam.cullingMask = 768;
        earthCamera.cullingMask = 0;
        earthCamera.fieldOfView = cam.fieldOfView;

        // The aviation stars turn on whenever an attach step runs in that mode.
        if (currentMode == AppConst.ModeName_Aviation)
        {
            ShowStars();
        }
    }

    /// <summary>
    /// 放大一倍松开分离
    /// </summary>
    private void DetachToTarget()
    {
        // The culling masks are split back: the main camera gets 256 and the earth camera gets
        // 512.
        Camera cam = Camera.main;
        cam.cullingMask = 256;
        earthCamera.cullingMask = 512;
        earthCamera.fieldOfView = cam.fieldOfView;

        earthRoot.transform.position = Vector3.Lerp(earthRoot.transform.position, earthBackupPostion, Time.deltaTime * 4.0f);
        earthRoot.transform.localScale = Vector3.Lerp(earthRoot.transform.localScale, earthBackupScale, Time.deltaTime * 4.0f);

        // The target yaw is the saved yaw plus longitude: a saved yaw of 0 and a longitude of 120
        // give 120 degrees.
        earthRoot.transform.rotation = Quaternion.Lerp(earthRoot.transform.rotation, Quaternion.Euler(earthBackupRotation.eulerAngles.x, earthBackupRotation.eulerAngles.y + longitude, earthBackupRotation.eulerAngles.z), Time.deltaTime * 2.0f);

        // The earth camera aims for a point 0.1 up and 4.5 back from earthRoot's current, still
        // moving, position.
        Vector3 cameraBackPos = earthRoot.transform.position + new Vector3(0, 0.1f, -4.5f);

        earthCameraGo.transform.position = Vector3.Lerp(earthCameraGo.transform.position, cameraBackPos, Time.deltaTime * 4.0f);
        earthCameraGo.transform.LookAt(earthRoot.transform.position);

        float dist = Vector3.Distance(cameraBackPos, earthCameraGo.transform.position);
        // Within 0.1 units everything snaps to its final pose and fitFinishFlag is set, which
        // stops further detach calls until the next attach.
        if (dist < 0.1f)
        {
            fitFinishFlag = true;
            earthRoot.transform.position = earthBackupPostion;
            earthRoot.transform.localScale = earthBackupScale;
            earthRoot.transform.rotation = Quaternion.Euler(earthBackupRotation.eulerAngles.x, earthBackupRotation.eulerAngles.y + longitude, earthBackupRotation.eulerAngles.z);
            cameraBackPos = earthRoot.transform.position + new Vector3(0, 0.1f, -4.5f);
            earthCameraGo.transform.position = cameraBackPos;
            earthCameraGo.transform.LookAt(earthRoot.transform.position);

            if (currentEarth.name == AppConst.ModeName_SolarSystem)
            {
                GameManagerSolarSystem.Instance.InitSolarSystemBar();
                GameManagerSolarSystem.Instance.SetLookAtSun();
            }
            else if (currentEarth.name == AppConst.ModeName_EarthMoon)
            {
                GameManagerEarthMoon.Instance.InitSolarSystemBar();
                GameManagerEarthMoon.Instance.SetLookAtEarth();
            }
        }
    }

    /// <summary>
    /// 自适应屏幕
    /// </summary>
    /// <param name="lookatObject"></param>
    public void FitToScreenSize(GameObject lookatObject)
    {

        // Frames lookatObject with the earth camera: the camera's current distance is first stored
        // as CameraView's upper distance, then the camera moves to a distance based on the box
        // size.
        BoxCollider box = lookatObject.GetComponent<BoxCollider>();
        if (box != null)
        {
            float currentDistance = Vector3.Distance(earthCameraGo.transform.position, lookatObject.transform.position);
            CameraView.Instance.upperDistance = currentDistance;
            //box 的中心点
            Vector3 center = box.center;
            //box 的 size
            Vector3 size = box.size;

            Vector3[] points = new Vector3[4];
            points[0] = box.transform.TransformPoint(center + new Vector3(-size.x, -size.y, -size.z) * 0.5f);
            points[1] = box.transform.TransformPoint(center + new Vector3(size.x, -size.y, -size.z) * 0.5f);
            points[2] = box.transform.TransformPoint(center + new Vector3(-size.x, size.y, -size.z) * 0.5f);
            points[3] = box.transform.TransformPoint(center + new Vector3(size.x, size.y, -size.z) * 0.5f);

            // TransformPoint puts the corners in world units, so distance2 is the world-space
            // width of the top edge of the box's front face, including scale.
            float distance1 = Vector3.Distance(points[0], points[1]);
            float distance2 = Vector3.Distance(points[2], points[3]); 

            /* 处理当显示屏幕半高度的时候的公式如下 
             * tan(half_FOV) = half_Height / camera_distance
             * camera_distance= half_Height / tan(half_FOV)
             * Camera_distance  =  distance2 * fix_Value * 0.5f / Mathf.Tan(half_FOV)
             */


            float field_View_Half_Angle = Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad;
            float fix_Value = 1.5f;

            // With a 60 degree field of view and a top edge 4 units wide, zpos = 4 * 1.5 * 0.5 /
            // 0.577, about 5.2.
            float zpos = distance2 * fix_Value * 0.5f / Mathf.Tan(field_View_Half_Angle);

            Vector3 cameraBackPos = lookatObject.transform.position + new Vector3(0, 0.2f, -zpos);

            earthCameraGo.transform.position = cameraBackPos;

            // The camera moves toward negative z from the object and is then turned to face it
            // with world up.
            earthCameraGo.transform.LookAt(lookatObject.transform.position, Vector3.up);
        }
    }

    //switch ARTracker flag
    private void SwitchARTracker(bool flag)
    {

    }
    /// <summary>
    /// While a switch is in progress, Update only advances the switching animation.
    /// </summary>
    private void Update()
    {
        if (isSwitchingMode)
        {
            UpdateSwitchingEffect();
            return;
        }
    }

    /// <summary>
    /// Runs only after Initialize. It first updates the current mode's managers, then looks for an
    /// active image target, then either attaches to it or counts toward the return animation.
    /// </summary>
    private void FixedUpdate()
    {
        if (!GameUpdateFlag)
        {
            return;
        }

        //对模式的每帧进行更新
        if (currentEarth != null)
        {

            if (currentEarth.name == AppConst.ModeName_SolarSystem)
            {
            }
            else if (currentEarth.name == AppConst.ModeName_EarthMoon)
            {
                // The earth-moon popup is updated even while the model is hidden.
                GameManagerEarthMoon.Instance.updatePopupWindow();
            }
            if (currentEarth.activeSelf == true)
            {
                if (currentEarth.name == AppConst.ModeName_SolarSystem)
                {

                    if (!GameManagerSolarSystem.Instance.isLookAtGoNull())
                    {
                        if (!GameManagerSolarSystem.Instance.Freedom_Mode)
                        {
                            // The solar-system camera is refit to the look-at object every step
                            // until the sun is the target, which turns on freedom mode and stops
                            // the refitting.
                            FitToScreenSize(GameManagerSolarSystem.Instance.GetLookAtGo());
                            if (GameManagerSolarSystem.Instance.isLookingAtSun())
                            {
                                GameManagerSolarSystem.Instance.Freedom_Mode = true;
                            }
                        }
                    }
                    else
                    {

                    }
                    GameManagerSolarSystem.Instance.updateSolarSystem();
                }
                else if (currentEarth.name == AppConst.ModeName_EarthMoon)
                {

                    // The earth's own rotation runs only while no target is attached.
                    if (isAttachingTarget == false)
                    {
                        GameManagerEarthMoon.Instance.UpdateAutogiration();
                    }

                    if (!GameManagerEarthMoon.Instance.isLookAtGoNull())
                    {
                        // With a look-at object, the earth-moon revolution advances and the camera
                        // is refit to that object every step.
                        GameManagerEarthMoon.Instance.UpdateRevolution();
                        FitToScreenSize(GameManagerEarthMoon.Instance.GetLookAtGo());
                    }
                    else
                    {

                    }

                    GameManagerEarthMoon.Instance.UpdateMoonRevolutionAndAutogiration();
                }

            }
        }

        //非模式模型拖起后
        GameObject selectGo = null;
        //遍历子物体查找被选中物体
        foreach (KeyValuePair<string, EasyImageTargetBehaviour> imageTarget in ResourcesManager.Instance.imageTargetDic)
        {
            // The first active target in dictionary order wins, and the loop stops there.
            GameObject go = imageTarget.Value.gameObject;
            if (go.activeSelf == true)
            {
                TargetData data = go.GetComponent<TargetData>();
                if (data != null)
                {
                    // A target without TargetData leaves longitude and latitude at their last
                    // values.
                    longitude = data.longitude;
                    latitude = data.latitude;
                }
                Transform[] imageTargetChildren = go.GetComponentsInChildren<Transform>();
                // Index 0 is the target itself, so index 1 is its first active descendant; a
                // target needs at least one active child.
                selectGo = imageTargetChildren[1].gameObject;
                break;
            }
        }

        if (selectGo != null)
        {
            // Under the audit flag, the marker tip is hidden as soon as any target is seen.
            if (GlobalManager.auditFlag == "true")
            {
                makerTip.SetActive(false);
            }
            // Only the first step of an attach makes the mode managers leave and resets the
            // earth-moon position; later steps skip this because isAttachingTarget is already
            // true.
            if (isAttachingTarget == false && currentEarth != null)
            {
                if (currentEarth.name == AppConst.ModeName_SolarSystem)
                {
                    GameManagerSolarSystem.Instance.LeaveSolarSystem();
                }
                else if (currentEarth.name == AppConst.ModeName_EarthMoon)
                {
                    GameManagerEarthMoon.Instance.LeaveSolarSystem();
                    GameManagerEarthMoon.Instance.ResetEarthPos();
                }
            }

            // The child takes its image target's local scale, which AttachToTarget then copies to
            // earthRoot.
            selectGo.transform.localScale = selectGo.transform.parent.localScale;

            AttachToTarget(selectGo);
            lostTargetTime = 0;
            fitFinishFlag = false;
            isAttachingTarget = true;
        }
        else
        {
            // No active target: nothing more happens while fitFinishFlag is true; otherwise a
            // visible model waits before returning.
            isAttachingTarget = false;
            if (fitFinishFlag)
            {
                return;
            }

            if (currentEarth != null && currentEarth.activeSelf == true)
            {
                // The one-second grace period is about 50 steps with a 0.02 second fixed step.
                if (lostTargetTime < 1.0f)
                {
                    lostTargetTime += Time.deltaTime;

                }
                else
                {
                    // DetachToTarget runs each step after that until it reports arrival by setting
                    // fitFinishFlag.
                    DetachToTarget();
                }
            }
        }
    }
}
