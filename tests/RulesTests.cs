/*
 * Checks the rules behind the resource update, the verification refusals and the size helpers
 * against a served CDN tree. Served counts requests by path suffix, so a test can take counts
 * before and after a step and compare what was downloaded. BackToMenuAndGame loads the menu and
 * enters the game again, which repeats the update check. Tests that need other content take a
 * CopyCdn copy, edit it, and point AppConst.ApkUrl at the returned server, disposing it when done.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Player;
using UnityEngine;
using Xunit;

namespace ARGlobe.Tests
{
    // The rules that the jobs rest on: the resource update's decisions, its error paths, the verification's refusals and
    // the size helpers.
    public class RulesTests
    {
        // A copy of the sample CDN (kept in the test's data folder, which the next launch removes) served by a second
        // stand-in server, for content that differs from the sample.
        private static StandInServer CopyCdn(out string root)
        {
            root = Path.Combine(App.Data, "cdn-copy");
            string source = Host.FindUp("stubs/cdn");
            // File.Copy does not overwrite, so a second copy into the same root would throw; each
            // copy relies on a fresh data folder.
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // The source prefix is swapped for root, e.g. ".../stubs/cdn/Android_v1/files.xml"
                // becomes root + "/Android_v1/files.xml".
                string target = root + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return new StandInServer(root);
        }

        private static int Served(StandInServer server, string path)
        {
            // Served is locked while counted because it is treated as shared with the server.
            // EndsWith means "v1_0/earth/mode0" counts only requests ending there, not
            // "mode0_data.zip".
            lock (server.Served) return server.Served.Count(p => p.EndsWith(path));
        }

        private static void BackToMenuAndGame()
        {
            App.Do("scene SceneMainMenu");
            App.Until(() => GameObject.Find("Button_Start") != null);
            App.Enter();
        }

        [Fact]
        public void GameLoadingAgainDownloadsNothingForTheSameVersionAndOnlyChangesForANewOne()
        {
            App.Game();
            // Baseline counts after the first game entry.
            int zips = Served(Host.Server, "v1_0/earth/mode0_data.zip"), prefabs = Served(Host.Server, "v1_0/earth/mode0");
            BackToMenuAndGame();
            // Same version on the second entry: neither count may grow, and the log must note that
            // no update is needed.
            Assert.Equal(zips, Served(Host.Server, "v1_0/earth/mode0_data.zip"));
            Assert.Equal(prefabs, Served(Host.Server, "v1_0/earth/mode0"));
            Assert.True(App.Logged("资源版本号相同 不用更新"));

            string root;
            using (StandInServer newer = CopyCdn(out root))
            {
                string cdn = Path.Combine(root, "Android_v1");
                // A new version is simulated by renaming the folder to v1_1, changing the france
                // text and raising the list version to 1.1.
                Directory.Move(Path.Combine(cdn, "v1_0"), Path.Combine(cdn, "v1_1"));
                File.WriteAllText(Path.Combine(cdn, "v1_1/earth/mode0_data/text/france"), "法国新版介绍。\n");
                string files = File.ReadAllText(Path.Combine(cdn, "files.xml")).Replace("<files version=\"1.0\"", "<files version=\"1.1\"");
                // at points just past the first md5=" after the france entry (IndexOf plus its 5
                // characters). The next four characters are replaced by "0123", so only that
                // entry's hash differs from the installed list.
                int at = files.IndexOf("md5=\"", files.IndexOf("path=\"earth/mode0_data/text/france\"")) + 5;
                File.WriteAllText(Path.Combine(cdn, "files.xml"), files.Substring(0, at) + "0123" + files.Substring(at + 4));
                AppConst.ApkUrl = newer.BaseUrl + "cdn/Android";
                BackToMenuAndGame();
                // The changed data archive is fetched exactly once and the unchanged mode0 prefab
                // not at all; the new text and the 1.1 version must then be on disk.
                Assert.Equal(1, Served(newer, "v1_1/earth/mode0_data.zip"));
                Assert.Equal(0, Served(newer, "v1_1/earth/mode0"));
                Assert.Equal("法国新版介绍。\n", File.ReadAllText(Path.Combine(App.Data, "earth/mode0_data/text/france")));
                Assert.Contains("version=\"1.1\"", File.ReadAllText(Path.Combine(App.Data, "local_files.xml")));
            }
        }

        [Fact]
        public void FailedDownloadIsRetriedUntilItArrives()
        {
            App.Launch();
            string root;
            using (StandInServer cdn = CopyCdn(out root))
            {
                // Moving the mode0 data folder away makes its download fail. At least two "www
                // err=" lines prove a retry happened, and no GameManager exists while it keeps
                // failing.
                string data = Path.Combine(root, "Android_v1/v1_0/earth/mode0_data"), away = data + "_away";
                Directory.Move(data, away);
                AppConst.ApkUrl = cdn.BaseUrl + "cdn/Android";
                App.Do("scene SceneGame");
                App.Until(() => Debug.History.Count(l => l.StartsWith("www err=")) >= 2);
                Assert.Null(GameObject.Find("GameManager"));
                // Restoring the folder lets a later retry succeed; up to 20 is allowed for the
                // game's update flag to be set.
                Directory.Move(away, data);
                App.Until(() => GameManager.Instance != null && GameManager.Instance.GameUpdateFlag, 20);
                Assert.True(File.Exists(Path.Combine(App.Data, "earth/mode0_data/text/france")));
            }
        }

        [Fact]
        public void ModeListThatFailsToDownloadOffersTheWayBackToTheMenu()
        {
            App.Launch();
            string root;
            using (StandInServer cdn = CopyCdn(out root))
            {
                // Without config.xml the mode list cannot be fetched. The failure prompt is shown,
                // and confirming it returns to the menu with the loading scene gone.
                File.Delete(Path.Combine(root, "Android_v1/config.xml"));
                AppConst.ApkUrl = cdn.BaseUrl + "cdn/Android";
                App.Do("scene SceneGame");
                App.Until(() => App.Shown("检测资源失败，请检查网络"));
                App.Do("gui 确定");
                App.Until(() => GameObject.Find("Button_Start") != null && GameObject.Find("SceneLoading") == null);
            }
        }

        [Fact]
        public void ModeArchiveThatCannotBeUnpackedEndsItsDownloadUnfinished()
        {
            App.Launch();
            string root;
            using (StandInServer cdn = CopyCdn(out root))
            {
                // Mode5's archive is replaced by plain text so it downloads but cannot be
                // unzipped. The test waits until both download and unpack report finished, then
                // 0.2 more.
                File.WriteAllText(Path.Combine(root, "Android_v1/v1_0/earth/mode5_data.zip"), "not a zip");
                AppConst.ApkUrl = cdn.BaseUrl + "cdn/Android";
                App.Enter();
                App.Do("click Button_ModeArrow");
                App.Do("click Button_Mode5/Download");
                ModeResourcesManager manager = UnityEngine.Object.FindObjectOfType<ModeResourcesManager>();
                App.Until(() => manager.IsDownFinish() && manager.IsUnCompressFinish());
                App.Do("wait 0.2");
                // The unzip failure is logged, mode5 does not count as fully downloaded, and its
                // button stays non-interactable.
                Assert.True(App.Logged("解压失败 targetDirection="));
                Assert.False(GlobalManager.Instance.IsDownloadedAllResource("mode5"));
                Assert.False(App.Find("Button_Mode5").GetComponent<UnityEngine.UI.Button>().interactable);
            }
        }

        [Fact]
        public void CorruptLocalFileListIsDroppedAndTheFilesFetchedAgain()
        {
            App.Game();
            int zips = Served(Host.Server, "v1_0/earth/mode0_data.zip");
            string list = Path.Combine(App.Data, "local_files.xml");
            // A truncated list cannot be parsed. The error is logged with the list's path, the
            // mode0 data archive is fetched one more time, and the list is rewritten with version
            // 1.0.
            File.WriteAllText(list, "<files version=");
            BackToMenuAndGame();
            Assert.True(App.Logged("1 err  :" + list));
            Assert.Equal(zips + 1, Served(Host.Server, "v1_0/earth/mode0_data.zip"));
            Assert.Contains("version=\"1.0\"", File.ReadAllText(list));
        }

        [Fact]
        public void VerificationRefusesACodeForAnotherProduct()
        {
            App.Launch();
            App.Do("click Button_Start");
            App.Until(() => SceneVerification.Instance != null);
            // The product type is restored in finally, so later tests keep the right value even if
            // the wait fails.
            string product = AppConst.ProductType;
            AppConst.ProductType = "another";
            try
            {
                App.Do("scan f-20161102");
                App.Until(() => App.Shown("验证失败，产品产品类型有误"));
            }
            finally
            {
                AppConst.ProductType = product;
            }
            Assert.False(GlobalManager.VerifyFlag);
            // Unlike the launch test, the default here is 0, so both an unwritten key and a stored
            // 0 pass.
            Assert.Equal(0, PlayerPrefs.GetInt("VerifyFlag" + AppConst.Channel, 0));
        }

        [Fact]
        public void SizeConvertPicksTheUnitAtEachBoundary()
        {
            // 5 stays in bytes; 500/1024 is about 0.488, giving "0.49Kb"; 1536/1024 is exactly
            // "1.50Kb".
            Assert.Equal("5.00Bytes", GlobalManager.SizeConvert(5));
            Assert.Equal("0.49Kb", GlobalManager.SizeConvert(500));
            Assert.Equal("1.50Kb", GlobalManager.SizeConvert(1536));
            // 10485/1024 is about 10.239, still "10.24Kb"; 10486/1048576 is about 0.0100002, which
            // rounds to "0.01Mb" and switches the unit.
            Assert.Equal("10.24Kb", GlobalManager.SizeConvert(10485));
            Assert.Equal("0.01Mb", GlobalManager.SizeConvert(10486));
            Assert.Equal("5.00Mb", GlobalManager.SizeConvert(5L * 1024 * 1024));
        }

        [Fact]
        public void RemoteFileSizeComesFromTheHeadersAndIsZeroOnFailure()
        {
            // The shared server exists only after a launch, so one is started if no earlier test
            // did.
            if (Host.Server == null) App.Launch(toMenu: false);
            string cdn = Path.Combine(Host.FindUp("stubs/cdn"), "Android_v1");
            // The size must equal the length on disk of the served files.xml, while a missing file
            // yields 0.
            Assert.Equal(new FileInfo(Path.Combine(cdn, "files.xml")).Length, GlobalManager.GetRemoteHTTPFileSize(Host.Server.BaseUrl + "cdn/Android_v1/files.xml"));
            Assert.Equal(0, GlobalManager.GetRemoteHTTPFileSize(Host.Server.BaseUrl + "cdn/Android_v1/missing.xml"));
            // Binding to port 0 takes a free port and Stop releases it, so nothing listens there.
            // The refused connection must also yield 0.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Assert.Equal(0, GlobalManager.GetRemoteHTTPFileSize("http://127.0.0.1:" + port + "/files.xml"));
        }
    }
}
