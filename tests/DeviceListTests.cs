/*
 * Covers device discovery and the device tree: what the main form's tree shows and selects as
 * devices answer, stop answering and return, and how THDHomeRunDeviceList detects devices and
 * finds devices, inputs and tuners. It also covers devices known only from the registry. Tests
 * that switch a device off through Harness.Device(...).Running turn it back on in a finally block,
 * so the next test finds it running. The two theories check ID and model rules on fresh objects
 * without running detection.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using hdhomerun;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class DeviceListTests : StandInTests
    {
        [Fact]
        public void StartShowsTheWindowWithAnEmptyTreeWhenNothingAnswers()
        {
            Environment.SetEnvironmentVariable("HDHOMERUN_DISCOVER_ADDRESS", "127.0.0.250");
            try
            {
                MainForm form = Harness.ShowMainForm();
                Assert.True(form.Visible);
                Assert.Empty(Harness.Field<TreeView>(form, "DeviceTreeView").Nodes);
                // A rescan with no devices must leave the tree empty rather than fail.
                Harness.Call(form, "RescanBtn_Click", null, null);
                Assert.Empty(Harness.Field<TreeView>(form, "DeviceTreeView").Nodes);
                form.Close();
            }
            finally
            {
                Environment.SetEnvironmentVariable("HDHOMERUN_DISCOVER_ADDRESS", "127.0.0.1");
            }
        }

        [Fact]
        public void StartSelectsTheFirstTunerAndRescanFollowsDevicesComingAndGoing()
        {
            MainForm form = Harness.ShowMainForm();
            TreeView tree = Harness.Field<TreeView>(form, "DeviceTreeView");
            // The root nodes are one per device ID, in ascending text order: '1' sorts before 'A',
            // so 1010ABCD comes first.
            Assert.Equal(new[] { "1010ABCD", "10A1B2C3", "10B2C3D4", "10C3D4E5", "10D4E5F6" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(new[] { "Tuner0", "Tuner1", "Tuner2" }, tree.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text));
            // On start, the first tuner of the first device is selected, and the Tuner tab is
            // shown. A tuner node's Name joins the device ID and tuner index, as in 1010ABCD-0.
            Assert.Equal("1010ABCD-0", tree.SelectedNode.Name);
            Assert.Equal("Tuner", Harness.Field<TabControl>(form, "tabControl").SelectedTab.Text);

            // Stopping 10A1B2C3 makes the next rescan drop its node. The finally block turns it
            // back on even if the assertion fails.
            Harness.Device(0x10A1B2C3).Running = false;
            try
            {
                Harness.Call(form, "RescanBtn_Click", null, null);
                Assert.Null(tree.Nodes["10A1B2C3"]);
            }
            finally
            {
                Harness.Device(0x10A1B2C3).Running = true;
            }
            // Once the device answers again, a rescan restores its node. The selection stays on
            // 1010ABCD-0 through both rescans.
            Harness.Call(form, "RescanBtn_Click", null, null);
            Assert.NotNull(tree.Nodes["10A1B2C3"]);
            Assert.Equal("1010ABCD-0", tree.SelectedNode.Name);
            form.Close();
        }

        [Fact]
        public void DetectFindsDevicesInputsAndTuners()
        {
            THDHomeRunDeviceList list = new THDHomeRunDeviceList();
            list.Detect();
            // DeviceFind accepts a tuner name such as 1010ABCD-1 and returns the device behind it.
            // Discovered is true because that device answered detection.
            THDHomeRunDevice device = list.DeviceFind("1010ABCD-1");
            Assert.True(device.Discovered);
            Assert.Equal("hdhomerun4_atsc_tech", device.GetFirmwareModel());
            Assert.Equal("us-bcast us-cable us-hrc", device.DetectSupportedChannelmaps());
            Assert.Equal("heavy mobile", list.DeviceFind("10C3D4E5").DetectSupportedTranscodeProfiles());
            // 0x101xxxxx has one input per tuner; 0x10Axxxxx one input for all.
            Assert.Equal("1010ABCD-1", list.InputFind("1010ABCD-1").Name);
            // 10A1B2C3 has one input carrying three tuners, so InputFind finds it by device ID
            // alone. Index 7 is beyond those three tuners, so TunerFind returns null for it.
            Assert.Equal(3u, list.InputFind("10A1B2C3").TunerCount);
            Assert.Equal(1u, list.TunerFind("10A1B2C3-1").TunerIndex);
            Assert.Null(list.TunerFind("10A1B2C3-7"));
            Assert.Equal("1010ABCD-0", list.TunerFirst().Name);
            // The IterateComplete calls come after the lookups. The test only needs them to return
            // without throwing.
            list.DeviceFind("1010ABCD").TunerIterateComplete();
            list.DeviceIterateComplete();
        }

        [Fact]
        public void RegistryAndDirectShowTunersKeepADeviceThatDoesNotAnswer()
        {
            // Writes a registry entry for tuner 10FFFFF0-0 and a BDA tuner filter whose
            // FriendlyName carries 10FFFFF1-1. Detect must pick up both, even though 10FFFFF0 is
            // asserted to be undiscovered.
            const string key = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Bririfen\\HDHomeRun\\Tuners\\10FFFFF0-0";
            const string filters = "SOFTWARE\\Classes\\CLSID\\" + DirectShow.KSCATEGORY_BDA_NETWORK_TUNER + "\\Instance";
            Registry.SetValue(key, "Model", "hdhomerun3_dvbt");
            Registry.SetValue("HKEY_LOCAL_MACHINE\\" + filters + "\\{1}", "FriendlyName", "Tuner 10FFFFF1-1 DRI");
            try
            {
                THDHomeRunDeviceList list = new THDHomeRunDeviceList();
                list.Detect();
                THDHomeRunDevice device = list.DeviceFind("10FFFFF0");
                Assert.False(device.Discovered);
                // Because 10FFFFF0 did not answer, its model comes from the registry value. Its
                // channelmaps come from the guess, which gives hdhomerun3_dvbt the same set that
                // GuessRules expects for hdhomerun4_dvbt.
                Assert.Equal("hdhomerun3_dvbt", device.GetFirmwareModel());
                Assert.Equal("au-bcast eu-bcast tw-bcast", device.GuessSupportedChannelmaps());
                Assert.True(list.TunerFind("10FFFFF0-0").RegRegistered);
                Assert.True(list.TunerFind("10FFFFF1-1").DRIBDARegistered);
                // After DetectRegistry, 10FFFFF0 is still listed from its registry entry. 10FFFFF1
                // is not, because it was known only from the filter name.
                list.DetectRegistry();
                Assert.NotNull(list.DeviceFind("10FFFFF0"));
                Assert.Null(list.DeviceFind("10FFFFF1"));
            }
            finally
            {
                // Removes both keys written above, so later detections in other tests see neither
                // device.
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Bririfen\\HDHomeRun\\Tuners\\10FFFFF0-0");
                Registry.LocalMachine.DeleteSubKeyTree(filters);
            }
        }

        [Fact]
        public void CleanupDropsADeviceThatStoppedAnswering()
        {
            THDHomeRunDeviceList list = new THDHomeRunDeviceList();
            list.Detect();
            // The first Detect found 10D4E5F6. Once it stops answering, a second Detect on the
            // same list drops it and keeps 10C3D4E5, which still answers.
            Harness.Device(0x10D4E5F6).Running = false;
            try
            {
                list.Detect();
                Assert.Null(list.DeviceFind("10D4E5F6"));
                Assert.NotNull(list.DeviceFind("10C3D4E5"));
            }
            finally
            {
                Harness.Device(0x10D4E5F6).Running = true;
            }
        }

        /// <summary>
        /// Each row fixes the two flags for one ID. For example, 0x10000000 and 0x10100000 have
        /// multiple inputs and are Legacy, while 0x10A00000 is neither.
        /// </summary>
        [Theory]
        [InlineData(0x10000000u, true, true)]
        [InlineData(0x10020000u, false, true)]
        [InlineData(0x10060000u, false, false)]
        [InlineData(0x10100000u, true, true)]
        [InlineData(0x12100000u, true, true)]
        [InlineData(0x12000000u, false, true)]
        [InlineData(0x12030000u, false, false)]
        [InlineData(0x10A00000u, false, false)]
        public void IdRules(uint DeviceID, bool MultipleInputs, bool Legacy)
        {
            THDHomeRunDeviceList list = new THDHomeRunDeviceList();
            // DetectMultipleInputs is reached by name through Harness.Call with the ID alone, so
            // no device has to answer.
            Assert.Equal(MultipleInputs, (bool)Harness.Call(list, "DetectMultipleInputs", DeviceID));
            Assert.Equal(Legacy, new THDHomeRunDevice(DeviceID).Legacy);
        }

        /// <summary>
        /// Each row maps a model to the channelmaps and transcode profiles the guesses return, as
        /// space-separated text. An unknown model gives empty strings for both.
        /// </summary>
        [Theory]
        [InlineData("hdhomerun3_cablecard", "kr-cable us-cable us-hrc us-irc", "")]
        [InlineData("hdhomerun4_dvbt", "au-bcast eu-bcast tw-bcast", "")]
        [InlineData("hdhomerun5_dvbt", "au-bcast au-cable eu-bcast eu-cable tw-bcast tw-cable", "")]
        [InlineData("hdhomerun3_dvbc", "au-cable eu-cable tw-cable", "")]
        [InlineData("hdhomerun3_isdbt", "jp-bcast us-bcast", "")]
        [InlineData("hdhomeruntc_atsc", "kr-bcast kr-cable us-bcast us-cable us-hrc us-irc", "heavy mobile")]
        [InlineData("other", "", "")]
        public void GuessRules(string Model, string Channelmaps, string Profiles)
        {
            THDHomeRunDevice device = new THDHomeRunDevice(0x10FFFFF2);
            // Setting CachedModel first lets both guesses run on that model for an ID that is
            // never detected.
            Harness.SetField(device, "CachedModel", Model);
            Assert.Equal(Channelmaps, device.GuessSupportedChannelmaps());
            Assert.Equal(Profiles, device.GuessSupportedTranscodeProfiles());
        }
    }
}
