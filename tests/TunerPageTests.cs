using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using hdhomerun;
using SignalStatus;
using Xunit;

namespace Tests
{
    public class TunerPageTests : StandInTests
    {
        private static MainForm ShowTuner(string Tuner, string Channelmap, string Channel)
        {
            // A name such as "1010ABCD-1" gives the device id from its first eight hex digits and
            // the tuner index from the single digit at position 9.
            DeviceStandIn.Tuner tuner = Harness.Device(System.Convert.ToUInt32(Tuner.Substring(0, 8), 16)).Tuners[Tuner[9] - '0'];
            tuner.Vars["channelmap"] = Channelmap;
            tuner.Vars["channel"] = Channel;
            // The program is reset to 0 so a program chosen by an earlier test on this shared
            // tuner does not carry over.
            tuner.Vars["program"] = "0";
            MainForm form = Harness.ShowMainForm();
            Harness.Select(form, Tuner);
            Harness.Refresh(form);
            return form;
        }

        [Fact]
        public void StatusRefreshShowsSignalAndPrograms()
        {
            MainForm form = ShowTuner("1010ABCD-1", "us-bcast", "auto:7");
            Assert.Equal("auto:7", Harness.Field<TextBox>(form, "PhysicalChannelStatus").Text);
            SignalStatusControl strength = Harness.Field<SignalStatusControl>(form, "SignalStrengthStatus");
            Assert.Equal("85%", strength.Text);
            // The expected bar colour is opaque 0,192,0, the same green that PlpLineRules expects
            // for a locked PLP.
            Assert.Equal(Color.FromArgb(255, 0, 192, 0).ToArgb(), strength.BarColor.ToArgb());
            Assert.Equal("90%", Harness.Field<SignalStatusControl>(form, "SignalQualityStatus").Text);
            Assert.Equal("19.393 Mbps", Harness.Field<TextBox>(form, "NetworkRateStatus").Text);
            Assert.Equal("none", Harness.Field<TextBox>(form, "NetworkTargetStatus").Text);
            // With the us-bcast map the channel number box tops out at 36.
            Assert.Equal(36m, Harness.Field<NumericUpDown>(form, "ChannelNumberEdit").Maximum);
            ComboBox programs = Harness.Field<ComboBox>(form, "ProgramList");
            // Entries read "program: virtual channel name" and are ordered by program number.
            Assert.Equal(new[] { "1: 5.3 WABC-W", "2: 5.2 WABC-SD", "3: 5.1 WABC" }, programs.Items.Cast<string>());

            // A program changed on the device shows up in the list after a refresh, and picking a
            // list entry writes the program back to the tuner.
            Harness.Device(0x1010ABCD).Tuners[1].Vars["program"] = "2";
            Harness.Refresh(form);
            Assert.Equal("2: 5.2 WABC-SD", programs.Text);

            programs.SelectedIndex = 2;
            Assert.Equal("3", Harness.Device(0x1010ABCD).Tuners[1].Vars["program"]);

            Harness.Device(0x1010ABCD).Tuners[1].Vars["channel"] = "auto:8";
            Harness.Refresh(form);
            Assert.Equal("0%", strength.Text);
            Assert.Empty(programs.Items);
            form.Close();
        }

        [Fact]
        public void TuningByNumberMovesPastChannelsTheMapLacks()
        {
            // Trace on eu-bcast: stepping from 12 up to 13 lands on 21, and from 21 down to 20
            // lands on 12. Numbers the map lacks are skipped in the direction of the change, and
            // each landing is tuned on the device.
            MainForm form = ShowTuner("10D4E5F6-0", "eu-bcast", "auto:12");
            NumericUpDown number = Harness.Field<NumericUpDown>(form, "ChannelNumberEdit");
            Assert.Equal(12m, number.Value);
            number.Value = 13;
            Assert.Equal(21m, number.Value);
            Assert.Equal("auto:21", Harness.Device(0x10D4E5F6).Tuners[0].Vars["channel"]);
            number.Value = 20;
            Assert.Equal(12m, number.Value);
            Assert.Equal("auto:12", Harness.Device(0x10D4E5F6).Tuners[0].Vars["channel"]);

            // Clearing the modulation selection must not throw before the form closes.
            Harness.Field<ComboBox>(form, "ChannelModulationEdit").SelectedIndex = -1;
            form.Close();
        }

        [Fact]
        public void ScanStopsOnTheNextChannelWithSignal()
        {
            MainForm form = ShowTuner("1010ABCD-0", "us-bcast", "auto:3");
            // The scan is driven by calling the timer handler directly until ScanStep returns to
            // 0, capped at 20 ticks. Scanning up from 3 stops on 7.
            Harness.Call(form, "ScanUpBtn_Click", null, null);
            for (int tick = 0; tick < 20 && Harness.Field<int>(form, "ScanStep") != 0; tick++)
            {
                Harness.Call(form, "StatusTimer_Tick", null, null);
            }
            Assert.Equal(7m, Harness.Field<NumericUpDown>(form, "ChannelNumberEdit").Value);
            Assert.Equal("auto:7", Harness.Field<TextBox>(form, "PhysicalChannelStatus").Text);

            Harness.Device(0x1010ABCD).Tuners[0].Vars["channel"] = "auto:20";
            Harness.Refresh(form);
            // Scanning down from 20, with a cap of 30 ticks, stops on auto:9.
            Harness.Call(form, "ScanDownBtn_Click", null, null);
            for (int tick = 0; tick < 30 && Harness.Field<int>(form, "ScanStep") != 0; tick++)
            {
                Harness.Call(form, "StatusTimer_Tick", null, null);
            }
            Assert.Equal("auto:9", Harness.Device(0x1010ABCD).Tuners[0].Vars["channel"]);
            form.Close();
        }

        [Fact]
        public void PlpsShowStatusAndSelection()
        {
            MainForm form = ShowTuner("10D4E5F6-1", "eu-bcast", "auto:21");
            Assert.Equal("PLP0 qam256", Harness.Field<TextBox>(form, "Plp0Status").Text);
            Assert.Equal("PLP2 no-lock", Harness.Field<TextBox>(form, "Plp2Status").Text);
            // Only the PLPs the device reports are shown; the Plp3 box stays hidden.
            Assert.False(Harness.Field<TextBox>(form, "Plp3Status").Visible);
            CheckedListBox plps = Harness.Field<CheckedListBox>(form, "PlpsListBox");
            Assert.Equal(new[] { "0", "1", "2" }, plps.Items.Cast<string>());
            Assert.True(plps.GetItemChecked(0));
            // Checking a second PLP writes the checked numbers to the tuner's plp variable, joined
            // by spaces.
            plps.SetItemChecked(1, true);
            Assert.Equal("0 1", Harness.Device(0x10D4E5F6).Tuners[1].Vars["plp"]);
            form.Close();
        }

        [Fact]
        public void ADeviceThatStopsAnsweringEndsInACommunicationError()
        {
            MainForm form = ShowTuner("10C3D4E5-0", "us-bcast", "auto:7");
            // The device stops answering, so exactly one error dialog comes up, it is
            // acknowledged, and the device's node leaves the tree. The finally block brings the
            // device back for later tests.
            Harness.Device(0x10C3D4E5).Running = false;
            try
            {
                Assert.Single(Harness.Answering(DialogResult.OK, () => Harness.Refresh(form)));
                Assert.Null(Harness.Field<TreeView>(form, "DeviceTreeView").Nodes["10C3D4E5"]);
            }
            finally
            {
                Harness.Device(0x10C3D4E5).Running = true;
            }
            form.Close();
        }

        /// <summary>
        /// UpdateStatusPlp(box 1, line). Traces: the PLP number in the text comes from the line,
        /// not the box; lock=1 gives green and shows the modulation, or "lock" when none is given;
        /// lock=0 gives red and "no-lock"; a line with no "N:" prefix gives empty text but still
        /// green; an empty line gives empty text in the default colour.
        /// </summary>
        [Theory]
        [InlineData("2: lock=1 mod=qpsk", "PLP2 qpsk", 0xFF00C000u)]
        [InlineData("2: lock=0", "PLP2 no-lock", 0xFFFF0000u)]
        [InlineData("3: lock=1", "PLP3 lock", 0xFF00C000u)]
        [InlineData("lock=1 mod=qpsk", "", 0xFF00C000u)]
        [InlineData("", "", 0u)]
        public void PlpLineRules(string Line, string Text, uint Colour)
        {
            MainForm form = new MainForm();
            Harness.Call(form, "UpdateStatusPlp", 1u, Line);
            TextBox box = Harness.Field<TextBox>(form, "Plp1Status");
            Assert.Equal(Text, box.Text);
            // A colour of 0 in the data stands for the default control colour.
            Assert.Equal(Colour == 0 ? SystemColors.Control.ToArgb() : (int)Colour, box.BackColor.ToArgb());
        }

        /// <summary>
        /// Entries are inserted in program-number order, and a repeated number replaces its entry
        /// instead of adding one (5, 5, 3 gives "3 5").
        /// </summary>
        [Theory]
        [InlineData(new ushort[] { 5, 3, 4 }, "3 4 5")]
        [InlineData(new ushort[] { 3, 5, 7 }, "3 5 7")]
        [InlineData(new ushort[] { 5, 5, 3 }, "3 5")]
        public void ProgramListStaysSortedByNumber(ushort[] Programs, string Order)
        {
            MainForm form = new MainForm();
            foreach (ushort program in Programs)
            {
                Harness.Call(form, "UpdateProgramListEntry", program, string.Format("{0}: x{0}", program));
            }
            Assert.Equal(Order, string.Join(" ", Harness.Field<ComboBox>(form, "ProgramList").Items.Cast<string>().Select(p => p.Split(':')[0])));
        }
    }
}
