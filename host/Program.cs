// host/: the program's start: boots the game, then runs the commands typed on standard input.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Data lives in a MyMajesty folder under local application data unless "--data <path>"
            // names another; a flag given as the last argument has no value and is ignored.
            string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MyMajesty");
            int at = Array.IndexOf(args, "--data");
            if (at >= 0 && at + 1 < args.Length) dataPath = args[at + 1];
            at = Array.IndexOf(args, "--web");
            if (at >= 0 && at + 1 < args.Length) WWW.WebFolder = Path.GetFullPath(args[at + 1]);
            Game.Start(dataPath);
            string line;
            // Each line of standard input is one command whose output goes to standard output; the
            // loop ends at end of input or once a command has asked to quit.
            while (!EngineHost.QuitRequested && (line = Console.In.ReadLine()) != null)
            {
                Console.Out.Write(Game.Run(line));
            }
            // End of input without a quit request still quits the engine.
            if (!EngineHost.QuitRequested) Application.Quit();
            return 0;
        }
    }
}
