/*
 * Drives the launched app through its logo, menu and verification screens and checks what appears
 * in the scene, in the log, in PlayerPrefs and on disk. Each test starts with App.Launch, whose
 * flags choose an online or offline start and whether to go on to the menu. It then issues text
 * commands through App.Do (clicks, keys, scans, network toggles, scene loads, dialog buttons) and
 * waits with App.Until for scene objects before asserting.
 */
using System.IO;
using Player;
using UnityEngine;
using Xunit;

namespace ARGlobe.Tests
{
    public class MenuTests
    {
        [Fact]
        public void LaunchOnlineShowsLogoThenLoadsMarkersAndAsksActivation()
        {
            App.Launch(toMenu: false);
            App.Until(() => GameObject.Find("SceneLogo") != null);
            // Real time is used so the measured gap between the logo and the loading tip does not
            // depend on the game's time scale; the gap must exceed 2.5 seconds.
            float start = Time.realtimeSinceStartup;
            App.Until(() => GameObject.Find("LoadingTip") != null);
            Assert.True(Time.realtimeSinceStartup - start > 2.5f);
            App.Until(() => GameObject.Find("Button_Start") != null);
            // The logged server reply with fearthActivate false must leave the user inactive.
            Assert.True(App.Logged("====www.text:{\"fearthActivate\":false}"));
            Assert.False(GlobalManager.getUserActive);
            // The default of 1 makes this fail if the channel's VerifyFlag key was never written,
            // so the reply must have stored 0.
            Assert.Equal(0, PlayerPrefs.GetInt("VerifyFlag" + AppConst.Channel, 1));
            // Both the marker list and one globe marker image must have been written under the
            // data folder before the menu is reached.
            Assert.True(File.Exists(Path.Combine(App.Data, "ImageTargets/imagetargets.xml")));
            Assert.True(File.Exists(Path.Combine(App.Data, "ImageTargets/globe/ImageTarget_center30.jpg")));
            Assert.Null(GameObject.Find("SceneLoading"));
        }

        [Fact]
        public void LaunchOfflineGoesStraightToTheMenu()
        {
            App.Launch(online: false);
            Assert.False(App.Logged("OnUpdateResource()"));
            Assert.False(Directory.Exists(Path.Combine(App.Data, "ImageTargets")));
            Assert.True(App.Logged("Network is not reachable"));
        }

        [Fact]
        public void UpdateTipShowsOnlyForANewerMajorVersion()
        {
            // Three cases: remote 1.9 shows neither tip, 2.0 unforced shows only NewVersionTip,
            // and 2.0 forced shows only NewVersionTip2.
            foreach (var c in new[] { new { remote = "1.9", forced = false, tip = false, forcedTip = false },
                new { remote = "2.0", forced = false, tip = true, forcedTip = false }, new { remote = "2.0", forced = true, tip = false, forcedTip = true } })
            {
                App.Launch(toMenu: false);
                // The remote version and the forcing flag are set after launch but before the menu
                // button is awaited, with up to 20 allowed for it to appear.
                AppConst.RemoteBuildVersion = c.remote;
                AppConst.ForcedUpdating = c.forced;
                App.Until(() => GameObject.Find("Button_Start") != null, 20);
                // Waits 0.1 after the button appears, then reads the tip panels.
                App.Do("wait 0.1");
                Assert.Equal(c.tip, App.Find("NewVersionTip").activeSelf);
                Assert.Equal(c.forcedTip, App.Find("NewVersionTip2").activeSelf);
            }
        }

        [Fact]
        public void StartButtonAsksForVerificationOnlineAndWarnsOffline()
        {
            App.Launch();
            App.Do("network off");
            App.Do("click Button_Start");
            // Offline, the start button shows the network prompt; confirming it must close every
            // GUI dialog and keep the menu in place.
            Assert.True(App.Shown("当前网络不可用,应用程序需要联网进行验证"));
            App.Do("gui 确定");
            Assert.Empty(GUI.Shown);
            Assert.NotNull(GameObject.Find("Button_Start"));
            App.Do("network on");
            App.Do("click Button_Start");
            // Once the network is back, the same click must open verification and remove the menu.
            App.Until(() => SceneVerification.Instance != null && GameObject.Find("Button_Start") == null);
        }

        [Fact]
        public void HelpShowsTheAboutPanel()
        {
            App.Launch();
            Assert.False(App.Find("AboutInfo").activeSelf);
            App.Do("click Button_Help");
            Assert.True(App.Find("AboutInfo").activeSelf);
        }

        [Fact]
        public void BackKeyOnTheMenuAsksBeforeQuitting()
        {
            App.Launch();
            App.Do("key escape");
            // Escape asks first; cancelling closes the dialog without requesting a quit, and only
            // confirming a second prompt sets quitRequested.
            Assert.True(App.Shown("是否退出示例AR地球仪?"));
            App.Do("gui 取消");
            Assert.Empty(GUI.Shown);
            Assert.False(Application.quitRequested);
            App.Do("key escape");
            App.Do("gui 确定");
            Assert.True(Application.quitRequested);
        }

        [Fact]
        public void VerificationShowsTheServersRefusalAndLetsTheUserScanAgain()
        {
            App.Launch();
            App.Do("click Button_Start");
            App.Until(() => SceneVerification.Instance != null);
            // The first code gets the server's refusal and leaves VerifyFlag false; the malformed
            // "x-1" gets a different prompt, and escape then leads back to the menu.
            App.Do("scan f-20161102");
            App.Until(() => App.Shown("这个二维码无效"));
            Assert.False(GlobalManager.VerifyFlag);
            App.Do("gui 确定");
            App.Do("scan x-1");
            App.Until(() => App.Shown("请扫描正确的二维码"));
            App.Do("gui 确定");
            App.Do("key escape");
            App.Until(() => GameObject.Find("Button_Start") != null);
        }

        [Fact]
        public void VerificationOfflineReturnsToTheMenuFromEitherButton()
        {
            // Both dialog captions are tried, each on a fresh launch, and either one must return
            // to the menu.
            foreach (string caption in new[] { "确定", "取消" })
            {
                App.Launch();
                App.Do("network off");
                App.Do("scene SceneVerification");
                App.Until(() => App.Shown(caption));
                Assert.True(App.Shown("当前网络不可用,应用程序需要联网进行验证"));
                App.Do("gui " + caption);
                App.Until(() => GameObject.Find("Button_Start") != null);
            }
        }
    }
}
