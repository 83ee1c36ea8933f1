// Stands in for the ShareREC screen recorder plugin (cn.sharerec): no recording; starting/stopping call the handlers, the rest logs what it would do.
using UnityEngine;

namespace cn.sharerec
{
    public delegate void OnRecorderEvent();

    public class MP4
    {
        readonly string path;

        public MP4(string localPath) { path = localPath; }
        public string getLocalPath() { return path; }
    }

    public static class ShareRECImpl
    {
        public static void SetRecordAudioFromMic()
        {
            Debug.Log("[ShareREC] record audio from the microphone");
        }
    }

    public static class ShareREC
    {
        public static OnRecorderEvent OnRecorderStartedHandler;
        public static OnRecorderEvent OnRecorderStoppedHandler;
        static string text;
        static bool shareAfterUpload;

        public static MP4 LastVideo { get; private set; }

        public static bool IsAvailable() { return true; }

        public static void StartRecorder()
        {
            Debug.Log("[ShareREC] recorder started");
            if (OnRecorderStartedHandler != null) OnRecorderStartedHandler();
        }

        public static void StopRecorder()
        {
            // Only a path is made up here and no file is written to it, unlike the real recorder,
            // which leaves the recorded video at its local path.
            LastVideo = new MP4(Application.persistentDataPath + "/sharerec.mp4");
            Debug.Log("[ShareREC] recorder stopped, video " + LastVideo.getLocalPath());
            if (OnRecorderStoppedHandler != null) OnRecorderStoppedHandler();
        }

        public static void PauseRecorder() { Debug.Log("[ShareREC] recorder paused"); }
        public static void ResumeRecorder() { Debug.Log("[ShareREC] recorder resumed"); }

        public static void setShareAfterUpload()
        {
            shareAfterUpload = true;
            Debug.Log("[ShareREC] share after upload");
        }

        public static void SetText(string value) { text = value; }

        public static void ShowShare()
        {
            Debug.Log("[ShareREC] share video " + (LastVideo == null ? "(none)" : LastVideo.getLocalPath()) + " with text \"" + text + "\"" + (shareAfterUpload ? " after upload" : ""));
        }
    }
}
