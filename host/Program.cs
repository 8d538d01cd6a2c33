// The start: plays the Unity player's part. It loads the balance assets, builds the first scene (the logo, or
// the store build's first scene that a third argument names: SteamLaunch, Banner, TheAbyss), runs the frame
// loop and reads typed input, one command a line, from a file or standard input. "--debug" makes a development build.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        var debug = Array.IndexOf(args, "--debug") >= 0;
        args = Array.FindAll(args, a => a != "--debug");
        Host.Boot(args.Length > 1 ? args[1] : null, args.Length > 2 ? args[2] : null, debug);
        var input = args.Length > 0 && args[0] != "-" ? new StreamReader(args[0]) : Console.In;
        Console.WriteLine("Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        string line;
        while (!UnityEngine.EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
        {
            try { Console.Out.Write(Host.Run(line)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        // The player's end: the process ends once the game's foreground threads have (a save being written).
        return 0;
    }
}
