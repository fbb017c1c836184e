// Starts the app on the stand-in Android platform and shows its screen as text; reads commands from
// standard input (see Host.Help).
//   dotnet run --project stubs/Launcher -- [--server URL] [--data DIR]
// --server (or EVSAVIK_SERVER): the address that stands for every fixed host of the app, such as the
//   stand-in server http://127.0.0.1:5080/. Without it the app keeps its own addresses.
// --data (or EVSAVIK_DATA): the app's private folder (database, Application.Properties); ./data by default.
using System;
using System.IO;

namespace Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = Environment.GetEnvironmentVariable(Host.ServerVariable);
            var data = Environment.GetEnvironmentVariable(Host.DataVariable);
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--server" when i + 1 < args.Length:
                        server = args[++i];
                        break;
                    case "--data" when i + 1 < args.Length:
                        data = args[++i];
                        break;
                    case "--help":
                    case "-h":
                        Console.WriteLine("Usage: Launcher [--server URL] [--data DIR]");
                        Console.WriteLine("  --server URL  the server for all the app's hosts (or env " + Host.ServerVariable + "), e.g. http://127.0.0.1:5080/");
                        Console.WriteLine("  --data DIR    the app's data folder (or env " + Host.DataVariable + "), default ./data");
                        Console.WriteLine();
                        Console.WriteLine(Host.Help);
                        return 0;
                    default:
                        Console.Error.WriteLine("Unknown argument: " + args[i] + " (try --help)");
                        return 2;
                }
            }

            data = Path.GetFullPath(string.IsNullOrWhiteSpace(data) ? Path.Combine(Environment.CurrentDirectory, "data") : data);
            Console.WriteLine("data folder: " + data);
            Console.WriteLine(string.IsNullOrWhiteSpace(server) ? "server: the app's own addresses (no --server given)" : "server: " + server);
            Console.WriteLine("type help for the commands");

            Host host;
            try
            {
                host = Host.Start(data, server);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("The app did not start: " + ex.Message);
                Console.Error.WriteLine(ex);
                return 1;
            }

            Console.WriteLine(host.Screen());
            var echo = Console.IsInputRedirected;
            while (!host.IsClosed)
            {
                if (!echo)
                {
                    Console.Write("> ");
                }

                var line = Console.ReadLine();
                if (line == null)
                {
                    break;
                }

                if (echo)
                {
                    Console.WriteLine("> " + line);
                }

                Console.WriteLine(host.Do(line));
                Console.WriteLine();
            }

            host.Stop();
            return 0;
        }
    }
}
