/*
 * Stand-in for the media players the program starts (VLC, and Windows Media Player as
 * wmp/wmplayer.exe). Given "udp://@<address>:<port>" it plays the VLC part: it receives the UDP
 * stream there and keeps the byte count in its record file. Given anything else it plays the WMP
 * part and records the URL. The record file is named by the PLAYER_RECORD environment setting, or
 * is player.txt beside the program. It runs until it is ended.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PlayerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string record = Environment.GetEnvironmentVariable("PLAYER_RECORD") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "player.txt");
            string url = args[args.Length - 1];
            File.WriteAllText(record, string.Join(" ", args) + "\n");
            if (!url.StartsWith("udp://@"))
            {
                Thread.Sleep(Timeout.Infinite);
            }
            Uri uri = new Uri(url.Replace("@", ""));
            using (UdpClient stream = new UdpClient(new IPEndPoint(IPAddress.Parse(uri.Host), uri.Port)))
            {
                long bytes = 0;
                while (true)
                {
                    IPEndPoint from = null;
                    bytes += stream.Receive(ref from).Length;
                    File.WriteAllText(record, string.Join(" ", args) + "\nbytes " + bytes + "\n");
                }
            }
        }
    }
}
