// Stand-in for the Unity player: starts the app and feeds it one command a line from standard input.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        // Player.exe [DATA_FOLDER] [--platform NAME] [--offline]
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.CurrentDirectory, "data");
            string platform = "Android";
            bool online = true;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--platform" && i + 1 < args.Length) platform = args[++i];
                else if (args[i] == "--offline") online = false;
                else data = args[i];
            }
            Host.Boot(data, platform, online);
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();
            while (!Application.quitRequested)
            {
                string command;
                if (lines.TryTake(out command))
                {
                    Host.Do(command);
                }
                else if (lines.IsCompleted)
                {
                    break;
                }
                else
                {
                    Host.Wait(0.05f);
                }
            }
            Host.Server.Dispose();
            return 0;
        }
    }
}
