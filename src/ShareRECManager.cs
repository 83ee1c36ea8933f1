/*
 * Records a clip of at most 15 seconds with ShareREC, then opens its share view. A click on rec
 * hides the controls and starts the recorder. The onStarted callback sets started, after which
 * Update grows a progress bar until the limit. At the limit Update stops the recorder, and
 * onStopped opens sharing. Recording also pauses and resumes with the app.
 */
using UnityEngine;
using cn.sharerec;
using UnityEngine.UI;

public class ShareRECManager : MonoBehaviour
{
    /// <summary>
    /// Each name must match a child transform of this object. Start, hideItems and showItems all
    /// look the children up by these names.
    /// </summary>
    enum ButtonName
    {
        rec,
        rec_back,
    };

    private bool started;
    private float rec_time;
    public GameObject rec_tip;
    public GameObject rec_progress_bar;
    public GameObject progressGO;
    private RectTransform progress_trans;
    private Vector2 max_progress;
    private Image rec_point_image;
    private float rec_point_frame;
    private float max_rec_time = 15f;

    // Use this for initialization
    void Start()
    {
        // Only children active at Start get a click listener. A name with no matching child makes
        // Find return null, and reading gameObject then throws.
        foreach (string buttonName in System.Enum.GetNames(typeof(ButtonName)))
        {
            var go = this.transform.Find(buttonName).gameObject;
            if (go.activeSelf)
            {
                EventTriggerListener.Get(go).onClick = OnButtonClick;
            }
        }
        progress_trans = progressGO.transform as RectTransform;
        max_progress = progress_trans.sizeDelta;
    }

    void OnEnable()
    {
        rec_time = 0;
    }
    void OnDisable()
    {
        rec_time = 0;
    }

    void hideItems()
    {
        foreach (string buttonName in System.Enum.GetNames(typeof(ButtonName)))
        {
            GameObject go = this.transform.Find(buttonName).gameObject;
            // The rec button is faded to alpha 0 instead of being deactivated, so it stays active
            // while hidden. The other buttons are deactivated.
            if (buttonName == ButtonName.rec.ToString())
            {
                Image img = go.GetComponent<Image>();
                img.color = new Color(img.color.r, img.color.g, img.color.b, 0);
            }
            else
            {
                go.SetActive(false);
            }

        }
        rec_tip.SetActive(false);
        rec_progress_bar.SetActive(true);
    }

    void showItems()
    {
        foreach (string buttonName in System.Enum.GetNames(typeof(ButtonName)))
        {
            GameObject go = this.transform.Find(buttonName).gameObject;
            if (buttonName == ButtonName.rec.ToString())
            {
                Image img = go.GetComponent<Image>();
                img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
            }
            else
            {
                go.SetActive(true);
            }

        }
        rec_tip.SetActive(true);
        rec_progress_bar.SetActive(false);
    }
    void OnButtonClick(GameObject go)
    {
        // GameObject.Find searches only active objects, so a click matches a button only while
        // that button is active.
        if (go == GameObject.Find(ButtonName.rec_back.ToString()))
        {
            Debug.Log("rec_back OnButtonDown()");
            ExhibitionInput.Instance.hideVideo();
        }
        else
            if (go == GameObject.Find(ButtonName.rec.ToString()))
            {
                {
                    Debug.Log("ShareREC.IsAvailable ()=" + ShareREC.IsAvailable());

                    // A recording begins only if ShareREC is available and none is running.
                    // started turns true in onStarted, not here, so Update's timer waits for the
                    // recorder.
                    if (ShareREC.IsAvailable() && !started)
                    {
                        rec_time = 0;
                        Debug.Log("rec OnButtonDown()");
                        hideItems();
                        ShareREC.OnRecorderStartedHandler = onStarted;
                        ShareREC.StartRecorder();
                        ShareREC.setShareAfterUpload();
                        ShareRECImpl.SetRecordAudioFromMic();
                    }
                }
            }
    }

    void Update()
    {
        if (started)
        {
            rec_time += Time.deltaTime;
            // The bar width grows linearly: 7.5 s of the 15 s limit gives half of max_progress.x.
            float progress_x = (rec_time / max_rec_time) * max_progress.x;
            progress_trans.sizeDelta = new Vector2(progress_x, progress_trans.sizeDelta.y);
            // Past the limit, the bar is set to full, the stop handler is registered and the
            // controls reappear.
            if (rec_time > max_rec_time)
            {
                progress_trans.sizeDelta = max_progress;
                rec_time = 0;
                ShareREC.OnRecorderStoppedHandler = onStopped;
                ShareREC.StopRecorder();
                showItems();
            }
        }

    }


    void OnApplicationPause(bool pauseStatus)
    {

        if (pauseStatus)
        {
            ShareREC.PauseRecorder();
        }
        else {
            ShareREC.ResumeRecorder();
        }

    }

    void onStarted()
    {

        started = true;
    }

    /// <summary>
    /// Runs after the recorder stops. It clears started so Update stops timing, sets the app name
    /// as the share text and opens ShareREC's share view.
    /// </summary>
    void onStopped()
    {

        started = false;

        ShareREC.SetText(AppConst.AppName_CN);


        ShareREC.ShowShare();




    }

    void OnReturned()
    {
        Debug.Log("============== I am BACK!!!!");
    }

    void OnPlatformSelected(string name, MP4 mp4)
    {
        Debug.Log("menu \"" + name + "\" is selected");
        Debug.Log("video path:" + mp4.getLocalPath());
    }

}
