// Stand-in for the Unity player's executable: reads the user's commands from standard input and runs the game between them.
using System;
using System.Collections.Concurrent;
using System.Threading;

public static class Program
{
    public static int Main(string[] args)
    {
        var host = new PlayerHost(Console.Out);
        host.Start(args);
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();
        while (!host.Quit && !lines.IsCompleted)
        {
            if (lines.TryTake(out string line)) host.Execute(line);
            else if (!lines.IsCompleted) host.Frame();
        }
        Console.Out.Flush();
        Environment.Exit(0);
        return 0;
    }
}
