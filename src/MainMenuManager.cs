/*
 * Records itself as the menu's instance in Start. When the global new-version flag is set, it
 * opens one of two update panels: the forced-update panel if AppConst.ForcedUpdating is true,
 * otherwise the ordinary tip.
 */
using EasyAR;
using UnityEngine;


public class MainMenuManager : MonoBehaviour
{
		#region 属性
		public GameObject NewVersionTipGO;//版本更新面板
		public GameObject AboutInfoGO;//关于面板
		public GameObject DownloadNewGo;//获取最新版本面板
		public GameObject StartButton;//开启APP按钮
    public GameObject NewVersionTip2GO;//新版本强制更新面板
    private static MainMenuManager _Instance;

    public static MainMenuManager Instance
	{
		get { return MainMenuManager._Instance; }
	}
		#endregion

		#region 各种start、update、awake（初始验证场景，需要的东西）

		// Use this for initialization
		void Start ()
		{
            // Instance stays null until this Start has run.
            MainMenuManager._Instance = this;
			#region 版本信息更新
            if(GlobalManager.newVersionUpdate)
            {
                // When newVersionUpdate is false, neither panel is touched.
                if (AppConst.ForcedUpdating)
                {
                    NewVersionTip2GO.SetActive(true);
                }
                else
                {
                    NewVersionTipGO.SetActive(true);
                }
            }
			#endregion
		}


    #endregion
	
}
