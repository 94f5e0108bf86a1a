using System;
using System.IO;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Runs the program as the engine would: the first scene, then the frame loop.
    /// Usage: dotnet run --project example [-- [-server] [--frames N]]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = 1800;
            int at = Array.IndexOf(args, "--frames");
            if (at >= 0 && at + 1 < args.Length)
                frames = int.Parse(args[at + 1]);

            // The engine's install holds the folder that the settings files are written to.
            Directory.CreateDirectory("Settings");
            Setup.Install();
            Setup.StartFirstScene();
            Engine.Run(frames);
            Engine.Quit();
            Console.WriteLine("Ran " + Time.frameCount + " frames" + (Engine.QuitRequested ? "; the program quit." : "."));
            return 0;
        }
    }
}
