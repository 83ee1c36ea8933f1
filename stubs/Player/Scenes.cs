// Stand-in for the Unity scenes: each builder makes just the objects, names, components and inspector fields
// that the scripts look up or bind. Panels that Unity keeps hidden start inactive.
using System;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Scenes
    {
        public static void Register()
        {
            SceneManager.RegisterScene("Boot", () => new GameObject("GlobalManager").AddComponent<GlobalManager>());
            SceneManager.RegisterScene(AppConst.SceneLogo, () => new GameObject("SceneLogo").AddComponent<SceneLogo>());
            SceneManager.RegisterScene(AppConst.SceneLoading, BuildLoading);
            SceneManager.RegisterScene(AppConst.SceneMainMenu, BuildMainMenu);
            SceneManager.RegisterScene(AppConst.SceneVerification, () =>
            {
                new GameObject("SceneVerification").AddComponent<SceneVerification>();
                new GameObject("BaiduIPLocation").AddComponent<BaiduIPLocation>();
            });
            SceneManager.RegisterScene(AppConst.SceneGame, BuildGame);
        }

        public static GameObject Ui(string name, GameObject parent, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent.transform, false);
            foreach (Type type in components) go.AddComponent(type);
            return go;
        }

        public static GameObject Hidden(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        private static void BuildLoading()
        {
            var canvas = Ui("Canvas", null);
            var loading = new GameObject("SceneLoading").AddComponent<SceneLoading>();
            loading.loadingBar = Ui("LoadingBar", canvas, typeof(Image));
            loading.loadingLight = Ui("LoadingLight", canvas, typeof(Image));
            loading.progress = Ui("Progress", canvas, typeof(Text));
            loading.loadingTip = Ui("LoadingTip", canvas, typeof(Text));
            loading.size_progress = Ui("SizeProgress", canvas, typeof(Text));
            loading.zip_progress = Ui("ZipProgress", canvas, typeof(Text));
        }

        private static void BuildMainMenu()
        {
            var root = new GameObject("SceneMainMenu");
            root.AddComponent<SceneMainMenu>();
            var canvas = Ui("Canvas", null);
            var manager = root.AddComponent<MainMenuManager>();
            manager.StartButton = Ui("Button_Start", canvas, typeof(Image), typeof(Button));
            Ui("Button_Help", canvas, typeof(Image), typeof(Button));
            manager.NewVersionTipGO = Hidden(Ui("NewVersionTip", canvas, typeof(Image)));
            manager.NewVersionTip2GO = Hidden(Ui("NewVersionTip2", canvas, typeof(Image)));
            manager.AboutInfoGO = Hidden(Ui("AboutInfo", canvas, typeof(Image)));
            manager.DownloadNewGo = Hidden(Ui("DownloadNew", canvas, typeof(Image), typeof(Button)));
            root.AddComponent<MainMenuInput>();
        }

        private static void BuildGame()
        {
            var managerGo = new GameObject("GameManager");
            var manager = managerGo.AddComponent<GameManager>();
            var solar = managerGo.AddComponent<GameManagerSolarSystem>();
            var earthMoon = managerGo.AddComponent<GameManagerEarthMoon>();
            managerGo.AddComponent<AudioSource>();
            managerGo.AddComponent<DataAudio>();
            managerGo.AddComponent<CameraView>();
            managerGo.AddComponent<ShareSDK>();
            managerGo.AddComponent<ShareManager>();
            managerGo.AddComponent<SceneGame>();
            earthMoon.lightshader = Shader.Find("Legacy Shaders/Diffuse");

            manager.earthRoot = new GameObject("EarthRoot");
            manager.earthRoot.AddComponent<ARGlobe.EarthCommonInput>();
            manager.earthCameraGo = new GameObject("EarthCamera");
            manager.earthCameraGo.AddComponent<Camera>();
            manager.earthCameraGo.transform.position = new Vector3(0f, 0.1f, -4.5f);
            manager.earthCameraGo.transform.LookAt(Vector3.zero);
            manager.dimension2 = new GameObject("Dimension2");
            manager.dimension2.transform.position = new Vector3(0f, -100f, 0f);
            manager.arRoot = new GameObject("ARRoot");
            manager.starsParticle = Hidden(new GameObject("Stars"));

            manager.guiRoot = new GameObject("GUI");
            var sound = new GameObject("SoundAudio");
            sound.transform.SetParent(manager.guiRoot.transform, false);
            sound.AddComponent<AudioSource>();
            sound.AddComponent<SoundAudio>();
            var canvas = Ui("Canvas", manager.guiRoot);

            var statePanel = Ui("GameStatePanel", canvas);
            foreach (string name in new[] { "Button_ModeArrow", "Button_Back", "Button_Clear", "Button_Switch", "Button_Camera" })
            {
                Ui(name, statePanel, typeof(Image));
            }
            statePanel.AddComponent<GameStatePanelInput>().CaptureAudio = Hidden(Ui("CaptureAudio", statePanel, typeof(AudioSource)));

            manager.modeSelectBar = Ui("ModeSelectBar", canvas);
            var modeView = Hidden(Ui("ModeScrollView", manager.modeSelectBar));
            manager.modeSelectBar.AddComponent<ModeSelectBarAnimation>().panel = modeView;
            manager.modeScrollbar = Ui("ModeScrollbar", modeView, typeof(Scrollbar));
            manager.modeContent = Ui("ModeContent", modeView);

            var popUp = Hidden(Ui("PopUpPanel", canvas));
            var selected = Ui("SelectedGameObject", popUp, typeof(Image));
            ((RectTransform)selected.transform).sizeDelta = new Vector2(600f, 600f);
            Ui("RawImage", selected, typeof(RawImage));
            Ui("NationalFlag", Ui("CountryGameObject", popUp), typeof(Image));
            var textView = Ui("TextScrollView", popUp);
            ((RectTransform)textView.transform).sizeDelta = new Vector2(800f, 500f);
            Ui("Content", Ui("Viewport", textView), typeof(Text));
            Ui("Scrollbar", textView, typeof(Scrollbar));
            Ui("Button_Close", popUp, typeof(Image), typeof(Button));
            var toggles = Ui("Toggles", popUp);
            for (int i = 0; i < 3; i++)
            {
                Ui("Toggle" + i, toggles, typeof(Image), typeof(Button));
            }
            popUp.AddComponent<PopUpPanelInput>();

            var exhibition = Hidden(Ui("ExhibitionPanel", canvas));
            foreach (string name in new[] { "Button_Back2", "Button_Camera2", "Button_Video2", "Button_Switch2" })
            {
                Ui(name, exhibition, typeof(Image));
            }
            var video = Hidden(Ui("video_android", exhibition));
            Ui("rec", video, typeof(Image));
            Ui("rec_back", video, typeof(Image));
            var recorder = video.AddComponent<ShareRECManager>();
            recorder.rec_tip = Ui("rec_tip", video, typeof(Text));
            recorder.rec_progress_bar = Hidden(Ui("rec_progress_bar", video, typeof(Image)));
            recorder.progressGO = Ui("progress", recorder.rec_progress_bar, typeof(Image));
            ((RectTransform)recorder.progressGO.transform).sizeDelta = new Vector2(500f, 20f);
            exhibition.AddComponent<ExhibitionInput>().CaptureAudio = Hidden(Ui("CaptureAudio2", exhibition, typeof(AudioSource)));

            solar.solarSystemBar = Hidden(Ui("SolarSystemBar", canvas, typeof(Image)));
            earthMoon.solarSystemBar = solar.solarSystemBar;
            earthMoon.lookAtEarthButton = Hidden(Ui("Button_LookAtEarth", canvas, typeof(Image), typeof(Button)));

            manager.makerTip = Hidden(Ui("MakerTip", canvas, typeof(Image)));
            Ui("Button1", manager.makerTip, typeof(Image), typeof(Button));
            Ui("Button2", manager.makerTip, typeof(Image), typeof(Button));
            manager.makerTip.AddComponent<MakerTip>();

            manager.switchIngEffect = Hidden(Ui("SwitchEffect", canvas));
            Ui("Image", manager.switchIngEffect, typeof(Image)).GetComponent<Image>().sprite = Resources.Load<Sprite>("ui/switch/R1");
            manager.realiyImage = Hidden(Ui("RealityImage", canvas, typeof(Image)));
        }
    }
}
