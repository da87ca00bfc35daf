// Starts the game on the engine stand-in and reads one command a line until the input ends or the
// game quits. The first argument names the folder that holds the settings and saves.
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        string data = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-example");
        var host = new Host(data);
        Console.WriteLine(host.Status());
        string line;
        while (!host.quit && (line = Console.ReadLine()) != null)
            if (line.Trim().Length > 0) Console.WriteLine(host.Run(line));
    }
}
