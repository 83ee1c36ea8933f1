/*
 * Starts one request to the IP location address when the component starts and reads the JSON
 * reply. If its status is "0", it stores the country, province and city for the get* properties.
 * Until then, and after a network error or any other status, those properties return empty
 * strings. Awake puts the component in _instance, so the last one to wake is the one reached
 * through it.
 */
using System.Collections;
using LitJson;
using UnityEngine;

/// <summary>
/// 按本机 IP 查询所在国家、省份、城市（未查到时为空字符串）
/// </summary>
public class BaiduIPLocation : MonoBehaviour
{
    public static BaiduIPLocation _instance;

    //IP 定位服务地址
    public static string URL = "https://api.map.baidu.com/location/ip";

    private string country = string.Empty;
    private string province = string.Empty;
    private string city = string.Empty;

    public string getCountry
    {
        get { return country; }
    }

    public string getProvince
    {
        get { return province; }
    }

    public string getCity
    {
        get { return city; }
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        StartCoroutine(GetLocation());
    }

    // 返回 {"status":0,"country":..,"province":..,"city":..}，查不到时 {"status":1,"message":..}
    private IEnumerator GetLocation()
    {
        WWW www = new WWW(URL + "?ip=");
        yield return www;
        if (www.error != null)
        {
            Debug.Log("IP location failed: " + www.error);
            // On a network error the fields keep their empty values and nothing is parsed.
            yield break;
        }
        JsonData jd = JsonMapper.ToObject(www.text);
        // The status is compared as text, so a numeric 0 in the reply matches through ToString.
        if (jd["status"].ToString() == "0")
        {
            country = jd["country"].ToString();
            province = jd["province"].ToString();
            city = jd["city"].ToString();
        }
        Debug.Log("IP location: " + www.text);
        www.Dispose();
    }
}
