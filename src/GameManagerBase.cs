using UnityEngine;

/// <summary>
/// 游戏场景管理基类：场景根节点的引用
/// </summary>
public class GameManagerBase : SceneBase
{
    public GameObject earthRoot;
    public GameObject guiRoot;
    public GameObject arRoot;
    public GameObject dimension2;
    public GameObject earthCameraGo;

    public static Camera earthCamera;

    // GameManager 声明了 Awake，SceneBase 声明了 Start，这里用 OnEnable
    private void OnEnable()
    {
        earthCamera = earthCameraGo.GetComponent<Camera>();
    }
}
