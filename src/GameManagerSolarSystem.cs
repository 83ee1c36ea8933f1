/*
 * Runs the solar-system mode on the model under GameManager.currentEarth. InitSolarSystem treats
 * "sun" as the centre and every other direct child of "Sphere01" as a planet, in hierarchy order.
 * updateSolarSystem then orbits and spins them on each physics step. Freedom_Mode and lookAtGo are
 * state that other code reads: targeting the sun or re-entering the mode turns Freedom_Mode off.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 太阳系模式（mode3）：行星绕太阳公转并自转，脱离识别图后相机对准太阳
/// </summary>
public class GameManagerSolarSystem : MonoBehaviour
{
    private static GameManagerSolarSystem _Instance;
    public GameObject solarSystemBar;

    [HideInInspector]
    public bool Freedom_Mode = false;     //true：相机不再自适应，自由观察

    private const float RevolutionSpeed = 40f;  //最内侧行星的公转角速度（度/秒）
    private const float AutogirationSpeed = 60f; //自转角速度（度/秒）

    private GameObject sun;
    private List<Transform> planets = new List<Transform>();
    private GameObject lookAtGo;

    public static GameManagerSolarSystem Instance
    {
        get { return _Instance; }
    }

    void Awake()
    {
        _Instance = this;
    }

    #region 进入/离开模式
    /// <summary>
    /// 在当前模型 Sphere01 下找到太阳和行星
    /// </summary>
    public void InitSolarSystem()
    {
        // Clearing first means that entering the mode again does not add the same planets twice.
        planets.Clear();
        Transform sphere = GameManager.currentEarth.transform.Find("Sphere01");
        sun = sphere.Find("sun").gameObject;
        for (int i = 0; i < sphere.childCount; i++)
        {
            Transform child = sphere.GetChild(i);
            if (child.gameObject != sun)
            {
                // Planets keep child order, and that order alone sets their speeds below.
                planets.Add(child);
            }
        }
        lookAtGo = null;
        Freedom_Mode = false;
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

    public void SetLookAtSun()
    {
        lookAtGo = sun;
        Freedom_Mode = false;
    }

    public bool isLookingAtSun()
    {
        return lookAtGo == sun;
    }
    #endregion

    /// <summary>
    /// 每个物理步：行星在 Sphere01 空间中绕太阳公转（越远越慢）并自转
    /// </summary>
    public void updateSolarSystem()
    {
        float dt = Time.fixedDeltaTime;
        Vector3 center = sun.transform.localPosition;
        for (int i = 0; i < planets.Count; i++)
        {
            Transform planet = planets[i];
            // The orbit speed is divided by the planet's index plus one: the first child turns at
            // 40°/s, the second at 20°/s and the third at about 13.3°/s. So "farther is slower"
            // holds only if the children are ordered outward. At 0.02 s the first moves 0.8° per
            // step.
            Quaternion step = Quaternion.Euler(0f, RevolutionSpeed / (i + 1) * dt, 0f);
            // The offset from the sun is rotated and then added back, so planets circle the sun's
            // position even when it is not at the origin. Their height does not change.
            planet.localPosition = center + step * (planet.localPosition - center);
            planet.Rotate(0f, AutogirationSpeed * dt, 0f);
        }
    }
}
