// The start: plays the Unity player's part. It loads the balance assets, builds the first scene (the logo),
// runs the frame loop and reads typed input, one command a line, from a file or standard input.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        Host.Boot(args.Length > 1 ? args[1] : null);
        var input = args.Length > 0 && args[0] != "-" ? new StreamReader(args[0]) : Console.In;
        Console.WriteLine("Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        string line;
        while (!UnityEngine.EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
        {
            try { Console.Out.Write(Host.Run(line)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        return 0;
    }
}
