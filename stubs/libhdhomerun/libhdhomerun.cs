/*
 * Stand-in for the tuner maker's device library (the hdhomerun_* functions and types). Written
 * from the program's calls alone, it speaks its own small protocol with the device stand-in in
 * stubs/device: discovery is one UDP datagram "discover" to port 65001 of the address named by
 * the HDHOMERUN_DISCOVER_ADDRESS environment setting (broadcast when unset), answered by one
 * datagram per device: "<id hex> <ip> <tuner count> <auth> <base url>". Every other request is
 * one TCP connection to port 65001 of the device: a header line ("GET <name> <lockkey>",
 * "SET <name> <lockkey>" or "UPGRADE"), then the value or file, then the sender shuts down;
 * the answer is "OK" or "ERROR", a newline and the value or message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace hdhomerun
{
    public struct hdhomerun_device_t { }
    public struct hdhomerun_sock_t { }
    public struct hdhomerun_channel_list_t { }
    public struct hdhomerun_debug_t { }

    public class hdhomerun_discover_device_t
    {
        public uint device_id;
        public uint ip_addr;
        public uint tuner_count;
        public string device_auth;
        public string base_url;
    }

    public class hdhomerun_tuner_status_t
    {
        public string channel = "";
        public string lock_str = "none";
        public bool signal_present { get { return signal_strength >= 45; } }
        public bool lock_supported;
        public uint signal_strength;
        public uint signal_to_noise_quality;
        public uint symbol_error_quality;
        public uint raw_bits_per_second;
        public uint packets_per_second;
    }

    public static unsafe partial class Module1
    {
        public const ushort HDHOMERUN_PORT = 65001;
        public const uint HDHOMERUN_STATUS_COLOR_NEUTRAL = 0xFFFFFF;
        public const uint HDHOMERUN_STATUS_COLOR_RED = 0xFF0000;
        public const uint HDHOMERUN_STATUS_COLOR_YELLOW = 0xFFFF00;
        public const uint HDHOMERUN_STATUS_COLOR_GREEN = 0x00C000;

        // One lock key for the whole program, so every handle of it passes the tuner locks it takes.
        private static readonly uint LockKey = (uint)new Random().Next(1, int.MaxValue);

        private class DeviceHandle
        {
            public uint DeviceId;
            public uint Ip;
            public uint Tuner;
            public hdhomerun_debug_t* Dbg;
            public IntPtr ModelStr;
            public UdpClient Stream;
        }

        private class DebugLog
        {
            public string FileName;
            public StreamWriter Writer;
            public string Prefix;
        }

        private class ChannelList
        {
            public SortedDictionary<ushort, uint> Frequencies = new SortedDictionary<ushort, uint>();
        }

        private static IntPtr NewHandle(object Target)
        {
            return GCHandle.ToIntPtr(GCHandle.Alloc(Target));
        }

        private static T HandleTarget<T>(void* Handle) where T : class
        {
            return Handle == null ? null : (T)GCHandle.FromIntPtr((IntPtr)Handle).Target;
        }

        private static void FreeHandle(void* Handle)
        {
            if (Handle != null)
            {
                GCHandle.FromIntPtr((IntPtr)Handle).Free();
            }
        }

        private static uint IpToUint(IPAddress Address)
        {
            byte[] b = Address.GetAddressBytes();
            return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
        }

        private static IPAddress UintToIp(uint Ip)
        {
            return new IPAddress(new byte[] { (byte)(Ip >> 24), (byte)(Ip >> 16), (byte)(Ip >> 8), (byte)Ip });
        }

        /* Debug log */

        public static hdhomerun_debug_t* hdhomerun_debug_create()
        {
            return (hdhomerun_debug_t*)NewHandle(new DebugLog());
        }

        public static void hdhomerun_debug_set_filename(hdhomerun_debug_t* dbg, string filename)
        {
            DebugLog log = HandleTarget<DebugLog>(dbg);
            if (log == null || log.FileName == filename)
            {
                return;
            }
            hdhomerun_debug_disable(dbg);
            log.FileName = filename;
        }

        public static void hdhomerun_debug_enable(hdhomerun_debug_t* dbg)
        {
            DebugLog log = HandleTarget<DebugLog>(dbg);
            lock (log)
            {
                if (log.Writer == null && log.FileName != null)
                {
                    log.Writer = new StreamWriter(log.FileName, true) { AutoFlush = true };
                }
            }
        }

        public static void hdhomerun_debug_disable(hdhomerun_debug_t* dbg)
        {
            DebugLog log = HandleTarget<DebugLog>(dbg);
            lock (log)
            {
                if (log.Writer != null)
                {
                    log.Writer.Dispose();
                    log.Writer = null;
                }
            }
        }

        public static void hdhomerun_debug_set_prefix(hdhomerun_debug_t* dbg, sbyte* prefix)
        {
            DebugLog log = HandleTarget<DebugLog>(dbg);
            if (log != null)
            {
                log.Prefix = prefix == null ? null : new string(prefix);
            }
        }

        public static void hdhomerun_debug_printf(hdhomerun_debug_t* dbg, string fmt, params object[] args)
        {
            DebugLog log = HandleTarget<DebugLog>(dbg);
            if (log == null)
            {
                return;
            }
            lock (log)
            {
                if (log.Writer != null)
                {
                    log.Writer.WriteLine("{0:yyyyMMdd-HH:mm:ss} {1}{2}", DateTime.Now, log.Prefix ?? "", string.Format(fmt, args));
                }
            }
        }

        /// <summary>
        /// The timeout is not used here, since each line is already written and flushed by printf.
        /// The library's printf only queues lines for its own writer thread, and its flush waits up
        /// to timeout milliseconds for that queue to empty.
        /// </summary>
        public static void hdhomerun_debug_flush(hdhomerun_debug_t* dbg, uint timeout)
        {
            DebugLog log = HandleTarget<DebugLog>(dbg);
            if (log == null)
            {
                return;
            }
            lock (log)
            {
                if (log.Writer != null)
                {
                    log.Writer.Flush();
                }
            }
        }

        /* Discovery */

        public static int hdhomerun_discover_find_devices(uint device_id, hdhomerun_debug_t* dbg, out List<hdhomerun_discover_device_t> result)
        {
            result = new List<hdhomerun_discover_device_t>();
            string target = Environment.GetEnvironmentVariable("HDHOMERUN_DISCOVER_ADDRESS");
            try
            {
                using (UdpClient sock = new UdpClient(0))
                {
                    sock.EnableBroadcast = true;
                    sock.Client.ReceiveTimeout = 250;
                    byte[] request = Encoding.ASCII.GetBytes("discover");
                    sock.Send(request, request.Length, new IPEndPoint(string.IsNullOrEmpty(target) ? IPAddress.Broadcast : IPAddress.Parse(target), HDHOMERUN_PORT));
                    while (true)
                    {
                        IPEndPoint from = null;
                        byte[] reply;
                        try
                        {
                            reply = sock.Receive(ref from);
                        }
                        catch (SocketException)
                        {
                            break;
                        }
                        string[] words = Encoding.ASCII.GetString(reply).Split(' ');
                        hdhomerun_discover_device_t device = new hdhomerun_discover_device_t();
                        device.device_id = Convert.ToUInt32(words[0], 16);
                        device.ip_addr = IpToUint(IPAddress.Parse(words[1]));
                        device.tuner_count = Convert.ToUInt32(words[2]);
                        device.device_auth = words[3];
                        device.base_url = words[4];
                        if (device_id == 0 || device.device_id == device_id)
                        {
                            result.Add(device);
                        }
                        if (device_id != 0 && device.device_id == device_id)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                hdhomerun_debug_printf(dbg, "discover: {0}", ex.Message);
                return -1;
            }
            hdhomerun_debug_printf(dbg, "discover: {0} device(s) found", result.Count);
            return result.Count;
        }

        /* Device */

        public static hdhomerun_device_t* hdhomerun_device_create(uint device_id, uint device_ip, uint tuner, hdhomerun_debug_t* dbg)
        {
            DeviceHandle device = new DeviceHandle();
            device.DeviceId = device_id;
            device.Ip = device_ip;
            device.Tuner = tuner;
            device.Dbg = dbg;
            return (hdhomerun_device_t*)NewHandle(device);
        }

        public static void hdhomerun_device_destroy(hdhomerun_device_t* hd)
        {
            DeviceHandle device = HandleTarget<DeviceHandle>(hd);
            if (device == null)
            {
                return;
            }
            hdhomerun_device_stream_stop(hd);
            if (device.ModelStr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(device.ModelStr);
            }
            FreeHandle(hd);
        }

        public static uint hdhomerun_device_get_tuner(hdhomerun_device_t* hd)
        {
            return HandleTarget<DeviceHandle>(hd).Tuner;
        }

        /// <summary>
        /// The device's address; a device created by id alone is found by discovery on first use.
        /// 0 when it does not answer.
        /// </summary>
        public static uint hdhomerun_device_get_device_ip(hdhomerun_device_t* hd)
        {
            DeviceHandle device = HandleTarget<DeviceHandle>(hd);
            if (device.Ip == 0)
            {
                List<hdhomerun_discover_device_t> found;
                if (hdhomerun_discover_find_devices(device.DeviceId, device.Dbg, out found) > 0)
                {
                    device.Ip = found[0].ip_addr;
                }
            }
            return device.Ip;
        }

        private static int DeviceRequest(hdhomerun_device_t* hd, string header, byte[] body, out string reply)
        {
            DeviceHandle device = HandleTarget<DeviceHandle>(hd);
            reply = null;
            uint ip = hdhomerun_device_get_device_ip(hd);
            if (ip == 0)
            {
                return -1;
            }
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.ReceiveTimeout = 5000;
                    client.SendTimeout = 5000;
                    client.Connect(UintToIp(ip), HDHOMERUN_PORT);
                    NetworkStream stream = client.GetStream();
                    byte[] head = Encoding.UTF8.GetBytes(header + "\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                    client.Client.Shutdown(SocketShutdown.Send);
                    string answer = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                    int newline = answer.IndexOf('\n');
                    if (newline < 0)
                    {
                        throw new IOException("no reply");
                    }
                    reply = answer.Substring(newline + 1);
                    return answer.StartsWith("OK") ? 1 : 0;
                }
            }
            catch (Exception ex)
            {
                hdhomerun_debug_printf(device.Dbg, "device {0:X8}: {1}: {2}", device.DeviceId, header, ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// 1 with the value, 0 with the device's error message, -1 when the device does not answer.
        /// </summary>
        public static int hdhomerun_device_get_var(hdhomerun_device_t* hd, string name, out string value, out string error)
        {
            string reply;
            int ret = DeviceRequest(hd, "GET " + name + " " + LockKey, new byte[0], out reply);
            value = ret > 0 ? reply : null;
            error = ret == 0 ? reply : null;
            return ret;
        }

        public static int hdhomerun_device_set_var(hdhomerun_device_t* hd, string name, string value, out string error)
        {
            string reply;
            int ret = DeviceRequest(hd, "SET " + name + " " + LockKey, Encoding.UTF8.GetBytes(value), out reply);
            error = ret == 0 ? reply : null;
            return ret;
        }

        public static sbyte* hdhomerun_device_get_model_str(hdhomerun_device_t* hd)
        {
            DeviceHandle device = HandleTarget<DeviceHandle>(hd);
            if (device.ModelStr == IntPtr.Zero)
            {
                string model, error;
                if (hdhomerun_device_get_var(hd, "/sys/model", out model, out error) <= 0)
                {
                    return null;
                }
                device.ModelStr = Marshal.StringToHGlobalAnsi(model);
            }
            return (sbyte*)device.ModelStr;
        }

        /// <summary>
        /// Reads /tunerN/status ("ch=... lock=... ss=... snq=... seq=... bps=... pps=...").
        /// </summary>
        public static int hdhomerun_device_get_tuner_status(hdhomerun_device_t* hd, out string status_str, out hdhomerun_tuner_status_t status)
        {
            DeviceHandle device = HandleTarget<DeviceHandle>(hd);
            string error;
            status = new hdhomerun_tuner_status_t();
            int ret = hdhomerun_device_get_var(hd, string.Format("/tuner{0}/status", device.Tuner), out status_str, out error);
            if (ret <= 0)
            {
                return ret;
            }
            foreach (string word in status_str.Split(' '))
            {
                int eq = word.IndexOf('=');
                if (eq < 0)
                {
                    continue;
                }
                string value = word.Substring(eq + 1);
                uint number;
                uint.TryParse(value, out number);
                switch (word.Substring(0, eq))
                {
                    case "ch": status.channel = value; break;
                    case "lock": status.lock_str = value; break;
                    case "ss": status.signal_strength = number; break;
                    case "snq": status.signal_to_noise_quality = number; break;
                    case "seq": status.symbol_error_quality = number; break;
                    case "bps": status.raw_bits_per_second = number; break;
                    case "pps": status.packets_per_second = number; break;
                }
            }
            status.lock_supported = status.lock_str != "none" && !status.lock_str.StartsWith("(");
            return 1;
        }

        private static uint StatusColor(hdhomerun_tuner_status_t status, uint value, uint green, uint yellow)
        {
            if (!status.signal_present)
            {
                return HDHOMERUN_STATUS_COLOR_NEUTRAL;
            }
            return value >= green ? HDHOMERUN_STATUS_COLOR_GREEN : value >= yellow ? HDHOMERUN_STATUS_COLOR_YELLOW : HDHOMERUN_STATUS_COLOR_RED;
        }

        public static uint hdhomerun_device_get_tuner_status_ss_color(hdhomerun_tuner_status_t status)
        {
            return StatusColor(status, status.signal_strength, 75, 50);
        }

        public static uint hdhomerun_device_get_tuner_status_snq_color(hdhomerun_tuner_status_t status)
        {
            return StatusColor(status, status.signal_to_noise_quality, 70, 50);
        }

        public static uint hdhomerun_device_get_tuner_status_seq_color(hdhomerun_tuner_status_t status)
        {
            return StatusColor(status, status.symbol_error_quality, 100, 90);
        }

        /// <summary>
        /// Sends a firmware file to the device: 1 accepted, 0 refused, -1 no answer.
        /// </summary>
        public static int hdhomerun_device_upgrade(hdhomerun_device_t* hd, Stream upgrade_file)
        {
            MemoryStream file = new MemoryStream();
            upgrade_file.CopyTo(file);
            string reply;
            return DeviceRequest(hd, "UPGRADE", file.ToArray(), out reply);
        }

        /* Tuner locks */

        public static int hdhomerun_device_tuner_lockkey_request(hdhomerun_device_t* hd, out string error)
        {
            DeviceHandle device = HandleTarget<DeviceHandle>(hd);
            // Sends the one program-wide key and draws no new one. The library instead picks a
            // fresh random key on each request and keeps it in the device handle.
            return hdhomerun_device_set_var(hd, string.Format("/tuner{0}/lockkey", device.Tuner), LockKey.ToString(), out error);
        }

        public static int hdhomerun_device_tuner_lockkey_force(hdhomerun_device_t* hd)
        {
            DeviceHandle device = HandleTarget<DeviceHandle>(hd);
            string error;
            return hdhomerun_device_set_var(hd, string.Format("/tuner{0}/lockkey", device.Tuner), "force", out error);
        }

        /* Stream */

        /// <summary>
        /// Opens a UDP port on this machine and points the tuner's target at it.
        /// </summary>
        public static int hdhomerun_device_stream_start(hdhomerun_device_t* hd)
        {
            DeviceHandle device = HandleTarget<DeviceHandle>(hd);
            hdhomerun_device_stream_stop(hd);
            uint ip = hdhomerun_device_get_device_ip(hd);
            if (ip == 0)
            {
                return -1;
            }
            UdpClient stream = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            stream.Client.ReceiveBufferSize = 1 << 20;
            stream.Client.ReceiveTimeout = 64;
            string error;
            IPEndPoint local = (IPEndPoint)stream.Client.LocalEndPoint;
            int ret = hdhomerun_device_set_var(hd, string.Format("/tuner{0}/target", device.Tuner), string.Format("udp://{0}:{1}", local.Address, local.Port), out error);
            if (ret <= 0)
            {
                stream.Close();
                return ret;
            }
            device.Stream = stream;
            return 1;
        }

        /// <summary>
        /// The stream data that arrived since the last call, at most max_size bytes; empty when
        /// none came within 64 ms or the stream is not started.
        /// </summary>
        public static byte[] hdhomerun_device_stream_recv(hdhomerun_device_t* hd, int max_size)
        {
            DeviceHandle device = HandleTarget<DeviceHandle>(hd);
            MemoryStream data = new MemoryStream();
            if (device.Stream == null)
            {
                return data.ToArray();
            }
            try
            {
                IPEndPoint from = null;
                // Datagrams are read here on the calling thread, waiting up to 64 ms for the first
                // one. The library instead fills a buffer from its own receive thread and hands
                // back what has gathered there.
                do
                {
                    byte[] packet = device.Stream.Receive(ref from);
                    data.Write(packet, 0, packet.Length);
                }
                while (device.Stream.Available > 0 && data.Length < max_size);
            }
            catch (SocketException)
            {
            }
            return data.ToArray();
        }

        public static void hdhomerun_device_stream_stop(hdhomerun_device_t* hd)
        {
            DeviceHandle device = HandleTarget<DeviceHandle>(hd);
            if (device.Stream == null)
            {
                return;
            }
            string error;
            hdhomerun_device_set_var(hd, string.Format("/tuner{0}/target", device.Tuner), "none", out error);
            device.Stream.Close();
            device.Stream = null;
        }

        /* Sockets */

        public static hdhomerun_sock_t* hdhomerun_sock_create_udp()
        {
            return (hdhomerun_sock_t*)NewHandle(new UdpClient());
        }

        public static void hdhomerun_sock_destroy(hdhomerun_sock_t* sock)
        {
            HandleTarget<UdpClient>(sock).Close();
            FreeHandle(sock);
        }

        public static bool hdhomerun_sock_sendto(hdhomerun_sock_t* sock, uint remote_addr, ushort remote_port, byte[] data)
        {
            try
            {
                HandleTarget<UdpClient>(sock).Send(data, data.Length, new IPEndPoint(UintToIp(remote_addr), remote_port));
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /* Channel maps */

        private static void AddChannels(ChannelList list, int first, int last, uint base_frequency, uint spacing)
        {
            for (int channel = first; channel <= last; channel++)
            {
                list.Frequencies[(ushort)channel] = (uint)(base_frequency + (channel - first) * spacing);
            }
        }

        /// <summary>
        /// The North American VHF channels 2 to 13, shifted down by offset Hz, and the cable
        /// channels from 14 to last when last is not 0.
        /// </summary>
        private static void AddUsChannels(ChannelList list, uint offset, int last)
        {
            AddChannels(list, 2, 4, 57000000 - offset, 6000000);
            AddChannels(list, 5, 6, 79000000 - offset, 6000000);
            AddChannels(list, 7, 13, 177000000 - offset, 6000000);
            if (last != 0)
            {
                AddChannels(list, 14, 22, 123000000 - offset, 6000000);
                AddChannels(list, 23, 94, 219000000 - offset, 6000000);
                AddChannels(list, 95, 99, 93000000 - offset, 6000000);
                AddChannels(list, 100, last, 651000000 - offset, 6000000);
            }
        }

        /// <summary>
        /// The channel plans of the maps that the program names; null for any other map.
        /// </summary>
        public static hdhomerun_channel_list_t* hdhomerun_channel_list_create(string channelmap)
        {
            ChannelList list = new ChannelList();
            switch (channelmap)
            {
                case "us-bcast":
                    AddUsChannels(list, 0, 0);
                    AddChannels(list, 14, 36, 473000000, 6000000);
                    break;
                case "kr-bcast":
                    AddUsChannels(list, 0, 0);
                    AddChannels(list, 14, 69, 473000000, 6000000);
                    break;
                case "us-cable":
                case "kr-cable":
                    AddUsChannels(list, 0, 158);
                    break;
                case "us-irc":
                    AddUsChannels(list, 0, 158);
                    list.Frequencies[5] = 81000000;
                    list.Frequencies[6] = 87000000;
                    break;
                case "us-hrc":
                    AddUsChannels(list, 1250000, 158);
                    break;
                case "tw-cable":
                    AddUsChannels(list, 0, 125);
                    break;
                case "jp-bcast":
                    AddChannels(list, 13, 62, 473142857, 6000000);
                    break;
                case "eu-bcast":
                case "eu-cable":
                    AddChannels(list, 5, 12, 177500000, 7000000);
                    AddChannels(list, 21, 69, 474000000, 8000000);
                    break;
                case "au-bcast":
                case "au-cable":
                    AddChannels(list, 6, 12, 177500000, 7000000);
                    AddChannels(list, 27, 51, 522500000, 7000000);
                    break;
                case "tw-bcast":
                    AddChannels(list, 7, 13, 177000000, 6000000);
                    AddChannels(list, 14, 69, 473000000, 6000000);
                    break;
                default:
                    return null;
            }
            return (hdhomerun_channel_list_t*)NewHandle(list);
        }

        public static void hdhomerun_channel_list_destroy(hdhomerun_channel_list_t* channel_list)
        {
            FreeHandle(channel_list);
        }

        public static uint hdhomerun_channel_number_to_frequency(hdhomerun_channel_list_t* channel_list, ushort channel_number)
        {
            uint frequency;
            HandleTarget<ChannelList>(channel_list).Frequencies.TryGetValue(channel_number, out frequency);
            return frequency;
        }

        public static ushort hdhomerun_channel_list_last_channel(hdhomerun_channel_list_t* channel_list)
        {
            ushort last = 0;
            foreach (ushort channel in HandleTarget<ChannelList>(channel_list).Frequencies.Keys)
            {
                last = channel;
            }
            return last;
        }
    }
}
