// Stands in for the ShareSDK Unity plugin (cn.sharesdk.unity3d): no social service; ShowPlatformList logs what would be shared and answers with it.
using System;
using System.Collections;
using LitJson;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum ResponseState
    {
        Success,
        Fail,
        Cancel
    }

    /// <summary>
    /// Only Unknown exists here, while the real plugin has one member for each social platform it
    /// supports.
    /// </summary>
    public enum PlatformType
    {
        Unknown = 0
    }

    public static class ContentType
    {
        public const int Image = 2;
    }

    public class ShareContent
    {
        readonly Hashtable shareParams = new Hashtable();

        public void SetText(string text) { shareParams["text"] = text; }
        public void SetImagePath(string path) { shareParams["imagePath"] = path; }
        public void SetTitle(string title) { shareParams["title"] = title; }
        public void SetSite(string site) { shareParams["site"] = site; }
        public void SetSiteUrl(string url) { shareParams["siteUrl"] = url; }
        public void SetComment(string comment) { shareParams["comment"] = comment; }
        public void SetShareType(int type) { shareParams["type"] = type; }
        public Hashtable GetShareParams() { return new Hashtable(shareParams); }
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);
        public EventHandler authHandler;
        public EventHandler shareHandler;
        public EventHandler showUserHandler;
        public EventHandler getFriendsHandler;
        public EventHandler followFriendHandler;
        int reqID;

        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            reqID++;
            Hashtable data = content.GetShareParams();
            Debug.Log("[ShareSDK] share menu at (" + x + "," + y + ") for " + (platforms == null ? "all platforms" : string.Join(",", Array.ConvertAll(platforms, p => p.ToString())))
                + ": text=\"" + data["text"] + "\" image=" + data["imagePath"] + " title=\"" + data["title"] + "\" site=\"" + data["site"] + "\" type=" + data["type"]);
            PlatformType type = platforms != null && platforms.Length > 0 ? platforms[0] : PlatformType.Unknown;
            // The handler runs at once with Success, before the call returns, whereas the real
            // plugin reports the outcome later, after the user has picked a platform or cancelled.
            if (shareHandler != null)
            {
                shareHandler(reqID, ResponseState.Success, type, data);
            }
            return reqID;
        }
    }

    public static class MiniJSON
    {
        public static string jsonEncode(object json)
        {
            JsonData data = ToJsonData(json);
            return data == null ? "null" : data.ToJson();
        }

        static JsonData ToJsonData(object value)
        {
            if (value == null) return null;
            if (value is JsonData) return (JsonData)value;
            if (value is string) return new JsonData((string)value);
            if (value is bool) return new JsonData((bool)value);
            if (value is int || value is short || value is byte || value is sbyte || value is ushort || value is Enum) return new JsonData(Convert.ToInt32(value));
            if (value is long || value is uint || value is ulong) return new JsonData(Convert.ToInt64(value));
            if (value is float || value is double || value is decimal) return new JsonData(Convert.ToDouble(value));
            JsonData data = new JsonData();
            if (value is IDictionary)
            {
                data.SetJsonType(JsonType.Object);
                foreach (DictionaryEntry e in (IDictionary)value)
                {
                    data[e.Key.ToString()] = ToJsonData(e.Value);
                }
                return data;
            }
            if (value is IEnumerable)
            {
                data.SetJsonType(JsonType.Array);
                foreach (object o in (IEnumerable)value)
                {
                    data.Add(ToJsonData(o));
                }
                return data;
            }
            return new JsonData(value.ToString());
        }
    }
}
