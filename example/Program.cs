// The start: plays Unity's part for the game. Loads the menu scene, then reads commands, one a
// line, from standard input (see the README); with a file named, the PlayerPrefs are read from it
// at the start and written to it at the end.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 0)
            PlayerPrefs.LoadFrom(args[0]);
        Commands.Start();
        string line;
        while (!Host.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try
            {
                Console.Write(Commands.Execute(line));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        if (args.Length > 0)
            PlayerPrefs.SaveTo(args[0]);
    }
}
