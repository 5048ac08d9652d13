using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using LordaVo.IO;

namespace LordaVo.BitmapHelper
{
    /// <summary>
    /// Reads from the transponder server which symbols to show: one line at a time, the numbers
    /// separated by ';'.
    /// </summary>
    public class TCP_Client
    {
        public static TCP_Client Instance = new TCP_Client();

        public static int PORT = 5000;

        public static string SERVER_IP = "127.0.0.1";

        private readonly object m_Lock = new object();
        private Thread m_Thread;

        /// <summary>
        /// Starts a background connection unless one is running; never blocks.
        /// </summary>
        public void Start()
        {
            lock (m_Lock)
            {
                if (m_Thread != null && m_Thread.IsAlive) return;
                m_Thread = new Thread(Run) { IsBackground = true };
                m_Thread.Start();
            }
        }

        /// <summary>
        /// Ends when the server is absent, closes the connection or sends a line that is no list
        /// of numbers.
        /// </summary>
        private static void Run()
        {
            try
            {
                using (var client = new TcpClient(SERVER_IP, PORT))
                using (var reader = new StreamReader(client.GetStream()))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var shown = new HashSet<int>();
                        foreach (string number in line.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            shown.Add(MyConvert.ToInt(number.Trim()));
                        }
                        Symbol_Work.Shown = shown;
                    }
                }
            }
            catch (Exception)
            {
                // The thread ends, and the next Start connects again.
            }
        }
    }
}
