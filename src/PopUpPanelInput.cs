/*
 * Wires the popup's controls once, when the panel first wakes: the close button, a click on the
 * selected-object view, and one button per child of "Toggles" that switches GameManager's
 * description to that child's index. GameManager's setMaxToggleNumEvent then shows only as many
 * toggle buttons as there are descriptions.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 弹出框：详情切换按钮、关闭按钮，点击选中物体的视图进入展柜
/// </summary>
public class PopUpPanelInput : MonoBehaviour
{
    private Transform toggles;

    // 面板初始隐藏，首次显示时 Awake 才执行，随后 GameManager 立即发出 setMaxToggleNumEvent
    void Awake()
    {
        GameManager.Instance.setMaxToggleNumEvent += SetMaxToggleNum;
        transform.Find("Button_Close").GetComponent<Button>().onClick.AddListener(OnClose);
        EventTriggerListener.Get(transform.Find("SelectedGameObject").gameObject).onClick = OnSelectedGameObjectClick;

        toggles = transform.Find("Toggles");
        for (int i = 0; i < toggles.childCount; i++)
        {
            // Copying i gives each lambda its own index; all lambdas would otherwise share the one
            // loop variable and see its final value.
            int index = i;
            toggles.GetChild(i).GetComponent<Button>().onClick.AddListener(() => GameManager.Instance.SwitchCountryDescription(index));
        }
    }

    //显示与详情数量相同的切换按钮
    private void SetMaxToggleNum(int num)
    {
        for (int i = 0; i < toggles.childCount; i++)
        {
            // A num of 0 hides every toggle, and a num above the child count shows them all.
            toggles.GetChild(i).gameObject.SetActive(i < num);
        }
    }

    //关闭弹出框，并清除为其生成的克隆体
    private void OnClose()
    {
        GameManager.Instance.ShowPopUpWindow(null, false);
        GameManager.Instance.CleanDimension2Children();
    }

    //关闭弹出框，进入展柜
    private void OnSelectedGameObjectClick(GameObject go)
    {
        GameManager.Instance.ShowPopUpWindow(null, false);
        // The current rttCloneGo goes to the showcase, not the clicked view object go.
        GameManager.Instance.SelectedGoExhibition(GameManager.rttCloneGo, true);
    }
}
