/*
 * Handles the AR game panel's buttons and the Android back key. Start wires five buttons, found by
 * name anywhere in the scene, to one click handler that tells them apart by name again. The back
 * button and the back key both open a yes/no message box; one answer closes it and loads the main
 * menu scene, the other only closes it. Switching the camera device first covers the feed with a
 * still of the EasyAR render, main and earth cameras.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class GameStatePanelInput : MonoBehaviour
{
    /// <summary>
    /// Member names are the scene object names searched for, so a rename must match on both sides.
    /// </summary>
    private enum ButtonName { Button_ModeArrow, Button_Back, Button_Clear, Button_Switch, Button_Camera}

    public GameObject CaptureAudio;

    void Start()
    {
        
        string[] names = Enum.GetNames(typeof(ButtonName));
        for (int i = 0; i < names.Length; i++)
        {
            // GameObject.Find returns only active objects, so every button must be active when
            // Start runs.
            GameObject go = GameObject.Find(names[i]);
            EventTriggerListener.Get(go).onClick = OnButtonClick;
        }       
    }

    private void OnButtonClick(GameObject go)
    {
        // Each branch matches the clicked object against the active scene object of that name.
        if (go == GameObject.Find(ButtonName.Button_ModeArrow.ToString()))
        {
            Debug.Log("Button_ModeArrow OnClick()");
            ModeSelectBarAnimation.Instance.PopUp();
        }
        else if (go == GameObject.Find(ButtonName.Button_Back.ToString()))
        {
            Debug.Log("Button_Back OnClick()");
            // Adds a GUIMessageBoxManager to this object, then calls Show through its static
            // Instance. The first lambda is the confirm action and the second the cancel action.
            gameObject.AddComponent<GUIMessageBoxManager>();
            GUIMessageBoxManager.Instance.Show(new Vector2(0, 0), new Vector2(800, 300), "是否返回主界面?", () => 
            {
               Back();
            }, () => 
            {
                Cancel();
            }, 2);
        }
        else if (go == GameObject.Find(ButtonName.Button_Clear.ToString()))
        {
            Debug.Log("Button_Clear OnClick()");
            GameManager.Instance.HideEarth();
            GameManager.Instance.HideStars();
        }
        else if (go == GameObject.Find(ButtonName.Button_Switch.ToString()))
        {
            Debug.Log("Button_Camera OnClick()");
            // Front or Rear goes to Both, and any other type goes to Front.
            if(EasyAR.ARBuilder.Instance.CameraDeviceBehaviours[0].CameraDeviceType == EasyAR.CameraDeviceBaseBehaviour.DeviceType.Front ||
               EasyAR.ARBuilder.Instance.CameraDeviceBehaviours[0].CameraDeviceType == EasyAR.CameraDeviceBaseBehaviour.DeviceType.Rear)
                StartCoroutine(SwitchCamera(EasyAR.CameraDeviceBaseBehaviour.DeviceType.Both));
            else
                StartCoroutine(SwitchCamera(EasyAR.CameraDeviceBaseBehaviour.DeviceType.Front));
        }
        else if (go == GameObject.Find(ButtonName.Button_Camera.ToString()))
        {
            CaptureAudio.SetActive(true);
            StartCoroutine(GameManager.Instance.Capture(Camera.main, GameManager.earthCamera));
        }
    }

    /// <summary>
    /// Renders the cameras in order into one RenderTexture and reads it into a new RGB24 texture
    /// that the caller must destroy. The cameras and the active target are reset before the
    /// RenderTexture is destroyed.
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
    /// Captures at a fixed 1920x1080 and shows the still on realiyImage while the first device
    /// reopens with the new type. The still is hidden and destroyed after one second and a fixed
    /// update.
    /// </summary>
    public IEnumerator SwitchCamera(EasyAR.CameraDeviceBaseBehaviour.DeviceType type)
    {
        Camera camera = UnityEngine.Object.FindObjectOfType<EasyAR.RenderCameraBehaviour>().GetComponent<Camera>();
        Rect rect = new Rect(0, 0, 1920, 1080);
        var t2d = CaptureCamera(rect, camera, Camera.main, GameManagerBase.earthCamera);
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

    public void Update()
    {
        // Unity reports the Android back button as KeyCode.Escape, so this check runs only on
        // Android players.
        if (Application.platform == RuntimePlatform.Android)
        {
            //监听返回键
            if (Input.GetKeyDown(KeyCode.Escape))
            {             
                gameObject.AddComponent<GUIMessageBoxManager>();
                GUIMessageBoxManager.Instance.Show(new Vector2(0, 0), new Vector2(800, 300), "是否返回主界面?", () =>
                {
                    Back();
                }, () =>
                {
                    Cancel();
                }, 2);
            }
        }
    }

    void Back()
    {
        GUIMessageBoxManager.Instance.Close();
        // The box is closed before the scene-change coroutine starts.
        StartCoroutine(SceneMgr.Instance.ChangeScene("SceneMainMenu",false));
    }

    void Cancel()
    {
        GUIMessageBoxManager.Instance.Close();
    }
}
