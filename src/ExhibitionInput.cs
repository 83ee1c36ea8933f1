/*
 * Orbits and zooms the render-to-texture camera around its cloned model while this component is
 * enabled. A tap or click on the model restarts a sound, and the component's own buttons go back,
 * capture a picture, show a video or switch the AR camera device. Awake records the singleton and
 * input mode, and Start wires child buttons found by name. OnEnable fetches the rtt camera, the
 * clone and the SoundAudio script from GameManager. OnDisable resets the camera and drops those
 * references, which halts Update. A device switch first snapshots the composite view into an image
 * that covers the feed until the device reopens.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class ExhibitionInput : MonoBehaviour
{

    public enum ControlType { mouseControl, touchControl };
    private static ExhibitionInput _Instance;
    /// <summary>
    /// Each member's name is also the name of a direct child button. Start and the show and hide
    /// helpers find children by that name, and OnButtonClick searches the scene for it, so renaming
    /// a member means renaming the object too.
    /// </summary>
    private enum ButtonName { Button_Back2, Button_Camera2, Button_Video2, Button_Switch2 }

    public GameObject CaptureAudio;


    private GameObject video;
    private ControlType controlType;

    //rtt系统中的相机和模型
    private GameObject rttCameraGo;
    /// <summary>
    /// Set from GameManager in OnEnable and cleared in OnDisable. Update does nothing while it is
    /// null.
    /// </summary>
    private GameObject rttCloneGo;
    private Camera rttCamera;

    //普通视角转rtt视角用到的变量
    private float cameraScaleSize;

    private GameObject soundAudioGo;
    /// <summary>
    /// Cached in OnEnable. Button handling and taps call into it, so OnEnable must have run first.
    /// </summary>
    private SoundAudio soundAudio;


    private Touch oldTouch1;  //上次触摸点1(手指1)
    private Touch oldTouch2;  //上次触摸点2(手指2)

    #region 属性

    public static ExhibitionInput Instance
    {
        get { return _Instance; }
    }

    #endregion


    #region 函数列表


    void Awake()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            controlType = ControlType.touchControl;
        }
        else
        {
            controlType = ControlType.mouseControl;
        }
        _Instance = this;

    }



    // Use this for initialization
    void Start()
    {

        string[] names = Enum.GetNames(typeof(ButtonName));
        for (int i = 0; i < names.Length; i++)
        {
            // Transform.Find with a plain name searches direct children only and returns null when
            // none matches, so each button must be a direct child or this line throws.
            GameObject go = transform.Find(names[i]).gameObject;
            // Only buttons that are active when Start runs get the click handler.
            if (go.activeSelf)
                EventTriggerListener.Get(go).onClick = OnButtonClick;
        }
        Debug.Log("UNITY_ANDROID plantform video_android");
        video = transform.Find("video_android").gameObject;

    }


    private void OnEnable()
    {
        Debug.Log(" OnEnable");

        //获得rtt系统中的相机和模型
        rttCameraGo = GameManager.rttCameraGo;
        // OnEnable runs before Start, so GameManager.Instance, its guiRoot and these static
        // references must be set before this object becomes active.
        rttCloneGo = GameManager.rttCloneGo;

        //获得SoundAudio对象
        soundAudioGo = GameManager.Instance.guiRoot.transform.Find("SoundAudio").gameObject;
        //获得SoundAudio脚本
        soundAudio = soundAudioGo.GetComponent<SoundAudio>();
        soundAudio.PlayAudioClip(0);

    }

    private void OnDisable()
    {
        Debug.Log(" OnDisable");
        // Restores a field of view of 60 so zoom from this session does not carry over. This needs
        // rttCameraGo still set, which is why the references are cleared only afterwards.
        Camera camera=rttCameraGo.GetComponent<Camera>();
        camera.fieldOfView=60;
        rttCameraGo = null;
        rttCloneGo = null;
        rttCamera = null;
    }

    private void hideAllButton()
    {
        string[] names = Enum.GetNames(typeof(ButtonName));
        for (int i = 0; i < names.Length; i++)
        {
            GameObject go = transform.Find(names[i]).gameObject;
            if (go.activeSelf)
                go.SetActive(false);
        }
    }

    private void showAllButton()
    {
        string[] names = Enum.GetNames(typeof(ButtonName));
        for (int i = 0; i < names.Length; i++)
        {
            GameObject go = transform.Find(names[i]).gameObject;
            go.SetActive(true);

        }
    }

    public void hideVideo()
    {

        // Hiding the video turns every button on, and showVideo turns them all off, so through
        // these two the buttons and the video are never shown together.
        video.SetActive(false);
        showAllButton();

    }


    public void showVideo()
    {
        hideAllButton();
        video.SetActive(true);
    }



    private void OnButtonClick(GameObject go)
    {
        // GameObject.Find searches the whole scene for an active object of that name. The clicked
        // child matches only if it is the object Find returns.
        if (go == GameObject.Find(ButtonName.Button_Back2.ToString()))
        {
            GameManager.Instance.SelectedGoExhibition(null, false);
            GameManager.Instance.CleanDimension2Children();
            soundAudio.ClearAudioClip();
            GameManager.Instance.ClearPopUpSoundEffect();
        }
        else if (go == GameObject.Find(ButtonName.Button_Camera2.ToString()))
        {
            CaptureAudio.SetActive(true);
            // This local shadows the field. A Camera is added if the rtt object lacks one, and the
            // capture coroutine receives the main camera and this camera.
            Camera rttCamera = rttCameraGo.GetComponent<Camera>();
            if (rttCamera == null)
            {
                rttCamera = rttCameraGo.AddComponent<Camera>();
            }
            StartCoroutine(GameManager.Instance.Capture(Camera.main, rttCamera));
        }
        else if (go == GameObject.Find(ButtonName.Button_Video2.ToString()))
        {
            showVideo();
        }
        else if (go == GameObject.Find(ButtonName.Button_Switch2.ToString()))
        {
            // Toggles the first camera device: Front or Rear goes to Both, and any other type goes
            // to Front.
            if (EasyAR.ARBuilder.Instance.CameraDeviceBehaviours[0].CameraDeviceType == EasyAR.CameraDeviceBaseBehaviour.DeviceType.Front || EasyAR.ARBuilder.Instance.CameraDeviceBehaviours[0].CameraDeviceType == EasyAR.CameraDeviceBaseBehaviour.DeviceType.Rear)
            {
                StartCoroutine(SwitchCamera(EasyAR.CameraDeviceBaseBehaviour.DeviceType.Both));
            }
            else
            {
                StartCoroutine(SwitchCamera(EasyAR.CameraDeviceBaseBehaviour.DeviceType.Front));
            }

        }

    }

    /// <summary>
    /// Renders each camera in argument order into one shared RenderTexture with a 24-bit depth
    /// buffer, so later cameras draw over earlier ones according to their clear settings. It then
    /// copies rect into a new RGB24 texture with no mipmaps. The caller owns the returned texture
    /// and must destroy it.
    /// </summary>
    private Texture2D CaptureCamera(Rect rect, params Camera[] camera)
    {
        //创建一个RenderTexture对象  
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 24);
        //临时设置相关相机的targetTexture为rt, 并手动渲染相关相机  
        for (int i = 0; i < camera.Length; i++)
        {
            camera[i].targetTexture = rt;
            camera[i].Render();
        }

        //激活这个rt, 并从中中读取像素。  
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        // ReadPixels copies from the active render target, so RenderTexture.active has to be set
        // first. rect is read from the target and written at (0,0) of the texture.
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();

        //重置相关参数，以使用camera继续在屏幕上显示  
        for (int i = 0; i < camera.Length; i++)
        {
            camera[i].targetTexture = null;
        }
        RenderTexture.active = null;
        GameObject.Destroy(rt);
        return screenShot;
    }

    /// <summary>
    /// Captures the EasyAR render camera, the main camera and the rtt camera at 1920x1080 and shows
    /// the result at native size on GameManager's realiyImage. It then closes the first device,
    /// sets the new type and reopens it. After one second and a fixed update it hides and destroys
    /// the sprite and the texture.
    /// </summary>
    public IEnumerator SwitchCamera(EasyAR.CameraDeviceBaseBehaviour.DeviceType type)
    {
        Camera camera = UnityEngine.Object.FindObjectOfType<EasyAR.RenderCameraBehaviour>().GetComponent<Camera>();
        Camera rttCamera = rttCameraGo.GetComponent<Camera>();
        if (rttCamera == null)
        {
            rttCamera = rttCameraGo.AddComponent<Camera>();
        }
        Rect rect = new Rect(0, 0, 1920, 1080);
        var t2d = CaptureCamera(rect, camera, Camera.main, rttCamera);
        // Yielding a plain object waits one frame before the sprite is built.
        yield return t2d;
        var pic = Sprite.Create(t2d, rect, new Vector2(0.5f, 0.5f));

        GameManager.Instance.realiyImage.SetActive(true);
        var ri = GameManager.Instance.realiyImage.GetComponent<Image>();
        ri.sprite = pic;
        ri.SetNativeSize();
        EasyAR.ARBuilder.Instance.CameraDeviceBehaviours[0].Close();
        EasyAR.ARBuilder.Instance.CameraDeviceBehaviours[0].CameraDeviceType = type;
        EasyAR.ARBuilder.Instance.CameraDeviceBehaviours[0].OpenAndStart();

        yield return new WaitForSeconds(1f);
        yield return new WaitForFixedUpdate();
        GameManager.Instance.realiyImage.SetActive(false);
        Destroy(pic);
        Destroy(t2d);

    }


    // Update is called once per frame
    void Update()
    {
        // Null between OnDisable and the next OnEnable, or when GameManager holds no clone, so no
        // input is read then.
        if (rttCloneGo == null)
        {
            return;
        }

        if (controlType == ControlType.mouseControl)
        {
            // Mouse axis readings become degrees. Unlike the earth camera there is no pitch-over
            // flag, so horizontal drags always yaw about world up.
            float speed = 2.0f;
            if (Input.GetMouseButton(0))
            {
                float eulerX = Input.GetAxis("Mouse X") * speed;
                float eulerY = Input.GetAxis("Mouse Y") * speed;

                if (Mathf.Abs(eulerX) > Mathf.Abs(eulerY))
                {
                    //改变目标对象的观察角度
                    rttCameraGo.transform.RotateAround(rttCloneGo.transform.position, Vector3.up, eulerX);    
                }
                else
                {
                    rttCameraGo.transform.RotateAround(rttCloneGo.transform.position, -rttCameraGo.transform.right, eulerY);                                           
                }

                // Nested in the held-button branch, which is also true on the press frame. Any hit
                // restarts clip 0 by stopping it first.
                if (Input.GetMouseButtonDown(0))
                {
                    GameObject selectedGo = RayToObject(Input.mousePosition);
                    if (selectedGo != null)
                    {
                        soundAudio.StopAudioClip();
                        soundAudio.PlayAudioClip(0);
                        selectedGo = null;
                    }
                }
            }
            else
            {

                //设置相机的可视视野
                Camera mCamera = rttCameraGo.GetComponent<Camera>();

                //可视视野变大（缩小镜头）
                if (Input.GetAxis("Mouse ScrollWheel") < 0)
                {
                    //缩小视野数值设定
                    if (mCamera.fieldOfView <= 90)
                    {
                        // The wheel zoom matches the earth camera: field of view steps by 2
                        // between 20 and 92, and orthographic size by 0.5 between 0.5 and 20.5,
                        // once per frame the wheel reads nonzero.
                        mCamera.fieldOfView += 2;
                    }
                    if (mCamera.orthographicSize <= 20)
                    {
                        mCamera.orthographicSize += 0.5f;
                    }
                }

                //可视视野变小（放大镜头）
                if (Input.GetAxis("Mouse ScrollWheel") > 0)
                {
                    //放大视野数值设定
                    if (mCamera.fieldOfView > 20)
                    {
                        mCamera.fieldOfView -= 2;
                    }
                    if (mCamera.orthographicSize >= 1)
                    {
                        mCamera.orthographicSize -= 0.5f;
                    }
                }

            }

        }
        else if (controlType == ControlType.touchControl)
        {
            // Speed 1 turns each pixel of finger movement into one degree, so a 15-pixel vertical
            // move pitches 15 degrees.
            float speed = 1f;
            if (Input.touchCount == 0)
            {
                return;
            }
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {

                    // 手指在屏幕上的移动方向
                    Touch finger = Input.GetTouch(0);
                    Vector2 eulerVector = finger.deltaPosition;

                    if (Mathf.Abs(eulerVector.x) > Mathf.Abs(eulerVector.y))
                    {
                        rttCameraGo.transform.RotateAround(rttCloneGo.transform.position, Vector3.up, eulerVector.x * speed);
                    }
                    else
                    {

                        rttCameraGo.transform.RotateAround(rttCloneGo.transform.position, -rttCameraGo.transform.right, eulerVector.y * speed);

                    }

                }
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    GameObject selectedGo = RayToObject(Input.mousePosition);
                    if (selectedGo != null)
                    {
                        soundAudio.StopAudioClip();
                        soundAudio.PlayAudioClip(0);
                        selectedGo = null;
                    }

                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                }
            }
            else//屏幕上有两个手指的时候控制相机的可视视野，来实现放大缩小
            {
                Touch newTouch1 = Input.GetTouch(0);      //第二个触摸点（第一根手指）
                Touch newTouch2 = Input.GetTouch(1);      //第二个触摸点（第二根手指）

                // The frame the second finger lands only records the baseline pair, so zooming
                // starts on the next frame.
                if (newTouch2.phase == TouchPhase.Began)
                {
                    oldTouch2 = newTouch2;
                    oldTouch1 = newTouch1;
                    return;
                }

                float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position); //得到上次手指之间的距离
                float newDistance = Vector2.Distance(newTouch1.position, newTouch2.position); //得到当前手指之间的距离

                //得到可视视野的变化量
                float offset = newDistance - oldDistance;
                //安卓或者ios里面拿两个手指滑动，来控制镜头放大缩小。 
                //屏幕上两个手指之间的距离比上次的小了，可视视野变大，镜头往后退。屏幕上两个手指之间的距离比上次的大了，可视视野变小，就镜头往上拉近。


                //获取自身的相机组件
                Camera mCamera = rttCameraGo.GetComponent<Camera>();

                //可视视野变大（缩小镜头）
                if (offset < 0)
                {
                    //缩小视野数值设定
                    if (mCamera.fieldOfView <= 90)
                    {
                        // Only the sign matters: any shrink in finger distance steps out and any
                        // growth steps in, within the same limits as the wheel.
                        mCamera.fieldOfView += 2;
                    }
                    if (mCamera.orthographicSize <= 20)
                    {
                        mCamera.orthographicSize += 0.5f;
                    }

                }

                //可视视野变小（放大镜头）
                if (offset > 0)
                {
                    //放大视野数值设定
                    if (mCamera.fieldOfView > 20)
                    {
                        mCamera.fieldOfView -= 2;
                    }
                    if (mCamera.orthographicSize >= 1)
                    {
                        mCamera.orthographicSize -= 0.5f;
                    }
                }

                oldTouch1 = newTouch1;
                oldTouch2 = newTouch2;

            }

        }

    }

    GameObject RayToObject(Vector3 screenPos)
    {
        // Always casts through the rtt camera, and the nearest collider on any raycastable layer
        // at any range wins.
        Camera camera = rttCameraGo.GetComponent<Camera>();

        Ray ray = camera.ScreenPointToRay(screenPos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
            return hit.transform.gameObject;
        else
            return null;
    }
    #endregion
}
