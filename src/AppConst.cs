/*
 * Holds the app's shared settings as static members: scene and asset names, mode identifiers,
 * server addresses, file names and feature flags. Most are mutable static fields rather than
 * constants, so other code can change them at runtime. Several values are built from others during
 * static initialization, in declaration order, and getDownloadURL combines them to pick between
 * bundled and remote resource locations.
 */
using UnityEngine;

public class AppConst
{
    //=================================场景名=============================
	public const string SceneLogo = "SceneLogo";
	public const string SceneLoading = "SceneLoading";
	public const string SceneMainMenu = "SceneMainMenu";
    public const string SceneVerification = "SceneVerification";
    public const string SceneGame = "SceneGame";

    public const string earth_country = "earth_country";
	public const string earth_build_all = "earth_build_all";
    public const string earth_animal = "earth_animal";
	public const string earth_sun_all = "earth_sun_all";
	public const string earth_weather = "earth_weather";

	//true：调试模式，会先删除装入的所有资源
	public static bool DEBUG_VERIFICATION = false;

	// Frame Rate. Set 30 for better performance. 
	// Otherwise There will be some missing frame if there are video playing at 30 FPS.
	public static int GameFrameRate = 45;

	//游戏名
	public static string AppName = @"AR_Globe_brand";

	/// <summary>
	/// Read once from the player settings when the class is first initialized; later fields derive
	/// from it, so it must stay declared above them.
	/// </summary>
	public static string BuildVersion = Application.version;

	// remote APP version(Will use to check and update the APK)
	public static string RemoteBuildVersion = "1.0";
	// is APP force updated until the version is same with the remote?
	public static bool ForcedUpdating = false;

	/// <summary>
	/// Keeps only the text before the first dot: version "2.3.1" gives "_v2", and a version with no
	/// dot such as "5" gives "_v5".
	/// </summary>
	public static string ResFolderExt = "_v" + BuildVersion.Split ('.')[0];
    public static string ResourcesVersion = "v0_1";
	public static string ExtName = string.Empty;
	public static string AssetDirname = "StreamingAssets";

	//包名
	public static string AppName_CN = "示例AR地球仪";
	public static string Channel = "1004-brand";

	public static string ActivatePackageType = "f";
	public static string UserActivate = "fearthActivate";
	public static string ProductType = "fearth";

	public static string CheckStatusKey = "FEarth";
	public static bool AutoShowSwitch = true;

	/// <summary>
	/// defaultMode has the same value as ModeName_Country.
	/// </summary>
	public static string defaultMode = "mode0";
	public static string ModeName_Animal = "mode2";
	public static string ModeName_Building = "mode1";
	public static string ModeName_SolarSystem = "mode3";
	public static string ModeName_Weather = "mode4";
	public static string ModeName_EarthMoon = "mode5";
	public static string ModeName_Country = "mode0";
	public static string ModeName_Dinosaur = "mode6";
	public static string ModeName_Aviation = "mode7";

	//===========================下载地址====================================
	//core资源
	public static string ApkUrl = "https://oss.arglobe.example/android/AR_Globe_brand/Android";
	public static string IapUrl = "https://itunes.apple.com/cn/app/ar-globe/idYOUR_APP_ID?l=zh&ls=1&mt=8";
    
	//app store id
	public static string AppId = "YOUR_APP_ID";

	public static string ZipPwd = "YOUR_ZIP_PASSWORD";
	// local files
	public static string localFilesXml = "local_files.xml";
	// remote files
	public static string remoteFilesXml = "files.xml";

	public static string imageTargetsXml = "imagetargets.xml";

	//==============================测试地址=============================

	public static string testAssetPath = ApkUrl + ResFolderExt + '/';
	//序列号激活地址
	public static string testScanPath = "https://interface.arglobe.example/ActivatePackage.ashx?imei=";
    //提交uuid地址
	public static string testDataPath = "https://interface.arglobe.example/GetUserActivate.ashx?imei=";
    // 调用授权接口CheckStatus
	public static string checkStatusUrl = "https://interface.arglobe.example/CheckStatus.ashx?key=" + CheckStatusKey;


	// APP内嵌资源
	public static bool LoadFromStreamingAssets = false;

	/// <summary>
	/// Builds a full resource path by appending fileName to a base chosen by
	/// LoadFromStreamingAssets; the flag is read on every call, so switching it at runtime changes
	/// later results.
	/// </summary>
	public static string getDownloadURL(string fileName)
	{
		if (LoadFromStreamingAssets) {
			return Application.streamingAssetsPath + '/' + fileName;
		} else {
			// With ResFolderExt "_v2", "files.xml" becomes ApkUrl followed by "_v2/files.xml".
			return ApkUrl + ResFolderExt + '/' + fileName;
		}
	}

	/// <summary>
	/// Thirty-six names in three groups, center, up and down, each numbered 0 to 330 in steps of
	/// 30.
	/// </summary>
	public enum ImageTargetName
	{
		ImageTarget_center0,
		ImageTarget_center30,
		ImageTarget_center60,
		ImageTarget_center90,
		ImageTarget_center120,
		ImageTarget_center150,
		ImageTarget_center180,
		ImageTarget_center210,
		ImageTarget_center240,
		ImageTarget_center270,
		ImageTarget_center300,
		ImageTarget_center330,
		ImageTarget_up0,
		ImageTarget_up30,
		ImageTarget_up60,
		ImageTarget_up90,
		ImageTarget_up120,
		ImageTarget_up150,
		ImageTarget_up180,
		ImageTarget_up210,
		ImageTarget_up240,
		ImageTarget_up270,
		ImageTarget_up300,
		ImageTarget_up330,
		ImageTarget_down0,
		ImageTarget_down30,
		ImageTarget_down60,
		ImageTarget_down90,
		ImageTarget_down120,
		ImageTarget_down150,
		ImageTarget_down180,
		ImageTarget_down210,
		ImageTarget_down240,
		ImageTarget_down270,
		ImageTarget_down300,
		ImageTarget_down330
	};
}
