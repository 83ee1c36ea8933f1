/*
 * At Start, wires each child of GameManager's mode content. Its Button closes the bar and starts
 * GameManager's mode-switch coroutine for the item's mode name. An optional "Download" child
 * starts a ModeResourcesManager download for that mode. Every handler captures its own item's
 * ModeData and Button.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 模式选择栏：点击模式按钮切换模式，点击 Download 下载该模式资源
/// </summary>
public class ModeSelectInput : MonoBehaviour
{
    void Start()
    {
        Transform content = GameManager.Instance.modeContent.transform;
        for (int i = 0; i < content.childCount; i++)
        {
            Transform item = content.GetChild(i);
            ModeData modeData = item.GetComponent<ModeData>();
            Button button = item.GetComponent<Button>();
            // modeData is declared inside the loop body, so each closure keeps its own item rather
            // than the last one.
            button.onClick.AddListener(() => OnModeClick(modeData));

            Transform download = item.Find("Download");
            if (download != null)
            {
                EventTriggerListener.Get(download.gameObject).onClick = (GameObject go) => OnDownloadClick(go, button, modeData);
            }
        }
    }

    private void OnModeClick(ModeData modeData)
    {
        Debug.Log("ModeSelect => " + modeData.modeName);
        ModeSelectBarAnimation.Instance.PopUp();
        // The coroutine runs on GameManager, so it does not depend on this component or the bar
        // staying active.
        GameManager.Instance.StartCoroutine(GameManager.Instance.SwitchModeAndGenerate(modeData.modeName));
    }

    private void OnDownloadClick(GameObject download, Button button, ModeData modeData)
    {
        Debug.Log("ModeDownload => " + modeData.modeName);
        //下载中不再响应点击
        EventTriggerListener.Get(download).onClick = null;
        //挂在常显的选择栏上，收起面板时下载不中断
        ModeResourcesManager manager = gameObject.AddComponent<ModeResourcesManager>();
        // Each click adds its own manager, so several downloads can run at once. On finish, each
        // hides its Download marker, enables the mode button and removes itself.
        manager.finishDelegateEvent += () =>
        {
            download.SetActive(false);
            button.interactable = true;
            Destroy(manager);
        };
        // The finish handler is attached before the download starts, so it is in place however
        // soon the download finishes.
        manager.BegainDownloadMode(modeData.modeName);
    }
}
