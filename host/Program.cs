using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The start: boots the stand-in engine, registers the game's scenes, loads the first one and runs
    /// frames until the game quits or the frame count is reached.
    /// Usage: dotnet run --project host [-- [--frames N] [--scene NAME] [--data DIR]]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = 600;
            string scene = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--frames": frames = int.Parse(args[i + 1]); break;
                    case "--scene": scene = args[i + 1]; break;
                    case "--data": Application.SetPersistentDataPath(args[i + 1]); break;
                    default: Console.Error.WriteLine("Unknown option " + args[i]); return 2;
                }
            }

            StandIn.Boot(typeof(LevelLoader).Assembly);
            GameScenes.Register();
            if (scene != null)
            {
                SceneManager.LoadScene(scene);
            }
            else
            {
                SceneManager.LoadScene(0);
            }

            int run = 0;
            while (run < frames && !Application.QuitRequested)
            {
                StandIn.Step();
                run++;
            }
            var loaded = new string[SceneManager.sceneCount];
            for (int i = 0; i < loaded.Length; i++)
            {
                loaded[i] = SceneManager.GetSceneAt(i).name;
            }
            Console.WriteLine("Ran " + run + " frames; active scene: " + SceneManager.GetActiveScene().name + "; loaded: " + string.Join(", ", loaded));
            StandIn.Shutdown();
            return 0;
        }
    }
}
