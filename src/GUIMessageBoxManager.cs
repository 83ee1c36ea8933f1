/*
 * Draws one IMGUI message box with no button, one button or two buttons. Show turns a centre
 * offset and a size into a screen rectangle, stores the text, callbacks and type, and sets
 * showing. OnGUI then draws the box on every GUI pass until Close clears that flag. A pressed
 * button runs its callback, or closes the box when that callback is null, so a callback that wants
 * the box gone must call Close itself. Instance is set in Awake, so the component must exist
 * before Instance is read.
 */
using System;
using UnityEngine;

namespace GUIMessageBox
{
}

/// <summary>
/// IMGUI 消息框：先 AddComponent，再用 Instance.Show(...)
/// </summary>
public class GUIMessageBoxManager : MonoBehaviour
{
    public enum TypeMessageBox
    {
        TMB_TITLE,                  //只有文字
        TMB_TITLE_AND_BUTTON,       //文字加一个按钮
        TMB_TITLE_AND_TWIN_BUTTONS  //文字加两个按钮
    }

    public const string OkCaption = "确定";
    public const string CancelCaption = "取消";

    private static GUIMessageBoxManager _Instance;
    private bool showing;
    private Rect boxRect;
    private string message;
    private Action action1;
    private Action action2;
    private TypeMessageBox type;

    public static GUIMessageBoxManager Instance
    {
        get { return _Instance; }
    }

    void Awake()
    {
        _Instance = this;
    }

    #region Show
    /// <summary>
    /// position 为相对屏幕中心的偏移（y 向上），size 为框的大小
    /// </summary>
    public void Show(Vector2 position, Vector2 size, string text, Action button1, Action button2, TypeMessageBox type)
    {
        // GUI y grows downward, so position.y is subtracted. Example: screen 1920x1080, size
        // 600x300, position (0,100) gives x = 660 and y = 390 - 100 = 290, which is 100 px above
        // centre.
        boxRect = new Rect((Screen.width - size.x) / 2 + position.x, (Screen.height - size.y) / 2 - position.y, size.x, size.y);
        message = text;
        action1 = button1;
        action2 = button2;
        this.type = type;
        showing = true;
    }

    public void Show(Vector2 position, Vector2 size, string text, Action button1, Action button2, int type)
    {
        // The int is cast with no range check. 0 shows text only, 1 adds an OK button and 2 adds
        // OK and Cancel; any other value draws only the box.
        Show(position, size, text, button1, button2, (TypeMessageBox)type);
    }

    public void Show(Vector2 position, Vector2 size, string text, Action button1, int type = 1)
    {
        // With the default type 1, the single button runs button1.
        Show(position, size, text, button1, null, (TypeMessageBox)type);
    }

    public void Show(Vector2 position, Vector2 size, string text, int type)
    {
        Show(position, size, text, null, null, (TypeMessageBox)type);
    }

    public void Show(Vector2 position, Vector2 size, string text, TypeMessageBox type)
    {
        Show(position, size, text, null, null, type);
    }
    #endregion

    public void Close()
    {
        showing = false;
    }

    void OnGUI()
    {
        if (!showing)
        {
            return;
        }
        GUI.Box(boxRect, message);
        // Each button is a third of the box's width and a quarter of its height, 10 px above the
        // bottom. For a 600x300 box that is 200x75 at yMax - 85.
        float w = boxRect.width / 3, h = boxRect.height / 4, y = boxRect.yMax - h - 10;
        if (type == TypeMessageBox.TMB_TITLE_AND_BUTTON)
        {
            if (GUI.Button(new Rect(boxRect.center.x - w / 2, y, w, h), OkCaption))
            {
                Press(action1);
            }
        }
        else if (type == TypeMessageBox.TMB_TITLE_AND_TWIN_BUTTONS)
        {
            // Both buttons are drawn before either result is checked, so both appear on every
            // pass. OK sits w/3 in from the left, and Cancel is mirrored w/3 in from the right.
            bool ok = GUI.Button(new Rect(boxRect.x + w / 3, y, w, h), OkCaption);
            bool cancel = GUI.Button(new Rect(boxRect.xMax - w * 4 / 3, y, w, h), CancelCaption);
            // If both report a press in one pass, only OK's callback runs.
            if (ok)
            {
                Press(action1);
            }
            else if (cancel)
            {
                Press(action2);
            }
        }
    }

    //没有回调的按钮只关闭消息框
    private void Press(Action action)
    {
        if (action != null)
        {
            action();
        }
        else
        {
            Close();
        }
    }
}
