// Stand-in for the Unity player: device values, the stand-in servers, the boot scene, the frame loop and input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Host
    {
        public static StandInServer Server;
        private static List<string> shownTexts = new List<string>();

        public static string FindUp(string relative)
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, relative);
                if (Directory.Exists(path)) return path;
            }
            throw new DirectoryNotFoundException(relative);
        }

        // Sets the device values, starts the stand-in servers, points the app's URL settings at them and loads the
        // boot scene. Application.version is set before AppConst is first read, since AppConst reads it once.
        public static void Boot(string dataPath, string platform = "Android", bool online = true)
        {
            Directory.CreateDirectory(dataPath);
            // In Unity, persistentDataPath, streamingAssetsPath, platform, internetReachability,
            // version and identifier are read-only values that the player sets. The stub
            // Application lets them be assigned here.
            Application.persistentDataPath = Path.GetFullPath(dataPath).TrimEnd('/');
            Application.streamingAssetsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets");
            Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform);
            Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            Application.version = "1.0";
            Application.identifier = "com.example.arglobe";
            if (Server == null) Server = new StandInServer(FindUp("stubs/cdn"));
            AppConst.ApkUrl = Server.BaseUrl + "cdn/Android";
            AppConst.testScanPath = Server.BaseUrl + "ActivatePackage.ashx?imei=";
            AppConst.testDataPath = Server.BaseUrl + "GetUserActivate.ashx?imei=";
            BaiduIPLocation.URL = Server.BaseUrl + "iplocation";
            Scenes.Register();
            Prefabs.Register();
            SceneManager.LoadScene("Boot");
        }

        // Runs frames for that many seconds, printing each text that a message box newly shows.
        public static void Wait(float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds;
            do
            {
                PlayerLoop.Run(Math.Min(0.05f, seconds));
                // Unity's GUI class has no Shown list, and its Application class has no
                // quitRequested. Both exist only in these stubs.
                foreach (string text in GUI.Shown.Except(shownTexts)) Console.WriteLine("[gui] " + text);
                shownTexts = GUI.Shown.ToList();
            }
            while (Time.realtimeSinceStartup < end && !Application.quitRequested);
        }

        private static bool Touching
        {
            get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
        }

        private static Touch NewTouch(int id, Vector2 position, Vector2 delta, TouchPhase phase)
        {
            var touch = new Touch();
            touch.fingerId = id;
            touch.position = position;
            touch.deltaPosition = delta;
            touch.phase = phase;
            return touch;
        }

        public static void Do(string line)
        {
            Console.WriteLine("> " + line);
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string arg = words.Length > 1 ? words[1].Trim() : null;
            string[] args = arg == null ? new string[0] : arg.Split(' ');
            switch (words[0])
            {
                case "wait":
                    Wait(float.Parse(arg));
                    break;
                case "click":
                    var target = GameObject.Find(arg);
                    if (target == null) Console.WriteLine("no active object " + arg);
                    else EventSystem.Click(target);
                    Wait(0.05f);
                    break;
                case "gui":
                    GUI.Press(arg);
                    Wait(0.1f);
                    break;
                case "key":
                    Input.PressKey(arg == "escape" ? KeyCode.Escape : (KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    Wait(0.05f);
                    break;
                case "tap":
                    Tap(new Vector2(float.Parse(args[0]), float.Parse(args[1])));
                    break;
                case "drag":
                    Drag(new Vector2(float.Parse(args[0]), float.Parse(args[1])));
                    break;
                case "zoom":
                    Zoom(int.Parse(arg));
                    break;
                case "marker":
                    EasyAR.ImageTrackerBaseBehaviour.MarkerInView = arg;
                    break;
                case "scan":
                    var verification = SceneVerification.Instance;
                    if (verification == null) Console.WriteLine("the verification scene is not loaded");
                    else verification.StartCoroutine(verification.connetServer(arg));
                    break;
                case "network":
                    Application.internetReachability = arg == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    break;
                case "platform":
                    Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), arg);
                    break;
                case "scene":
                    SceneMgr.Instance.StartCoroutine(SceneMgr.Instance.ChangeScene(arg, arg == AppConst.SceneGame));
                    break;
                case "show":
                    Console.WriteLine(Show(arg));
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine("commands: wait S, click NAME, gui CAPTION, key escape, tap X Y, drag DX DY, zoom STEPS, marker [NAME], scan TEXT, network on|off, platform NAME, scene NAME, show NAME, quit");
                    break;
            }
        }

        // A press and a release at one screen point: the mouse button, or one finger on phones.
        private static void Tap(Vector2 position)
        {
            if (Touching)
            {
                Input.SetTouches(NewTouch(0, position, Vector2.zero, TouchPhase.Began));
                PlayerLoop.Frame();
                Input.SetTouches(NewTouch(0, position, Vector2.zero, TouchPhase.Ended));
                PlayerLoop.Frame();
            }
            else
            {
                Input.SetMouse(position, true);
                PlayerLoop.Frame();
                Input.SetMouse(position, false);
                PlayerLoop.Frame();
            }
            Wait(0.05f);
        }

        // A drag in ten steps from a point near the screen's corner, where no object stands.
        private static void Drag(Vector2 delta)
        {
            const int steps = 10;
            Vector2 step = delta / steps;
            Vector2 position = new Vector2(Screen.width * 0.05f, Screen.height * 0.05f);
            if (Touching) Input.SetTouches(NewTouch(0, position, Vector2.zero, TouchPhase.Began));
            else Input.SetMouse(position, true);
            PlayerLoop.Frame();
            for (int i = 0; i < steps; i++)
            {
                position += step;
                if (Touching)
                {
                    Input.SetTouches(NewTouch(0, position, step, TouchPhase.Moved));
                }
                else
                {
                    Input.SetMouse(position, true);
                    Input.SetAxis("Mouse X", step.x * 0.1f);
                    Input.SetAxis("Mouse Y", step.y * 0.1f);
                }
                PlayerLoop.Frame();
            }
            if (Touching) Input.SetTouches(NewTouch(0, position, Vector2.zero, TouchPhase.Ended));
            else Input.SetMouse(position, false);
            PlayerLoop.Frame();
            Wait(0.05f);
        }

        // Positive steps zoom in: the scroll wheel forward, or two fingers spreading apart.
        private static void Zoom(int steps)
        {
            float sign = Math.Sign(steps);
            Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Vector2 first = centre - new Vector2(100f, 0f);
            Vector2 second = centre + new Vector2(100f, 0f);
            if (Touching)
            {
                Input.SetTouches(NewTouch(0, first, Vector2.zero, TouchPhase.Stationary), NewTouch(1, second, Vector2.zero, TouchPhase.Began));
                PlayerLoop.Frame();
            }
            for (int i = 0; i < Math.Abs(steps); i++)
            {
                if (Touching)
                {
                    Vector2 delta = new Vector2(10f * sign, 0f);
                    second += delta;
                    Input.SetTouches(NewTouch(0, first, Vector2.zero, TouchPhase.Stationary), NewTouch(1, second, delta, TouchPhase.Moved));
                }
                else
                {
                    Input.SetAxis("Mouse ScrollWheel", 0.1f * sign);
                }
                PlayerLoop.Frame();
            }
            Wait(0.05f);
        }

        // An object's state: the active one of that name or path, else any object of that name.
        public static string Show(string name)
        {
            GameObject go = GameObject.Find(name) ?? Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name == name);
            if (go == null) return name + ": not found";
            Transform t = go.transform;
            string text = string.Format("{0}: active={1} position={2} rotation={3} scale={4}", name, go.activeInHierarchy, t.position, t.eulerAngles, t.localScale);
            var label = go.GetComponent<Text>();
            if (label != null) text += " text=\"" + label.text + "\"";
            var image = go.GetComponent<Image>();
            if (image != null) text += string.Format(" sprite={0} fill={1}", image.sprite == null ? "none" : image.sprite.name, image.fillAmount);
            var camera = go.GetComponent<Camera>();
            if (camera != null) text += string.Format(" fieldOfView={0} orthographicSize={1} cullingMask={2}", camera.fieldOfView, camera.orthographicSize, camera.cullingMask);
            var button = go.GetComponent<Button>();
            if (button != null) text += " interactable=" + button.interactable;
            return text;
        }
    }
}
