// The start: a console program doing the engine's part (see README.md).
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static class HostProgram
    {
        public const int DefaultFrames = 300;

        public static int Main(string[] args)
        {
            int frames = DefaultFrames;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--frames" && i + 1 < args.Length && int.TryParse(args[i + 1], out frames) && frames >= 0)
                {
                    i++;
                    continue;
                }
                Console.Error.WriteLine("usage: Host [--frames N]");
                return 2;
            }

            string dataPath = Path.Combine(Path.GetTempPath(), "mech-client-host", "persistent");
            Application.persistentDataPath = dataPath;
            Console.WriteLine("Host: persistent data in " + dataPath);

            Assembly game = FindGameAssembly();
            Console.WriteLine("Host: running the [RuntimeInitializeOnLoadMethod] methods of " + game.GetName().Name);
            EngineLoop.RunRuntimeInitializeMethods(game);

            Console.WriteLine("Host: running " + frames + " frames");
            EngineLoop.RunFrames(frames);
            Console.WriteLine("Host: stopped after frame " + Time.frameCount + (EngineLoop.HasQuit ? " (the app quit)" : ""));
            return 0;
        }

        // The game's assembly: the one holding the first scene's ObbCheckAndDownload, which is src/'s Program.
        private static Assembly FindGameAssembly()
        {
            Assembly program = Assembly.Load(new AssemblyName("Program"));
            Type first = program.GetType("ObbCheckAndDownload", false);
            return first != null ? first.Assembly : program;
        }
    }
}
