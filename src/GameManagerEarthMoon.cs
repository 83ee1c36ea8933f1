/*
 * Runs the Earth–Moon mode on the model under GameManager.currentEarth. InitSolarSystem must be
 * called first: it finds "earth" and "moon" under the model's "Sphere01" child and records the
 * Earth's start pose and the Moon's offset from it. The Update methods step rotation and orbits by
 * Time.fixedDeltaTime, so each is meant for one call per physics step. The Moon's offset is turned
 * separately and added back to the Earth's position, so the Moon follows the Earth around its
 * orbit. lookAtGo is the observed target: the button sets it to the Earth, and leaving or clearing
 * nulls it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 地月模式（mode5）：地球自转、沿轨道公转，月球绕地球公转并自转
/// </summary>
public class GameManagerEarthMoon : MonoBehaviour
{
    private static GameManagerEarthMoon _Instance;
    public Shader lightshader;              //弹出框中星球模型使用的光照 shader
    public GameObject solarSystemBar;
    public GameObject lookAtEarthButton;

    private const float AutogirationSpeed = 60f;     //地球自转（度/秒）
    private const float RevolutionSpeed = 10f;       //地球公转（度/秒）
    private const float MoonRevolutionSpeed = 30f;   //月球公转（度/秒）
    private const float MoonAutogirationSpeed = 30f; //月球自转（度/秒）
    private const float PopupRotateSpeed = 30f;      //弹出框中模型旋转（度/秒）

    private Transform earth;
    private Transform moon;
    private Vector3 earthStartPosition;
    private Quaternion earthStartRotation;
    private Vector3 moonOffset;             //月球相对地球的位置（Sphere01 空间）
    private GameObject lookAtGo;
    private GameObject popUpPanel;

    public static GameManagerEarthMoon Instance
    {
        get { return _Instance; }
    }

    void Awake()
    {
        _Instance = this;
    }

    #region 进入/离开模式
    /// <summary>
    /// 在当前模型 Sphere01 下找到地球和月球，记下地球的初始位置
    /// </summary>
    public void InitSolarSystem()
    {
        // If the model lacks "Sphere01", "earth" or "moon", Find returns null and the following
        // lines throw.
        Transform sphere = GameManager.currentEarth.transform.Find("Sphere01");
        earth = sphere.Find("earth");
        moon = sphere.Find("moon");
        earthStartPosition = earth.localPosition;
        earthStartRotation = earth.localRotation;
        // The offset is in Sphere01 space and is later rotated in place, so it always holds the
        // Moon's current position relative to the Earth.
        moonOffset = moon.localPosition - earth.localPosition;
        lookAtGo = null;
    }

    public void LeaveSolarSystem()
    {
        lookAtGo = null;
        solarSystemBar.SetActive(false);
    }

    public void InitSolarSystemBar()
    {
        solarSystemBar.SetActive(true);
    }
    #endregion

    #region 按钮
    public void InitButton()
    {
        Button button = lookAtEarthButton.GetComponent<Button>();
        // RemoveAllListeners clears listeners added at runtime, so repeated InitButton calls leave
        // SetLookAtEarth attached once.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(SetLookAtEarth);
    }

    public void ShowButton()
    {
        lookAtEarthButton.SetActive(true);
    }

    public void HideButton()
    {
        lookAtEarthButton.SetActive(false);
    }
    #endregion

    #region 观察目标
    public void ClearLookAtGo()
    {
        lookAtGo = null;
    }

    public bool isLookAtGoNull()
    {
        return lookAtGo == null;
    }

    public GameObject GetLookAtGo()
    {
        return lookAtGo;
    }

    public void SetLookAtEarth()
    {
        lookAtGo = earth.gameObject;
    }

    public void ResetEarthPos()
    {
        earth.localPosition = earthStartPosition;
        earth.localRotation = earthStartRotation;
        // moonOffset is not restored here, so the Moon returns beside the Earth at its current
        // angle rather than its starting one.
        moon.localPosition = earth.localPosition + moonOffset;
    }
    #endregion

    #region 每个物理步的更新
    //地球自转
    public void UpdateAutogiration()
    {
        // Rotate turns about the Earth's own Y axis. At a fixedDeltaTime of 0.02 that is 1.2
        // degrees per step.
        earth.Rotate(0f, AutogirationSpeed * Time.fixedDeltaTime, 0f);
    }

    //被观察的地球绕 Sphere01 原点公转
    public void UpdateRevolution()
    {
        // Rotating the position vector about Sphere01's Y axis moves the Earth along a circle
        // around Sphere01's origin at its current radius and height. That is 0.2 degrees per 0.02
        // s step.
        earth.localPosition = Quaternion.Euler(0f, RevolutionSpeed * Time.fixedDeltaTime, 0f) * earth.localPosition;
    }

    //月球绕地球公转并自转
    public void UpdateMoonRevolutionAndAutogiration()
    {
        float dt = Time.fixedDeltaTime;
        moonOffset = Quaternion.Euler(0f, MoonRevolutionSpeed * dt, 0f) * moonOffset;
        // The position is set from the Earth's position after this step's revolution, so the Moon
        // stays attached to the moving Earth.
        moon.localPosition = earth.localPosition + moonOffset;
        moon.Rotate(0f, MoonAutogirationSpeed * dt, 0f);
    }

    //弹出框打开时，其中的模型持续旋转
    public void updatePopupWindow()
    {
        if (popUpPanel == null)
        {
            // The panel is looked up once and cached. A missing path makes Find return null and
            // .gameObject throw.
            popUpPanel = GameManager.Instance.guiRoot.transform.Find("Canvas/PopUpPanel").gameObject;
        }
        if (popUpPanel.activeSelf && GameManager.rttCloneGo != null)
        {
            GameManager.rttCloneGo.transform.Rotate(0f, PopupRotateSpeed * Time.fixedDeltaTime, 0f);
        }
    }
    #endregion
}
