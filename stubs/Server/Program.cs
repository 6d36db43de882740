// Stand-in server start: StandInServer <port> [update folder]; serves on 127.0.0.1 until stopped.
using System;
using System.Threading;

namespace StandInServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var platform = new PartnerPlatform(int.Parse(args[0]), args.Length > 1 ? args[1] : null))
            {
                platform.Start();
                Console.WriteLine("Partner platform stand-in at " + platform.BaseUrl + " (login page " + platform.BaseUrl + "/login)");
                new ManualResetEvent(false).WaitOne();
            }
        }
    }
}
