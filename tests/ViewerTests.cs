using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using hdhomerun;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class ViewerTests : StandInTests
    {
        /// <summary>
        /// A player that writes its process id and arguments to its name + ".txt" and waits.
        /// </summary>
        private static void RecordingPlayer(string Path)
        {
            // $$ is the shell's process id, and exec makes sleep take over that same id. The id
            // written to the .txt file therefore stays alive until the viewer ends it, which is
            // what the later /proc checks rely on.
            File.WriteAllText(Path, "#!/bin/sh\necho $$ $@ > $0.txt\nexec sleep 60\n");
            // The script is made executable, and this waits until that is done, before it is
            // registered.
            Process.Start("chmod", "+x " + Path).WaitForExit();
        }

        private static int Receive(UdpClient Listener)
        {
            int bytes = 0;
            // Each Receive blocks for at most 3 s, so five datagrams must arrive, or a timeout
            // exception fails the test.
            Listener.Client.ReceiveTimeout = 3000;
            IPEndPoint from = null;
            for (int i = 0; i < 5; i++)
            {
                bytes += Listener.Receive(ref from).Length;
            }
            return bytes;
        }

        [Fact]
        public void ViewingSendsTheChosenProgramToThePlayerPort()
        {
            string player = Path.GetTempFileName();
            RecordingPlayer(player);
            // The registry key's default value points the viewer at the fake player; the finally
            // block removes the key again.
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\VideoLAN\\VLC", "", player);
            DeviceStandIn.Tuner standin = Harness.Device(0x1010ABCD).Tuners[0];
            standin.Vars["channelmap"] = "us-bcast";
            standin.Vars["channel"] = "auto:7";
            THDHomeRunDeviceList list = new THDHomeRunDeviceList();
            list.Detect();
            TViewerManager manager = new TViewerManager("test");
            try
            {
                using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 5000)))
                {
                    TViewerTuneRequest request = new TViewerTuneRequest();
                    request.Tuner = list.TunerFind("1010ABCD-0");
                    request.Input = request.Tuner.Input;
                    request.ProgramNumber = 3;
                    // Program 3 is tuned, the tuner is locked, its target is a loopback UDP
                    // address, and datagrams reach the listener on port 5000.
                    Assert.True(manager.Start(request));
                    Assert.True(Receive(listener) > 0);
                    Assert.Equal("3", standin.Vars["program"]);
                    Assert.NotNull(standin.LockKey);
                    Assert.StartsWith("udp://127.0.0.1:", standin.Vars["target"]);

                    request.ProgramNumber = 1;
                    Assert.True(manager.Start(request));
                    // A second Start with program 1 changes the device asynchronously, hence the
                    // wait before more data is read.
                    Assert.True(Harness.WaitFor(() => standin.Vars["program"] == "1"));
                    Assert.True(Receive(listener) > 0);
                }
            }
            finally
            {
                manager.Destroy();
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\VideoLAN");
            }
            // Destroy resets the target to "none" and ends the player, whose recorded process id
            // is gone from /proc.
            Assert.Equal("none", standin.Vars["target"]);
            Assert.False(Directory.Exists("/proc/" + File.ReadAllText(player + ".txt").Split(' ')[0]));
            File.Delete(player);
            File.Delete(player + ".txt");
        }

        [Fact]
        public void SelectTunerTakesAFreeTunerOrAsks()
        {
            THDHomeRunDeviceList list = new THDHomeRunDeviceList();
            list.Detect();
            TViewerManager manager = new TViewerManager("test");
            TViewerTuneRequest request = new TViewerTuneRequest();
            request.Input = list.InputFind("10A1B2C3");
            // Tuner 1 is picked. The finally block puts back tuner 0 locked by "other" and the
            // rest unlocked, the state this assertion expects.
            Assert.True((bool)Harness.Call(manager, "SelectTuner", request));
            Assert.Equal(1u, request.Tuner.TunerIndex);

            DeviceStandIn.Device device = Harness.Device(0x10A1B2C3);
            foreach (DeviceStandIn.Tuner tuner in device.Tuners)
            {
                tuner.LockKey = "other";
                tuner.LockOwner = "127.0.0.9";
            }
            try
            {
                // The tuner is cleared before each call, so each one starts from the input alone,
                // as the first call did.
                request.Tuner = null;
                Assert.Single(Harness.Answering(DialogResult.No, () => Assert.False((bool)Harness.Call(manager, "SelectTuner", request))));
                Assert.Equal("other", device.Tuners[0].LockKey);
                request.Tuner = null;
                Harness.Answering(DialogResult.Yes, () => Assert.True((bool)Harness.Call(manager, "SelectTuner", request)));
                Assert.Equal(0u, request.Tuner.TunerIndex);
                Assert.NotEqual("other", device.Tuners[0].LockKey);
            }
            finally
            {
                foreach (DeviceStandIn.Tuner tuner in device.Tuners)
                {
                    tuner.LockKey = null;
                }
                device.Tuners[0].LockKey = "other";
            }
        }

        [Fact]
        public void ViewButtonStartsWmpWithTheTranscodeProfileAndClosingEndsIt()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wmp-test");
            Directory.CreateDirectory(folder);
            string player = Path.Combine(folder, "wmplayer.exe");
            RecordingPlayer(player);
            // The MediaPlayer installation directory is pointed at a temp folder that holds a fake
            // wmplayer.exe.
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\MediaPlayer", "Installation Directory", folder);
            DeviceStandIn.Tuner standin = Harness.Device(0x10C3D4E5).Tuners[1];
            standin.Vars["channelmap"] = "us-bcast";
            standin.Vars["channel"] = "auto:7";
            try
            {
                MainForm form = Harness.ShowMainForm();
                Harness.Select(form, "10C3D4E5-1");
                Harness.Refresh(form);
                Harness.Field<ComboBox>(form, "TranscodeEdit").SelectedItem = "heavy";
                Harness.Field<ComboBox>(form, "ProgramList").SelectedIndex = 0;
                Harness.Call(form, "ViewBtn_Click", null, null);
                // The player starts asynchronously, so this waits for both its record file and the
                // transcode setting.
                Assert.True(Harness.WaitFor(() => File.Exists(player + ".txt") && standin.Vars["transcode"] == "heavy"));
                string[] started = File.ReadAllText(player + ".txt").Trim().Split(' ');
                // The first argument after the process id is the tuner's URL; the "heavy" profile
                // and program 3 (the first entry in this device's list) are applied on the device.
                Assert.Equal("hdhomerun://10C3D4E5-1/current", started[1]);
                Assert.Equal("heavy", standin.Vars["transcode"]);
                Assert.Equal("3", standin.Vars["program"]);
                form.Close();
                // Closing the form ends the player process.
                Assert.False(Directory.Exists("/proc/" + started[0]));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Microsoft\\MediaPlayer");
                Directory.Delete(folder, true);
                // The lock is cleared so later tests find this tuner free.
                standin.LockKey = null;
            }
        }
    }
}
