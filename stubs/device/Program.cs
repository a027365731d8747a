/*
 * Stand-in for the network tuner devices: a console program that plays the devices listed in
 * devices.txt (or the file named first on its command line), each on its own loopback address.
 * It answers the discovery datagrams sent to port 65001 of the address named second (default
 * 127.0.0.1), answers get and set of device variables on TCP port 65001 of each device's address
 * in the protocol of stubs/libhdhomerun, honours tuner lock keys, sends a UDP transport stream to a
 * tuner's target while its channel carries signal, serves a small web page on port 80 of each
 * address, and takes a firmware upload. Typing "stop <id>" or "start <id>" stops or starts one
 * device; the others go on.
 *
 * Rules of its own: a firmware file is accepted when its first line is "firmware <model>
 * <version>" with this device's model, and the device then reports that version. A get of
 * /tunerN/lockkey answers "none" to the client that holds the lock, else the holder's address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    public class Tuner
    {
        public Dictionary<string, string> Vars = new Dictionary<string, string>
        {
            { "channelmap", "" }, { "channel", "none" }, { "program", "0" }, { "target", "none" },
            { "transcode", "none" }, { "plp", "0" }, { "vchannel", "none" },
        };
        public string LockKey;
        public string LockOwner;
    }

    public class Channel
    {
        public string Lock;
        public int Ss, Snq, Seq;
        public List<string> Programs = new List<string>();
        public List<string> Plps = new List<string>();
    }

    public class Device
    {
        public uint Id;
        public IPAddress Address;
        public string Model, Version, Features, IpSettings = "dhcp", Script = "", Oob;
        public List<Tuner> Tuners = new List<Tuner>();
        public Dictionary<string, Channel> Channels = new Dictionary<string, Channel>();
        public volatile bool Running = true;
        private readonly Random Random = new Random();

        public Channel TunedChannel(Tuner tuner)
        {
            string channel = tuner.Vars["channel"];
            Channel data;
            Channels.TryGetValue(tuner.Vars["channelmap"] + ":" + channel.Substring(channel.IndexOf(':') + 1), out data);
            return data;
        }

        private static string Status(string ch, string lck, int ss, int snq, int seq)
        {
            int bps = lck == "8vsb" ? 19392658 : lck == "qam256" ? 38810700 : lck == "qam64" ? 26970350 : lck == "none" ? 0 : 2048000;
            return string.Format("ch={0} lock={1} ss={2} snq={3} seq={4} bps={5} pps={6}", ch, lck, ss, snq, seq, bps, bps / 1504);
        }

        private string PlotSample(string modulation)
        {
            int levels = modulation.Contains("256") ? 16 : modulation.Contains("64") ? 8 : modulation.Contains("16") ? 4 : 2;
            StringBuilder samples = new StringBuilder();
            for (int i = 0; i < 256; i++)
            {
                int x, y;
                if (modulation == "8vsb")
                {
                    x = (Random.Next(8) * 2 - 7) * 32 + Random.Next(-6, 7);
                    y = Random.Next(-256, 256);
                }
                else
                {
                    int step = 512 / levels;
                    x = (Random.Next(levels) * 2 - levels + 1) * step / 2 + Random.Next(-step / 8, step / 8 + 1);
                    y = (Random.Next(levels) * 2 - levels + 1) * step / 2 + Random.Next(-step / 8, step / 8 + 1);
                }
                samples.AppendFormat("{0},{1} ", x, y);
            }
            return samples.ToString().Trim();
        }

        /// <summary>
        /// The tuner that a split name such as /tuner1/channel speaks of, or null.
        /// </summary>
        private Tuner TunerOf(string[] path)
        {
            int index;
            if (path.Length == 3 && path[1].StartsWith("tuner") && int.TryParse(path[1].Substring(5), out index) && index < Tuners.Count)
            {
                return Tuners[index];
            }
            return null;
        }

        public string Get(string name, string key, IPAddress client, out bool ok)
        {
            ok = true;
            string[] path = name.Split('/');
            switch (name)
            {
                case "/sys/model": return Model;
                case "/sys/version": return Version;
                case "/sys/features": return Features;
                case "/sys/script": return Script;
                case "/sys/ipaddr": return IpSettings;
            }
            if (Oob != null && name == "/oob/status")
            {
                return Oob;
            }
            if (Oob != null && name == "/oob/plotsample")
            {
                return PlotSample("qpsk");
            }
            Tuner tuner = TunerOf(path);
            if (tuner != null)
            {
                Channel channel = TunedChannel(tuner);
                switch (path[2])
                {
                    case "lockkey":
                        return (tuner.LockKey == null || tuner.LockKey == key) ? "none" : tuner.LockOwner;
                    case "status":
                        if (channel == null)
                        {
                            return Status(tuner.Vars["channel"], "none", 0, 0, 0);
                        }
                        return Status(tuner.Vars["channel"], channel.Lock, channel.Ss, channel.Snq, channel.Seq);
                    case "streaminfo":
                        return channel == null ? "none\n" : string.Join("", channel.Programs.Select(p => p + "\n")) + "tsid=0x0001\n";
                    case "plotsample":
                        return channel == null ? "" : PlotSample(channel.Lock);
                    case "plpinfo":
                        if (!Model.Contains("dvbt2"))
                        {
                            break;
                        }
                        return channel == null ? "" : string.Join("", channel.Plps.Select(p => p + "\n"));
                    default:
                        if (tuner.Vars.ContainsKey(path[2]))
                        {
                            return tuner.Vars[path[2]];
                        }
                        break;
                }
            }
            ok = false;
            return "ERROR: unknown variable " + name;
        }

        public string Set(string name, string value, string key, IPAddress client, out bool ok)
        {
            ok = true;
            string[] path = name.Split('/');
            switch (name)
            {
                case "/sys/ipaddr":
                    IpSettings = value;
                    return value;
                case "/sys/script":
                    Script = value;
                    foreach (string line in value.Split('\n'))
                    {
                        string command = line.Split('#')[0].Trim();
                        int space = command.IndexOf(' ');
                        if (space > 0)
                        {
                            bool line_ok;
                            Set(command.Substring(0, space), command.Substring(space + 1).Trim(), null, client, out line_ok);
                        }
                    }
                    return value;
            }
            Tuner tuner = TunerOf(path);
            if (tuner != null)
            {
                if (path[2] == "lockkey")
                {
                    if (value == "force" || tuner.LockKey == null || tuner.LockKey == key)
                    {
                        tuner.LockKey = value == "none" ? null : key;
                        tuner.LockOwner = client.ToString();
                        return value;
                    }
                }
                else if (tuner.LockKey != null && tuner.LockKey != key && key != null)
                {
                    ok = false;
                    return "ERROR: resource locked by " + tuner.LockOwner;
                }
                else if (tuner.Vars.ContainsKey(path[2]))
                {
                    tuner.Vars[path[2]] = value;
                    return value;
                }
            }
            ok = false;
            return "ERROR: unknown variable " + name;
        }

        public bool Upgrade(byte[] file)
        {
            string[] words = Encoding.ASCII.GetString(file).Split('\n')[0].Trim().Split(' ');
            if (words.Length != 3 || words[0] != "firmware" || words[1] != Model)
            {
                return false;
            }
            Version = words[2];
            return true;
        }

        /// <summary>
        /// Reads one text request per connection, up to the point where the client shuts down its
        /// sending side. A real device instead exchanges binary tag-length-value get/set packets
        /// with a CRC on this port.
        /// </summary>
        public void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                MemoryStream request = new MemoryStream();
                stream.CopyTo(request);
                if (!Running)
                {
                    return;
                }
                byte[] data = request.ToArray();
                int newline = Array.IndexOf(data, (byte)'\n');
                string[] header = Encoding.UTF8.GetString(data, 0, newline).Split(' ');
                string body = Encoding.UTF8.GetString(data, newline + 1, data.Length - newline - 1);
                IPAddress from = ((IPEndPoint)client.Client.RemoteEndPoint).Address;
                bool ok;
                string reply;
                lock (this)
                {
                    if (header[0] == "UPGRADE")
                    {
                        ok = Upgrade(Encoding.UTF8.GetBytes(body));
                        reply = ok ? "" : "ERROR: invalid upgrade file";
                    }
                    else if (header[0] == "SET")
                    {
                        reply = Set(header[1], body, header[2], from, out ok);
                    }
                    else
                    {
                        reply = Get(header[1], header[2], from, out ok);
                    }
                }
                byte[] answer = Encoding.UTF8.GetBytes((ok ? "OK\n" : "ERROR\n") + reply);
                stream.Write(answer, 0, answer.Length);
            }
        }

        public void ServeWeb(TcpClient client)
        {
            using (client)
            {
                if (!Running)
                {
                    return;
                }
                NetworkStream stream = client.GetStream();
                new StreamReader(stream).ReadLine();
                string page = string.Format("<html><head><title>{0:X8}</title></head><body><h1>Device {0:X8}</h1><p>Model: {1}</p><p>Firmware: {2}</p><p>Tuners: {3}</p></body></html>",
                    Id, Model, Version, Tuners.Count);
                byte[] answer = Encoding.UTF8.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: text/html\r\nContent-Length: " + page.Length + "\r\n\r\n" + page);
                stream.Write(answer, 0, answer.Length);
            }
        }
    }

    public class StandIn
    {
        public List<Device> Devices = new List<Device>();
        private readonly List<IDisposable> Sockets = new List<IDisposable>();
        private volatile bool Running = true;

        public StandIn(string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0 || w[0].StartsWith("#"))
                {
                    continue;
                }
                if (w[0] == "device")
                {
                    Device device = new Device { Id = Convert.ToUInt32(w[1], 16), Address = IPAddress.Parse(w[2]), Model = w[3], Version = w[5] };
                    device.Features = "channelmap: " + w[6].Replace(',', ' ') + "\n" + (w.Length > 7 ? "transcode: " + w[7].Replace(',', ' ') + "\n" : "");
                    for (int i = 0; i < int.Parse(w[4]); i++)
                    {
                        device.Tuners.Add(new Tuner());
                        device.Tuners[i].Vars["channelmap"] = w[6].Split(',')[0];
                    }
                    Devices.Add(device);
                    continue;
                }
                Device d = Find(Convert.ToUInt32(w[1], 16));
                switch (w[0])
                {
                    case "channel":
                        Channel channel = new Channel { Lock = w[3], Ss = int.Parse(w[4]), Snq = int.Parse(w[5]), Seq = int.Parse(w[6]) };
                        foreach (string option in w.Skip(7))
                        {
                            string[] items = option.Substring(option.IndexOf('=') + 1).Split(',');
                            if (option.StartsWith("programs="))
                            {
                                channel.Programs = items.Select(p => p.Split('/')).Select(p => p[0] + ": " + p[1] + " " + p[2]).ToList();
                            }
                            else
                            {
                                channel.Plps = items.Select(p => p.Split('/')).Select(p => p[0] + ": " + (p[1] == "none" ? "lock=0" : "lock=1 mod=" + p[1])).ToList();
                            }
                        }
                        d.Channels[w[2]] = channel;
                        break;
                    case "oob":
                        d.Oob = string.Format("ch=qpsk:{0} lock=qpsk ss={1} snq={2} seq=100 bps=2048000 pps=0", w[2], w[3], w[4]);
                        break;
                    case "lock":
                        d.Tuners[int.Parse(w[2])].LockKey = "other";
                        d.Tuners[int.Parse(w[2])].LockOwner = w[3];
                        break;
                    case "ip":
                        d.IpSettings = string.Join(" ", w.Skip(2));
                        break;
                    case "script":
                        d.Script += line.Substring(line.IndexOf(w[1]) + w[1].Length + 1) + "\n";
                        break;
                }
            }
        }

        public Device Find(uint id)
        {
            return Devices.First(d => d.Id == id);
        }

        private void Accept(TcpListener listener, Action<TcpClient> serve)
        {
            listener.Start();
            Sockets.Add(listener.Server);
            new Thread(() =>
            {
                while (Running)
                {
                    try
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        ThreadPool.QueueUserWorkItem(_ => { try { serve(client); } catch (Exception) { } });
                    }
                    catch (Exception)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Start(IPAddress discover, int web_port)
        {
            UdpClient discovery = new UdpClient(new IPEndPoint(discover, 65001));
            Sockets.Add(discovery);
            new Thread(() =>
            {
                while (Running)
                {
                    try
                    {
                        IPEndPoint from = null;
                        // Any datagram counts as a discovery request, and every running device
                        // answers it with a line of text. A real device answers only a binary
                        // discover packet.
                        discovery.Receive(ref from);
                        foreach (Device device in Devices.Where(d => d.Running))
                        {
                            byte[] reply = Encoding.ASCII.GetBytes(string.Format("{0:X8} {1} {2} auth{0:X8} http://{1}:{3}", device.Id, device.Address, device.Tuners.Count, web_port));
                            discovery.Send(reply, reply.Length, from);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
            foreach (Device device in Devices)
            {
                Accept(new TcpListener(device.Address, 65001), device.Serve);
                Accept(new TcpListener(device.Address, web_port), device.ServeWeb);
            }
            new Thread(SendStreams) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Every 20 ms, one UDP packet of seven 188-byte transport packets to each tuner whose
        /// target is set and whose channel carries signal.
        /// </summary>
        private void SendStreams()
        {
            using (UdpClient sender = new UdpClient())
            {
                byte[] packet = new byte[7 * 188];
                for (int i = 0; i < packet.Length; i += 188)
                {
                    packet[i] = 0x47;
                }
                while (Running)
                {
                    Thread.Sleep(20);
                    foreach (Device device in Devices.Where(d => d.Running))
                    {
                        foreach (Tuner tuner in device.Tuners)
                        {
                            string target = tuner.Vars["target"];
                            Channel channel = device.TunedChannel(tuner);
                            if (channel == null || !target.StartsWith("udp://"))
                            {
                                continue;
                            }
                            Uri uri = new Uri(target.Split(' ')[0]);
                            try
                            {
                                sender.Send(packet, packet.Length, new IPEndPoint(IPAddress.Parse(uri.Host), uri.Port));
                            }
                            catch (SocketException)
                            {
                            }
                        }
                    }
                }
            }
        }

        public void Stop()
        {
            Running = false;
            foreach (IDisposable socket in Sockets)
            {
                socket.Dispose();
            }
        }

        public static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.txt");
            StandIn standin = new StandIn(file);
            standin.Start(IPAddress.Parse(args.Length > 1 ? args[1] : "127.0.0.1"), 80);
            foreach (Device device in standin.Devices)
            {
                Console.WriteLine("{0:X8} {1} {2} tuners at {3}", device.Id, device.Model, device.Tuners.Count, device.Address);
            }
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] w = line.Split(' ');
                if (w.Length == 2 && (w[0] == "stop" || w[0] == "start"))
                {
                    standin.Find(Convert.ToUInt32(w[1], 16)).Running = w[0] == "start";
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
