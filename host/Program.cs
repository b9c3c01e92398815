// The host program: builds the scene, then runs frames (60 a second) and carries out the commands typed on standard input.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        PlayerPrefs.FilePath = Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.txt");
        var commands = new BlockingCollection<string>();
        // A background thread reads standard input, so the frame loop never waits on a console
        // read; being a background thread, it does not keep the process alive at exit.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            // When input ends, the collection is marked complete, and the loop below stops once no
            // command is left.
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        GameHost.Start();
        GameHost.Frames(2);
        Console.WriteLine("host started; type help for the commands");
        while (!Application.IsQuitting)
        {
            // Waiting at most 16 ms for a command keeps frames running near 60 a second while
            // nothing is typed.
            if (commands.TryTake(out var line, 16))
            {
                if (line.Trim() == "quit") break;
                try
                {
                    Console.Write(GameHost.Run(line) is var output && output.Length > 0 ? output.TrimEnd() + "\n" : "");
                }
                catch (Exception e)
                {
                    // A failing command prints only its message, and the loop goes on.
                    Console.WriteLine(e.Message);
                }
            }
            else if (commands.IsCompleted) break;
            GameHost.Frames(1);
        }
        StandIn.Quit();
    }
}
