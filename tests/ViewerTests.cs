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
        private static int Receive(UdpClient Listener)
        {
            int bytes = 0;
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
            // The player here only records its process id and waits.
            string player = Path.GetTempFileName();
            File.WriteAllText(player, "#!/bin/sh\necho $$ > $0.pid\nexec sleep 60\n");
            Process.Start("chmod", "+x " + player).WaitForExit();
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
                    Assert.True(manager.Start(request));
                    Assert.True(Receive(listener) > 0);
                    Assert.Equal("3", standin.Vars["program"]);
                    Assert.NotNull(standin.LockKey);
                    Assert.StartsWith("udp://127.0.0.1:", standin.Vars["target"]);

                    request.ProgramNumber = 1;
                    Assert.True(manager.Start(request));
                    Thread.Sleep(500);
                    Assert.Equal("1", standin.Vars["program"]);
                    Assert.True(Receive(listener) > 0);
                }
            }
            finally
            {
                manager.Destroy();
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\VideoLAN");
            }
            Assert.Equal("none", standin.Vars["target"]);
            Assert.False(Directory.Exists("/proc/" + File.ReadAllText(player + ".pid").Trim()));
            File.Delete(player);
            File.Delete(player + ".pid");
        }

        [Fact]
        public void SelectTunerTakesAFreeTunerOrAsks()
        {
            THDHomeRunDeviceList list = new THDHomeRunDeviceList();
            list.Detect();
            TViewerManager manager = new TViewerManager("test");
            TViewerTuneRequest request = new TViewerTuneRequest();
            request.Input = list.InputFind("10A1B2C3");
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
        public void WmpIsGivenTheTunersUrl()
        {
            TViewerTuneRequest request = new TViewerTuneRequest();
            request.Tuner = new THDHomeRunDevice(0x10A1B2C3).AddInput(false, 0).AddTuner(2);
            TViewerWMP viewer = new TViewerWMP("test");
            Assert.Equal(" hdhomerun://10A1B2C3-2/current", Harness.Call(viewer, "ViewerThreadGetCommandLine", request));
            viewer.Destroy();
        }
    }
}
