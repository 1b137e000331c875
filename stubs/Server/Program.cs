// Stand-in for the game's server machines: the console program that starts the web, master and game servers.
using System;
using System.IO;
using System.Threading;

namespace ServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null, script = null;
            int httpPort = 8080, masterPort = 1306;
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data": data = value; i++; break;
                    case "--http": httpPort = int.Parse(value); i++; break;
                    case "--master": masterPort = int.Parse(value); i++; break;
                    case "--script": script = value; i++; break;
                    default:
                        Console.Error.WriteLine("usage: Server [--data DIR] [--http PORT] [--master PORT] [--script FILE]");
                        return 2;
                }
            }
            try
            {
                new Server(data, httpPort, masterPort, script == null ? null : Server.Lines(Path.GetFullPath(script))).Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
