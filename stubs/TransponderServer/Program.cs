// Stand-in for the transponder server, an outside program: listens on 127.0.0.1 at the port
// given on the command line, accepts the filter's connection and sends it each line typed on
// standard input, e.g. "1;2" to show symbols 1 and 2, an empty line to show none.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace TransponderServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: TransponderServer.exe PORT");
                return 1;
            }
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.Error.WriteLine("waiting for the filter on 127.0.0.1:" + args[0]);
            string line = string.Empty;
            while (line != null)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true })
                {
                    Console.Error.WriteLine("connected; type the symbol numbers, separated by ';'");
                    try
                    {
                        while ((line = Console.ReadLine()) != null) writer.WriteLine(line);
                    }
                    catch (IOException)
                    {
                        // The filter went away: wait for its next connection.
                    }
                }
            }
            listener.Stop();
            return 0;
        }
    }
}
