using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ARGlobe.Tests
{
    // Starts the program as the Player does (same scene builders, servers and commands) in a fresh data folder.
    // One engine per process: each launch resets it, and the app's statics that a new process would start with.
    public static class App
    {
        public static string Data;

        public static void Launch(bool online = true, string platform = "Android", bool toMenu = true)
        {
            PlayerLoop.Reset();
            EasyAR.ImageTrackerBaseBehaviour.MarkerInView = null;
            GlobalManager.currentSceneName = GlobalManager.nextSceneName = GlobalManager.auditFlag = null;
            GlobalManager.newVersionUpdate = GlobalManager.getUserActive = GlobalManager.VerifyFlag = false;
            AppConst.RemoteBuildVersion = "1.0";
            AppConst.ForcedUpdating = false;
            if (Data != null) try { Directory.Delete(Data, true); } catch (IOException) { }
            Data = Path.Combine(Path.GetTempPath(), "arglobe-test-" + Guid.NewGuid().ToString("N"));
            Host.Boot(Data, platform, online);
            if (toMenu) Until(() => GameObject.Find("Button_Start") != null, 20);
        }

        // Launches, then plays the game scene behind the activation check, as the host does.
        public static void Game(string platform = "Android")
        {
            Launch(true, platform);
            Enter();
        }

        public static void Enter()
        {
            Do("scene SceneGame");
            Until(() => GameManager.Instance != null && GameManager.Instance.GameUpdateFlag && GameObject.Find("Button_ModeArrow") != null, 30);
            Do("wait 0.2");
        }

        // A marker seen for a second, then lost until the globe rests before the earth camera.
        public static void LandAndRest(string marker = "ImageTarget_center0")
        {
            Do("marker " + marker);
            Do("wait 1");
            Do("marker");
            Until(() => GameManager.Instance.earthRoot.transform.position == Vector3.zero, 10);
        }

        public static void SwitchTo(int mode)
        {
            Do("click Button_ModeArrow");
            Do("click Button_Mode" + mode + "/Download");
            Until(() => Find("Button_Mode" + mode).GetComponent<UnityEngine.UI.Button>().interactable);
            Do("click Button_Mode" + mode);
            Until(() => GameManager.currentEarth != null && GameManager.currentEarth.name == "mode" + mode);
        }

        public static void Do(string command)
        {
            Host.Do(command);
        }

        public static void Until(Func<bool> condition, float seconds = 15)
        {
            float end = Time.realtimeSinceStartup + seconds;
            while (!condition() && Time.realtimeSinceStartup < end) Host.Wait(0.05f);
            if (condition()) return;
            lock (Debug.History) Assert.Fail("timed out after: " + string.Join("\n", Debug.History.Skip(Debug.History.Count - 15)));
        }

        public static GameObject Find(string name)
        {
            return GameObject.Find(name) ?? Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name == name);
        }

        public static bool Logged(string text)
        {
            lock (Debug.History) return Debug.History.Any(line => line.Contains(text));
        }

        public static bool Shown(string text)
        {
            return GUI.Shown.Contains(text);
        }
    }
}
