// Stand-in for the sync client's file server, written for this project: the console entry point.
// Usage: mono FileServer.exe <port> <dataFolder>
using System;
using System.Threading;

namespace FileServer
{
    public static class Program
    {
        /// <summary>
        /// Serves on http://127.0.0.1:port/ until Enter or Ctrl+C. Without a terminal on stdin it
        /// runs until the process is killed.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono FileServer.exe <port> <dataFolder>");
                return 2;
            }
            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                quit.Set();
            };
            using (StandInServer server = new StandInServer(int.Parse(args[0]), args[1]))
            {
                server.Start();
                Console.WriteLine("FileServer stand-in listening on http://127.0.0.1:{0}/, data in {1}", args[0], args[1]);
                if (!Console.IsInputRedirected)
                {
                    new Thread(() =>
                    {
                        Console.ReadLine();
                        quit.Set();
                    }) { IsBackground = true }.Start();
                }
                quit.WaitOne();
            }
            return 0;
        }
    }
}
