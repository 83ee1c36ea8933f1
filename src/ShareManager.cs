/*
 * Wraps the ShareSDK component on the same GameObject. Start registers five result callbacks, and
 * ShowShareMenu opens the platform picker to share a saved screenshot. The callbacks only print
 * outcomes. The static Instance stays null until Start has run.
 */
using UnityEngine;
using System.Collections;

using cn.sharesdk.unity3d;


public class ShareManager : MonoBehaviour
{
    private static ShareManager _Instance;

    public static ShareManager Instance
    {
        get
        {
            return _Instance;
        }
    }

    /// <summary>
    /// Fetched from this GameObject in Start, so the ShareSDK component must be attached alongside
    /// this one.
    /// </summary>
    public ShareSDK ssdk;

    void Start()
    {
        _Instance = this;
        ssdk = this.gameObject.GetComponent<ShareSDK>();
        // The five handlers follow one pattern: print on success, print the result's stack and msg
        // entries on failure, and print on cancel.
        ssdk.authHandler = OnAuthResultHandler;
        ssdk.shareHandler = OnShareResultHandler;
        ssdk.showUserHandler = OnGetUserInfoResultHandler;
        ssdk.getFriendsHandler = OnGetFriendsResultHandler;
        ssdk.followFriendHandler = OnFollowFriendResultHandler;
    }

    #region 自己加入的分享界面
    /// <summary>
    /// 分享菜单
    /// </summary>
    public void ShowShareMenu()
    {

        // Text, title and comment are left empty and the type is Image. The shared content is
        // therefore the file at persistentDataPath/screenshot.png, which this class does not
        // write.
        ShareContent content = new ShareContent();

        content.SetText(string.Empty);

        string imagePath = Application.persistentDataPath + "/screenshot.png";
        content.SetImagePath(imagePath);
        content.SetTitle(string.Empty);
        content.SetSite(AppConst.AppName_CN);
        content.SetSiteUrl("http://www.weltato.com");

        content.SetComment(string.Empty);
        content.SetShareType(ContentType.Image);


        // Shows ShareSDK's platform list for this content, passing 100 and 100 as the last two
        // arguments.
        ssdk.ShowPlatformList(null, content, 100, 100);
    }
    #endregion
    void Update()
    {
    }

    #region authorize callback event

    void OnAuthResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("authorize success !" + "Platform :" + type);
        }
        else if (state == ResponseState.Fail)
        {
            // The result table is read by key; a missing key yields null, which the concatenation
            // prints as empty.
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }

    /// <summary>
    /// 回调获取UserInfo
    /// </summary>
    /// <param name="result">返回结果</param>
    void OnGetUserInfoResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("get user info result :");
            // MiniJSON serializes the whole result table for the log.
            print(MiniJSON.jsonEncode(result));
            print("Get userInfo success !" + "Platform :" + type);
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }

    }

    #endregion

    #region share callback event

    /// <summary>
    /// Receives the outcome of shares such as the one ShowShareMenu starts.
    /// </summary>
    void OnShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("share successfully - share result :");
            print(MiniJSON.jsonEncode(result));
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }
    #endregion

    #region 获取列表
    /// <summary>
    /// Friend-list results are only logged; nothing is stored.
    /// </summary>
    void OnGetFriendsResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("get friend list result :");
            print(MiniJSON.jsonEncode(result));
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }
    #endregion


    #region 关注朋友回调
    /// <summary>
    /// Follow results are only logged.
    /// </summary>
    void OnFollowFriendResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("Follow friend successfully !");
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }
    #endregion

}
