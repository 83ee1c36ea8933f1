/*
 * Hides its own object when either of two named buttons is clicked, and for Button1 then opens a
 * web page.
 */
using UnityEngine;
using UnityEngine.UI;

public class MakerTip : MonoBehaviour {

	// Use this for initialization
    void Start()
    {
        // Both buttons must be active when Start runs, because Find skips inactive objects and a
        // missing one makes GetComponent fail.
        GameObject btnObj1 = GameObject.Find("Button1");
        Button button1 = btnObj1.GetComponent<Button>();
        button1.onClick.AddListener(() =>
        {
            OnClick(btnObj1);
        });

        GameObject btnObj2 = GameObject.Find("Button2");
        Button button2 = btnObj2.GetComponent<Button>();
        button2.onClick.AddListener(() =>
        {
            OnClick(btnObj2);
        });
    }

    public void hideAppleTip()
    {
        this.gameObject.SetActive(false);
    }

    public void showScanImg()
    {
        hideAppleTip();
        Application.OpenURL("https://oss.arglobe.example/htmls/earth_brand.html");
    }

    public void OnClick(GameObject sender)
    {
        // Matches on object name, so renaming a button stops its handler.
        switch (sender.name)
        {
            case "Button1":
                showScanImg();
                break;
            case "Button2":
                hideAppleTip();
                break;
        }
    }
}
