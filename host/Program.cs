// The host that plays Unity's part: `dotnet run --project host [commands.txt]` starts the game and plays the typed commands.
using System;
using System.IO;
using UnityEngine;

namespace PiecePuzzle.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Commands come from the file named by the first argument, else standard input; a file
            // or redirected input echoes each command before its output.
            var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            var echo = args.Length > 0 || Console.IsInputRedirected;
            if (!echo) Console.WriteLine("The Piece. Commands: wait <s>, touch <x> <y>, move <x> <y>, release, press <Type>.<Method> [args], back, pause on|off, show, scene <name>, quit");
            Game.Boot();
            // Two seconds pass before the first command, longer than the 1.5 s splash wait set in
            // Scenes.
            Console.Write(Game.Run("wait 2"));
            string line;
            while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (echo && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
                Console.Write(Game.Run(line));
                // A quit command ends the loop even if QuitRequested is not set.
                if (line.Trim() == "quit") break;
            }
            return 0;
        }
    }
}
