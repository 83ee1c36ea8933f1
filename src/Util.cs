using UnityEngine;

/// <summary>
/// 路径与场景名工具
/// </summary>
public static class Util
{
    /// <summary>
    /// 场景名，与 AppConst 相同（用作 case 标签）
    /// </summary>
    public static class SceneName
    {
        public const string SceneLogo = AppConst.SceneLogo;
        public const string SceneLoading = AppConst.SceneLoading;
        public const string SceneMainMenu = AppConst.SceneMainMenu;
        public const string SceneVerification = AppConst.SceneVerification;
        public const string SceneGame = AppConst.SceneGame;
    }

    /// <summary>
    /// 外置读写目录，以 "/" 结尾
    /// </summary>
    public static string PersistentDataPath
    {
        get { return Application.persistentDataPath + "/"; }
    }

    /// <summary>
    /// 当前版本资源在 CDN 上的目录，以 "/" 结尾
    /// </summary>
    public static string SourceWebUrl
    {
        get { return AppConst.getDownloadURL(string.Empty); }
    }

    public static string GetPersistentDataPath()
    {
        return PersistentDataPath;
    }

    /// <summary>
    /// StreamingAssets 的 WWW 地址；Android 上该路径本身已是 jar:file:// 地址
    /// </summary>
    public static string GetStreamingAssetsPath()
    {
        string path = Application.streamingAssetsPath;
        if (path.Contains("://"))
        {
            return path;
        }
        return "file://" + path;
    }
}
