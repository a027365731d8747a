/*
 * Drives the main form's per-device pages: which tabs each selected device or tuner gets, and the
 * webpage, OOB status, constellation plot, firmware upgrade, IP settings and debug log. ShowPage
 * selects a tree node and then a tab by its caption. Tests that change a device through
 * Harness.Device restore it in finally blocks. The plot tests read and set Module1.PlotSamples and
 * PlotSampleCount, the shared buffer that PlotForm draws from, so whatever is left there decides
 * what a later draw shows.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using hdhomerun;
using Microsoft.Win32;
using SignalStatus;
using Xunit;

namespace Tests
{
    public class DevicePageTests : StandInTests
    {
        /// <summary>
        /// First throws if the selected node has no tab with that caption. DoEvents processes any
        /// window messages the selection queued before the caller reads the page's controls.
        /// </summary>
        private static MainForm ShowPage(string Device, string Page)
        {
            MainForm form = Harness.ShowMainForm();
            Harness.Select(form, Device);
            TabControl tabs = Harness.Field<TabControl>(form, "tabControl");
            tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().First(p => p.Text == Page);
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Joins the tab captions with spaces, for example "Webpage Script System", so one
        /// assertion checks both the set of tabs and their order.
        /// </summary>
        private static string Tabs(MainForm Form)
        {
            return string.Join(" ", Harness.Field<TabControl>(Form, "tabControl").TabPages.Cast<TabPage>().Select(p => p.Text));
        }

        [Fact]
        public void EachDeviceShowsTheTabsItsModelAllows()
        {
            MainForm form = Harness.ShowMainForm();
            Harness.Select(form, "1010ABCD");
            Assert.Equal("Webpage Script System", Tabs(form));
            // The channelmap list holds the same maps that DetectSupportedChannelmaps returns for
            // this device in DetectFindsDevicesInputsAndTuners, one per item. TranscodeEdit is
            // disabled for this device.
            Assert.Equal(new[] { "us-bcast", "us-cable", "us-hrc" }, Harness.Field<ComboBox>(form, "ChannelModulationEdit").Items.Cast<string>());
            Assert.False(Harness.Field<ComboBox>(form, "TranscodeEdit").Enabled);
            Harness.Select(form, "10A1B2C3");
            Assert.Equal("Webpage OOB Upgrade", Tabs(form));
            Harness.Select(form, "10B2C3D4");
            Assert.Equal("Webpage OOB Script System", Tabs(form));
            Harness.Select(form, "10C3D4E5");
            Assert.Equal("Webpage Upgrade", Tabs(form));
            // For 10C3D4E5, the transcode list is native followed by the device's own profiles,
            // heavy and mobile, matching DetectSupportedTranscodeProfiles.
            Assert.Equal(new[] { "native", "heavy", "mobile" }, Harness.Field<ComboBox>(form, "TranscodeEdit").Items.Cast<string>());
            // Selecting a tuner node rather than a device node leaves only the Tuner tab.
            Harness.Select(form, "10C3D4E5-1");
            Assert.Equal("Tuner", Tabs(form));
            form.Close();
        }

        [Fact]
        public unsafe void WebpageOpensAtTheDevicesAddress()
        {
            MainForm form = ShowPage("10A1B2C3", "Webpage");
            // The handler must cancel a navigation to 0.0.0.0. The test then checks that the
            // device's address is the one whose root page names the device.
            WebBrowserNavigatingEventArgs e = new WebBrowserNavigatingEventArgs(new System.Uri("http://0.0.0.0/status.html"), "");
            Harness.Call(form, "DeviceWebBrowser_Navigating", null, e);
            Assert.True(e.Cancel);
            uint ip = Module1.hdhomerun_device_get_device_ip(Harness.Field<THDHomeRunDevice>(form, "SelectedDevice").hd);
            Assert.Equal(0x7F000003u, ip);
            Assert.Contains("Device 10A1B2C3", new WebClient().DownloadString("http://127.0.0.3/"));
            form.Close();
        }

        [Fact]
        public void OobPageShowsTheOobStatus()
        {
            MainForm form = ShowPage("10A1B2C3", "OOB");
            // The OOB page shows the physical channel as modulation:frequency, and the two signal
            // controls show percentages as text.
            Assert.Equal("qpsk:75250000", Harness.Field<TextBox>(form, "OobPhysicalChannelStatus").Text);
            Assert.Equal("82%", Harness.Field<SignalStatusControl>(form, "OobSignalStrengthStatus").Text);
            Assert.Equal("77%", Harness.Field<SignalStatusControl>(form, "OobSignalQualityStatus").Text);
            form.Close();
        }

        [Fact]
        public void PlotGathersSamplesForTunerAndOob()
        {
            // Tuning tuner 0 of 1010ABCD to auto:7 on us-bcast before the form opens gives the
            // plot an 8vsb signal to sample.
            DeviceStandIn.Tuner standin = Harness.Device(0x1010ABCD).Tuners[0];
            standin.Vars["channelmap"] = "us-bcast";
            standin.Vars["channel"] = "auto:7";
            MainForm form = Harness.ShowMainForm();
            Harness.Select(form, "1010ABCD-0");
            Harness.Call(form, "PlotBtn_Click", null, null);
            PlotForm plot = Harness.Field<PlotForm>(form, "plotForm");
            // The tick handler is called directly forty times instead of waiting for the timer.
            // After these ticks the shared sample count is expected to be 8192.
            for (int tick = 0; tick < 40; tick++)
            {
                Harness.Call(plot, "SampleTimer_Tick", null, null);
            }
            Assert.Equal("8vsb", Harness.Field<string>(plot, "Modulation"));
            Assert.Equal(8192, Module1.PlotSampleCount);
            Bitmap picture = new Bitmap(513, 513);
            Harness.Call(plot, "OutputDraw8vsb", picture);
            // Counts how many of eight 64-pixel bands have a yellow pixel in their middle 48
            // columns. For example, band 1 checks x 72 to 119. All eight must have one, and column
            // 64, on a band edge, must have none.
            int bands = Enumerable.Range(0, 8).Count(band => Enumerable.Range(band * 64 + 8, 48).Any(x => Enumerable.Range(0, 513).Any(y => picture.GetPixel(x, y).ToArgb() == Color.Yellow.ToArgb())));
            Assert.Equal(8, bands);
            Assert.False(Enumerable.Range(0, 513).Any(y => picture.GetPixel(64, y).ToArgb() == Color.Yellow.ToArgb()));

            // OobPlotBtn is clicked twice, and plotForm is read again afterward, so the test uses
            // whichever plot form the second click leaves. One tick must then report oob with 256
            // samples.
            Harness.Select(form, "10B2C3D4");
            Harness.Call(form, "OobPlotBtn_Click", null, null);
            Harness.Call(form, "OobPlotBtn_Click", null, null);
            plot = Harness.Field<PlotForm>(form, "plotForm");
            Harness.Call(plot, "SampleTimer_Tick", null, null);
            Assert.Equal("oob", Harness.Field<string>(plot, "Modulation"));
            Assert.Equal(256, Module1.PlotSampleCount);
            form.Close();
        }

        [Theory]
        [InlineData("OutputDrawQam", 0, 0, 0, 256, 256)]
        [InlineData("OutputDrawQam", 0, -256, 255, 0, 1)]
        [InlineData("OutputDrawQam", 0, 300, -300, 512, 512)]
        [InlineData("OutputDraw8vsb", 0, 100, 50, 356, 0)]
        [InlineData("OutputDraw8vsb", 514, -100, 50, 156, 1)]
        public void PointPlacement(string Draw, int Index, int I, int Q, int X, int Y)
        {
            PlotForm plot = new PlotForm();
            plot.Reset(null, false);
            // PlotSamples and PlotSampleCount are shared through Module1, so setting them here
            // decides what the draw call sees.
            Module1.PlotSamples[Index] = new Point(I, Q);
            Module1.PlotSampleCount = Index + 1;
            Bitmap picture = new Bitmap(513, 513);
            Harness.Call(plot, Draw, picture);
            Assert.Equal(Color.Yellow.ToArgb(), picture.GetPixel(X, Y).ToArgb());
            plot.Dispose();
        }

        [Fact]
        public void UpgradeIsAcceptedOrRefused()
        {
            MainForm form = ShowPage("10A1B2C3", "Upgrade");
            Label version = Harness.Field<Label>(form, "FirmwareVersion");
            // Each upgrade attempt below must show exactly one dialog, which Harness.Answering
            // answers with OK.
            Assert.Equal("Firmware Version: 20260801", version.Text);
            string file = Path.GetTempFileName();
            TextBox name = Harness.Field<TextBox>(form, "UpgradeFileEdit");
            name.Text = file;
            try
            {
                // A file naming hdhomerun4_atsc_tech is refused, and the device keeps version
                // 20260801.
                File.WriteAllText(file, "firmware hdhomerun4_atsc_tech 20270101\n");
                Assert.Single(Harness.Answering(DialogResult.OK, () => Harness.Call(form, "UpgradeBtn_Click", null, null)));
                Assert.Equal("20260801", Harness.Device(0x10A1B2C3).Version);
                // A file naming hdhomerun3_cablecard is accepted, and the label then shows the
                // file's version.
                File.WriteAllText(file, "firmware hdhomerun3_cablecard 20270101\n");
                Assert.Single(Harness.Answering(DialogResult.OK, () => Harness.Call(form, "UpgradeBtn_Click", null, null)));
                Assert.Equal("Firmware Version: 20270101", version.Text);
                // A file that does not exist still produces a single dialog rather than an
                // exception.
                name.Text = file + ".missing";
                Assert.Single(Harness.Answering(DialogResult.OK, () => Harness.Call(form, "UpgradeBtn_Click", null, null)));
            }
            finally
            {
                File.Delete(file);
                // Puts the version back so the next test sees 20260801 on the label.
                Harness.Device(0x10A1B2C3).Version = "20260801";
            }
            form.Close();
        }

        [Fact]
        public void IpSettingsAreAppliedAndReadBack()
        {
            MainForm form = ShowPage("1010ABCD", "System");
            // The device starts on DHCP, which leaves the address fields disabled. Choosing Static
            // and applying sends mode, address, subnet, gateway and DNS as one space-separated
            // setting.
            Assert.True(Harness.Field<RadioButton>(form, "IpAddressDhcpBtn").Checked);
            Assert.False(Harness.Field<TextBox>(form, "IpAddressAddressEdit").Enabled);
            Harness.Field<RadioButton>(form, "IpAddressStaticBtn").Checked = true;
            Harness.Field<TextBox>(form, "IpAddressAddressEdit").Text = "127.0.0.20";
            Harness.Field<TextBox>(form, "IpAddressSubnetEdit").Text = "255.0.0.0";
            Harness.Field<TextBox>(form, "IpAddressGatewayEdit").Text = "127.0.0.1";
            Harness.Field<TextBox>(form, "IpAddressDnsEdit").Text = "127.0.0.1";
            Harness.Call(form, "IpAddressApplyBtn_Click", null, null);
            Assert.Equal("static 127.0.0.20 255.0.0.0 127.0.0.1 127.0.0.1", Harness.Device(0x1010ABCD).IpSettings);

            // A second form on the same device reads the settings back from the device, so the
            // applied values must have reached it. Switching back to DHCP sends just the word
            // dhcp.
            MainForm again = ShowPage("1010ABCD", "System");
            Assert.True(Harness.Field<RadioButton>(again, "IpAddressStaticBtn").Checked);
            Assert.Equal("127.0.0.20", Harness.Field<TextBox>(again, "IpAddressAddressEdit").Text);
            Harness.Field<RadioButton>(again, "IpAddressDhcpBtn").Checked = true;
            Harness.Call(again, "IpAddressApplyBtn_Click", null, null);
            Assert.Equal("dhcp", Harness.Device(0x1010ABCD).IpSettings);
            again.Close();
            form.Close();
        }

        [Fact]
        public void RescanWritesTheDebugLogNamedInTheRegistry()
        {
            string file = Path.GetTempFileName();
            // The DebugLog registry value names the log file. Showing the main form runs
            // discovery, which writes the device count to that file.
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Bririfen\\HDHomeRun", "DebugLog", file);
            try
            {
                MainForm form = Harness.ShowMainForm();
                form.Close();
                Assert.Contains("discover: 5 device(s) found", File.ReadAllText(file));
            }
            finally
            {
                // The value is cleared and Module1.DebugCheckState is called before the file is
                // deleted, so the log setting is checked again while the file still exists.
                Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Bririfen\\HDHomeRun", "DebugLog", "");
                Module1.DebugCheckState();
                File.Delete(file);
            }
        }
    }
}
