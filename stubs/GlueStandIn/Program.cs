// A stand-in for the BIM 360 Glue service: starts GlueStandInServer on a loopback port with a seed file.
using System;
using System.Threading;

namespace GlueStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono GlueStandIn.exe <port> <seed.json>");
                return 2;
            }

            using (GlueStandInServer server = new GlueStandInServer(int.Parse(args[0]), args[1]))
            {
                server.Start();
                Console.WriteLine("Glue stand-in listening on " + server.UrlBase);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
