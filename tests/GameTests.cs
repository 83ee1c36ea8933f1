/*
 * These tests drive the whole app through App: every test launches a fresh instance and plays
 * SceneGame with App.Game, then sends Host commands such as marker, wait, drag, zoom, tap, click,
 * key and gui, and polls with App.Until. Results are read from the scene graph, where App.Find
 * also reaches inactive objects, from GameManager and its statics, from files in the per-launch
 * data folder, and from Debug.History, where the audio and share code write their log lines. The
 * tests run one at a time because the engine and the app's statics are shared by the whole
 * process.
 */
using System.IO;
using System.Linq;
using EasyAR;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ARGlobe.Tests
{
    // The game begins behind the activation check: the host plays SceneGame (the stand-in licence server refuses).
    public class GameTests
    {
        private static GameManager Manager
        {
            get { return GameManager.Instance; }
        }

        [Fact]
        public void GameLoadingDownloadsTheNecessaryFilesAndBuildsTheScene()
        {
            App.Game();
            Assert.True(File.Exists(Path.Combine(App.Data, "local_files.xml")));
            Assert.True(File.Exists(Path.Combine(App.Data, "earth/mode0")));
            Assert.True(File.Exists(Path.Combine(App.Data, "earth/mode0_data/text/france")));
            // After loading, mode0 and its data are on disk but mode3 is not; mode3 shows its
            // Download child instead, as checked below.
            Assert.False(File.Exists(Path.Combine(App.Data, "earth/mode3")));
            Assert.Equal(5, ResourcesManager.Instance.imageTargetDic.Count);
            Assert.NotNull(Manager.arRoot.transform.Find("ImageTargets/globe_ImageTarget_center30"));
            Assert.Equal(8, Manager.modeContent.transform.childCount);
            Assert.True(App.Find("Button_Mode0").GetComponent<Button>().interactable);
            Assert.True(App.Find("Button_Mode3").transform.Find("Download").gameObject.activeSelf);
            Assert.True(App.Find("Button_Mode2").transform.Find("Comingsoon").gameObject.activeSelf);
            // Until a marker is seen, the globe stays hidden and the ScanEdge frame is up.
            Assert.False(GameManager.currentEarth.activeSelf);
            Assert.True(App.Find("ScanEdge").activeSelf);
            // GameObject.Find sees only active objects, so this shows the loading scene is gone or
            // inactive.
            Assert.Null(GameObject.Find("SceneLoading"));
        }

        [Fact]
        public void MarkerInViewLandsTheGlobeAndItRestsTurnedToTheMarkerWhenLost()
        {
            App.Game();
            App.Do("marker ImageTarget_center30");
            App.Until(() => GameManager.currentEarth.activeSelf);
            Assert.True(App.Logged("[audio] play attach"));
            Assert.False(App.Find("ScanEdge").activeSelf);
            Transform target = App.Find("globe_ImageTarget_center30").transform;
            Transform arCamera = ARBuilder.Instance.ARCameraBehaviours[0].transform;
            // Moving the AR camera sideways after landing checks that the globe follows the
            // marker's world position rather than keeping its place relative to the camera.
            arCamera.position += new Vector3(0.5f, 0f, 0f);
            App.Do("wait 1.5");
            Assert.True(Vector3.Distance(Manager.earthRoot.transform.position, target.position) < 0.05f);
            // With precision 2, xUnit rounds both values to two decimals, so a scale that rounds
            // to 0.50 passes.
            Assert.Equal(0.5f, Manager.earthRoot.transform.localScale.x, 2);
            App.Do("marker");
            App.Do("wait 0.5");
            // Half a second after the marker is lost the globe is still on its way, so the return
            // to the origin is gradual; Until then allows it up to 10 seconds.
            Assert.NotEqual(Vector3.zero, Manager.earthRoot.transform.position);
            App.Until(() => Manager.earthRoot.transform.position == Vector3.zero, 10);
            Assert.Equal(30f, Manager.earthRoot.transform.eulerAngles.y, 1);
            Assert.Equal(Vector3.one, Manager.earthRoot.transform.localScale);
            Assert.Equal(new Vector3(0f, 0.1f, -4.5f), Manager.earthCameraGo.transform.position);
        }

        [Fact]
        public void TouchDragTurnsTheCameraAndPinchZooms()
        {
            App.Game();
            App.LandAndRest();
            Camera camera = GameManager.earthCamera;
            App.Do("drag 100 0");
            // The drag moves the camera more than 1 unit off its rest point yet keeps it 4.5 from
            // the origin, so it orbits the globe: the rest point itself is √(0.1² + 4.5²) ≈ 4.501
            // away, which rounds to 4.5 at one decimal.
            Assert.True(Vector3.Distance(new Vector3(0f, 0.1f, -4.5f), camera.transform.position) > 1f);
            Assert.Equal(4.5f, Vector3.Distance(Vector3.zero, camera.transform.position), 1);
            App.Do("zoom 3");
            // One zoom step is expected to change both the perspective field of view and the
            // orthographic size.
            Assert.Equal(54f, camera.fieldOfView);
            Assert.Equal(3.5f, camera.orthographicSize);
        }

        [Fact]
        public void MouseDragTurnsTheSameWayAfterATiltAndZoomStopsAtItsBounds()
        {
            App.Game("WindowsEditor");
            App.LandAndRest();
            Camera camera = GameManager.earthCamera;
            // A vertical drag first tilts the camera; the horizontal drag after it must still
            // carry the camera toward negative x from its rest x of 0, so tilting does not flip
            // the turn direction.
            App.Do("drag 0 20");
            App.Do("drag 40 0");
            Assert.True(camera.transform.position.x < -0.3f);
            App.Do("drag 0 100");
            Assert.True(Mathf.Abs(camera.transform.position.y) > 1f);
            // A large zoom in must stop the field of view at 20 and the orthographic size at 0.5
            // rather than going past them.
            App.Do("zoom 30");
            Assert.Equal(20f, camera.fieldOfView);
            Assert.Equal(0.5f, camera.orthographicSize);
            App.Do("zoom -40");
            Assert.Equal(92f, camera.fieldOfView);
            Assert.Equal(20.5f, camera.orthographicSize);
        }

        [Fact]
        public void TappingACountryOpensItsPopUpWithFlagTextAndSounds()
        {
            App.Game();
            App.LandAndRest();
            // On a screen 1920 pixels wide, x = 960 maps to 960/1920·2 − 1 = 0 in
            // Camera.ScreenPointToRay, so the tap ray leaves from the horizontal centre of the
            // view.
            App.Do("tap 960 540");
            Assert.True(App.Find("PopUpPanel").activeSelf);
            Assert.False(Manager.earthRoot.activeSelf);
            Assert.Equal("france", App.Find("NationalFlag").GetComponent<Image>().sprite.name);
            Assert.Equal(650f, ((RectTransform)App.Find("NationalFlag").transform).sizeDelta.x);
            Assert.StartsWith("法国位于欧洲西部", App.Find("Content").GetComponent<Text>().text);
            Assert.True(App.Find("Toggle1").activeSelf);
            Assert.False(App.Find("Toggle2").activeSelf);
            Assert.True(App.Logged("[audio] play france_sound"));
            // The numbered clip plays some time after the tap, so it is awaited; the index
            // comparison then checks in the log history that france_name was played before it.
            App.Until(() => App.Logged("[audio] play france_1"));
            int name = Debug.History.FindIndex(l => l.Contains("[audio] play france_name"));
            Assert.True(name >= 0 && name < Debug.History.FindIndex(l => l.Contains("[audio] play france_1")));
        }

        [Fact]
        public void PressedObjectGrowsUntilReleasedOutsideTheCountryMode()
        {
            App.Game();
            App.SwitchTo(1);
            App.LandAndRest();
            Transform tower = App.Find("tower").transform;
            // Touches are set and single frames run by hand so the tower's scale can be read
            // between the Began and the Ended frame.
            Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(960f, 540f), phase = TouchPhase.Began });
            PlayerLoop.Frame();
            // 0.45 is 1.5 times the 0.3 the tower returns to on release.
            Assert.Equal(0.45f, tower.localScale.x, 3);
            Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(960f, 540f), phase = TouchPhase.Ended });
            PlayerLoop.Frame();
            Assert.Equal(0.3f, tower.localScale.x, 3);
            // The release also opens the selection view with a clone of the tower and its
            // description.
            Assert.True(App.Find("SelectedGameObject").activeSelf);
            Assert.Equal("cloneGameObject", GameManager.rttCloneGo.name);
            Assert.StartsWith("埃菲尔铁塔", App.Find("Content").GetComponent<Text>().text);
            App.Do("click Button_Close");
            Assert.Null(GameObject.Find("cloneGameObject"));
            Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(960f, 540f), phase = TouchPhase.Began });
            PlayerLoop.Frame();
            // From here EventSystem.current reports the pointer over UI, so the release below is
            // made over UI; the tower still ends at its resting 0.3.
            UnityEngine.EventSystems.EventSystem.current.pointerOverUI = true;
            Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(960f, 540f), phase = TouchPhase.Ended });
            PlayerLoop.Frame();
            Assert.Equal(0.3f, tower.localScale.x, 3);
        }

        [Fact]
        public void DescriptionTogglesSwitchTextAndCloseBringsTheGlobeBack()
        {
            App.Game();
            App.LandAndRest();
            App.Do("tap 960 540");
            App.Do("click Toggle1");
            Assert.StartsWith("法国的国旗", App.Find("Content").GetComponent<Text>().text);
            Assert.True(App.Logged("[audio] play france_2"));
            App.Do("click Button_Close");
            Assert.False(App.Find("PopUpPanel").activeSelf);
            Assert.True(Manager.earthRoot.activeSelf);
            Assert.Null(GameObject.Find("popUpAudioGo"));
        }

        [Fact]
        public void ModeBarPopsAndADownloadedModeSwitchesTheGlobe()
        {
            App.Game();
            App.LandAndRest();
            App.Do("click Button_ModeArrow");
            Assert.True(App.Find("ModeScrollView").activeSelf);
            App.Do("click Button_ModeArrow");
            Assert.False(App.Find("ModeScrollView").activeSelf);
            App.Do("click Button_ModeArrow");
            // A mode whose files are not downloaded yet does not switch the globe when its button
            // is clicked.
            App.Do("click Button_Mode5");
            Assert.Equal("mode0", GameManager.currentEarth.name);
            App.Do("click Button_Mode5/Download");
            App.Until(() => App.Find("Button_Mode5").GetComponent<Button>().interactable);
            Assert.False(App.Find("Button_Mode5").transform.Find("Download").gameObject.activeSelf);
            Assert.True(File.Exists(Path.Combine(App.Data, "earth/mode5_data/text/moon")));
            // The click goes through EventSystem.Click, which reaches Button.OnPointerClick and so
            // fires onClick only while the button is active and interactable, as the Until above
            // awaited.
            UnityEngine.EventSystems.EventSystem.Click(App.Find("Button_Mode5"));
            // SwitchEffect shows as soon as the click lands and is hidden again once the new mode
            // is up.
            Assert.True(App.Find("SwitchEffect").activeSelf);
            App.Until(() => GameManager.currentEarth.name == "mode5" && GameManager.currentEarth.activeSelf);
            // The old mode's object is removed from earthRoot, not kept beside the new one.
            Assert.Null(Manager.earthRoot.transform.Find("mode0"));
            Assert.False(App.Find("ModeScrollView").activeSelf);
            Assert.False(App.Find("SwitchEffect").activeSelf);
        }

        [Fact]
        public void SolarSystemRevolvesFramesTheSunThenTurnsFree()
        {
            App.Game();
            App.SwitchTo(3);
            App.LandAndRest();
            Vector3 mercury = App.Find("mercury").transform.position;
            Quaternion spin = App.Find("mars").transform.localRotation;
            App.Do("wait 0.5");
            Assert.NotEqual(mercury, App.Find("mercury").transform.position);
            Assert.NotEqual(spin, App.Find("mars").transform.localRotation);
            Assert.True(GameManagerSolarSystem.Instance.Freedom_Mode);
            // The earth camera sits nearer than its −4.5 rest depth, so it has moved in from where
            // LandAndRest left it.
            Assert.True(Manager.earthCameraGo.transform.position.z > -4f);
            App.Do("tap 960 540");
            Assert.StartsWith("太阳", App.Find("Content").GetComponent<Text>().text);
        }

        [Fact]
        public void EarthSpinsMoonOrbitsAndTheButtonLooksAtTheEarthAgain()
        {
            App.Game();
            App.SwitchTo(5);
            App.LandAndRest();
            Transform earth = App.Find("earth").transform, moon = App.Find("moon").transform;
            Quaternion spin = earth.rotation;
            Vector3 orbit = moon.position - earth.position;
            App.Do("wait 0.5");
            Assert.NotEqual(spin, earth.rotation);
            Assert.NotEqual(orbit, moon.position - earth.position);
            // The moon's distance from the earth matches to two decimals while its direction
            // changes, so it circles the earth instead of drifting.
            Assert.Equal(orbit.magnitude, (moon.position - earth.position).magnitude, 2);
            App.Do("tap 960 540");
            App.Do("click Button_Close");
            Transform camera = Manager.earthCameraGo.transform;
            App.Do("drag 100 0");
            Vector3 dragged = camera.position;
            App.Do("click Button_LookAtEarth");
            App.Do("wait 0.2");
            // Button_LookAtEarth must move the camera away from where the drag left it, to a place
            // in front of the earth and level with it in x.
            Assert.True(Vector3.Distance(dragged, camera.position) > 0.3f);
            Assert.Equal(earth.position.x, camera.position.x, 2);
            Assert.True(camera.position.z < earth.position.z);
            // A dot product above 0.99 between the camera's forward and the direction to the earth
            // means they are within about 8.1 degrees, since cos 8.1° ≈ 0.990.
            Assert.True(Vector3.Dot(camera.forward, (earth.position - camera.position).normalized) > 0.99f);
        }

        [Fact]
        public void ExhibitionOrbitsZoomsReplaysTheSoundAndGoesBack()
        {
            App.Game();
            App.SwitchTo(5);
            App.LandAndRest();
            App.Do("tap 960 540");
            App.Do("click SelectedGameObject");
            Assert.True(App.Find("ExhibitionPanel").activeSelf);
            Assert.False(App.Find("GameStatePanel").activeSelf);
            Assert.False(App.Find("PopUpPanel").activeSelf);
            Transform rtt = GameManager.rttCameraGo.transform;
            Vector3 before = rtt.position;
            App.Do("drag 40 0");
            Assert.NotEqual(before, rtt.position);
            App.Do("zoom 2");
            Assert.Equal(56f, rtt.GetComponent<Camera>().fieldOfView);
            // Counting the earth_sound lines before and after the tap shows that one tap replays
            // the sound exactly once.
            int sounds = Debug.History.Count(l => l.Contains("[audio] play earth_sound"));
            App.Do("tap 960 540");
            Assert.Equal(sounds + 1, Debug.History.Count(l => l.Contains("[audio] play earth_sound")));
            App.Do("click Button_Camera2");
            Assert.True(File.Exists(Path.Combine(App.Data, "screenshot.png")));
            App.Do("click Button_Switch2");
            Assert.True(App.Find("RealityImage").activeSelf);
            App.Do("click Button_Back2");
            Assert.False(App.Find("ExhibitionPanel").activeSelf);
            Assert.True(App.Find("GameStatePanel").activeSelf);
            Assert.True(Manager.earthRoot.activeSelf);
            Assert.Null(GameObject.Find("cloneGameObject"));
        }

        [Fact]
        public void CameraButtonSavesAScreenshotAndOpensTheShareMenu()
        {
            App.Game();
            string shot = Path.Combine(App.Data, "screenshot.png");
            App.Do("click Button_Camera");
            Assert.True(File.Exists(shot));
            byte[] png = File.ReadAllBytes(shot);
            // A PNG file starts with byte 0x89 and stores the image width as a big-endian 32-bit
            // number in bytes 16 to 19; the low two bytes are enough for 1920, e.g. 0x07 0x80
            // gives 7·256 + 128 = 1920.
            Assert.Equal(0x89, png[0]);
            Assert.Equal(1920, (png[18] << 8) | png[19]);
            // The share step is not logged at the click itself but some time later, so its absence
            // is asserted first and then it is awaited with the saved path.
            Assert.False(App.Logged("[ShareSDK]"));
            App.Until(() => App.Logged("[ShareSDK]") && App.Logged("image=" + shot));
            Assert.True(App.Find("CaptureAudio").activeSelf);
            Assert.True(App.Logged("SendToUnity(/sdcard/DCIM/ARPhoto/image"));
        }

        [Fact]
        public void SwitchCameraCoversTheSwitchWithAStill()
        {
            App.Game();
            CameraDeviceBaseBehaviour device = ARBuilder.Instance.CameraDeviceBehaviours[0];
            App.Do("click Button_Switch");
            Assert.True(App.Find("RealityImage").activeSelf);
            // The device type goes to Both after the first switch and to Front after the second,
            // while RealityImage covers the change with a still.
            Assert.Equal(CameraDeviceBaseBehaviour.DeviceType.Both, device.CameraDeviceType);
            Sprite still = App.Find("RealityImage").GetComponent<Image>().sprite;
            App.Until(() => !App.Find("RealityImage").activeSelf, 3);
            App.Do("wait 0.1");
            // The still held earlier must compare equal to null afterwards, i.e. be destroyed
            // under Unity's object equality, and its texture with it.
            Assert.True(still == null && still.texture == null);
            App.Do("click Button_Switch");
            Assert.Equal(CameraDeviceBaseBehaviour.DeviceType.Front, device.CameraDeviceType);
        }

        [Fact]
        public void RecordingRunsFifteenSecondsThenOffersToShare()
        {
            App.Game();
            App.SwitchTo(5);
            App.LandAndRest();
            App.Do("tap 960 540");
            App.Do("click SelectedGameObject");
            App.Do("click Button_Video2");
            Assert.True(App.Find("video_android").activeSelf);
            // Button_Back2 is hidden while the recording view is up and comes back after rec_back.
            Assert.False(App.Find("Button_Back2").activeSelf);
            App.Do("click rec");
            App.Do("wait 1.5");
            Assert.True(App.Find("rec_progress_bar").activeSelf);
            float width = ((RectTransform)App.Find("progress").transform).sizeDelta.x;
            // After 1.5 of the 15 seconds, the progress bar's width must fall in a loose 20 to 100
            // range, showing it grows with time.
            Assert.InRange(width, 20f, 100f);
            // 16 seconds covers the 15-second recording plus one second of margin.
            App.Until(() => !App.Find("rec_progress_bar").activeSelf, 16);
            Assert.True(App.Logged("[ShareREC] share video"));
            App.Do("click rec_back");
            Assert.False(App.Find("video_android").activeSelf);
            Assert.True(App.Find("Button_Back2").activeSelf);
        }

        [Fact]
        public void ClearHidesTheGlobeAndTheStars()
        {
            App.Game();
            App.LandAndRest();
            // Stars is switched on by hand so that Clear has something to hide.
            App.Find("Stars").SetActive(true);
            App.Do("click Button_Clear");
            Assert.False(GameManager.currentEarth.activeSelf);
            Assert.False(App.Find("Stars").activeSelf);
            Assert.True(App.Find("ScanEdge").activeSelf);
        }

        [Fact]
        public void BackAsksBeforeReturningToTheMainMenu()
        {
            App.Game();
            App.Do("click Button_Back");
            // Shown looks in GUI.Shown, the texts recorded in an OnGUI pass, so the IMGUI confirm
            // dialog is checked by its question text.
            Assert.True(App.Shown("是否返回主界面?"));
            App.Do("gui 取消");
            Assert.NotNull(GameObject.Find("Button_ModeArrow"));
            // The escape key opens the same dialog as Button_Back.
            App.Do("key escape");
            Assert.True(App.Shown("是否返回主界面?"));
            App.Do("gui 确定");
            App.Until(() => GameObject.Find("Button_Start") != null);
            // Confirming leaves SceneGame: the menu's Button_Start appears and no GameManager
            // object is found.
            Assert.Null(GameObject.Find("GameManager"));
        }

        [Fact]
        public void MarkerTipShowsWhenAuditedAndItsButtonsHideIt()
        {
            App.Game();
            // MakerTip is up at game start; both of its buttons hide it, and Button1 also opens a
            // page, seen through Application.lastOpenedURL.
            Assert.True(App.Find("MakerTip").activeSelf);
            App.Do("click Button1");
            Assert.False(App.Find("MakerTip").activeSelf);
            Assert.Contains("earth_brand.html", Application.lastOpenedURL);
            // MakerTip is shown again by hand so that Button2 can be checked on its own.
            App.Find("MakerTip").SetActive(true);
            App.Do("click Button2");
            Assert.False(App.Find("MakerTip").activeSelf);
        }
    }
}
