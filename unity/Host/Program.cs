using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Pelberia.UnityHost
{
    /// <summary>
    /// Starts the XR app's scripts as the Unity player would and runs its frames until the app
    /// quits. Reads commands from the standard input between frames (see ScenePlayer.Execute,
    /// plus "wait SECONDS" and "quit"); the end of the input quits too.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            Console.WriteLine("[Host] Loading the start scene");
            var missing = ScenePlayer.LoadStartScene();
            if (missing.Count > 0)
            {
                Console.WriteLine($"[Host] {missing.Count} scripts of the start scene are not in the build yet: {string.Join(", ", missing)}");
            }
            Console.WriteLine("[Host] Running. Commands: list | press PATH | type PATH TEXT | pick PATH ITEM | choose FILE[|FILE] | dismiss | key KEY [SECONDS] | mouse X Y | scroll STEPS | drag PATH X Y Z | where PATH | open URL | wait SECONDS | quit");

            var commands = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.Add("quit");
            }) { IsBackground = true };
            reader.Start();

            float waitUntil = 0f;
            while (!PlayerLoop.QuitRequested)
            {
                PlayerLoop.RunFrame();
                while (Time.realtimeSinceStartup >= waitUntil && commands.TryTake(out var command))
                {
                    var parts = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length > 0 && parts[0] == "quit") Application.Quit();
                    else if (parts.Length > 1 && parts[0] == "wait") waitUntil = Time.realtimeSinceStartup + float.Parse(parts[1], CultureInfo.InvariantCulture);
                    else Console.WriteLine(ScenePlayer.Execute(command));
                }
                Thread.Sleep(16);
            }
            Console.WriteLine("[Host] The app quit");
            return 0;
        }
    }
}
