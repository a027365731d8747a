using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using hdhomerun;
using Xunit;

namespace Tests
{
    public class ScriptPageTests : StandInTests
    {
        private static MainForm ShowScript()
        {
            MainForm form = Harness.ShowMainForm();
            Harness.Select(form, "10B2C3D4");
            TabControl tabs = Harness.Field<TabControl>(form, "tabControl");
            tabs.SelectedTab = Harness.Field<TabPage>(form, "ScriptPage");
            // Without this pump the tab-change handlers would not yet have loaded the script when
            // the caller reads ScriptEdit.
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void ScriptLoadsAndAppliesWithTheAddHelpers()
        {
            DeviceStandIn.Device device = Harness.Device(0x10B2C3D4);
            device.Script = "# script\n/tuner1/channel auto:9\n/tuner1/program 1\n";
            MainForm form = ShowScript();
            TextBox script = Harness.Field<TextBox>(form, "ScriptEdit");
            Assert.Equal("# script\r\n/tuner1/channel auto:9\r\n/tuner1/program 1\r\n", script.Text);
            // A script that has just been loaded counts as unmodified, so Apply has nothing to
            // save yet.
            Assert.False(Harness.Field<bool>(form, "ScriptModified"));
            Assert.Equal(new[] { "Tuner 0", "Tuner 1" }, Harness.Field<ComboBox>(form, "ScriptTunerEdit").Items.Cast<string>());

            Harness.Field<ComboBox>(form, "ScriptTunerEdit").SelectedIndex = 1;
            Harness.Field<ComboBox>(form, "ScriptCmdEdit").SelectedItem = "Physical Channel";
            Harness.Field<ComboBox>(form, "ScriptChannelMapEdit").SelectedItem = "us-cable";
            Harness.Field<TextBox>(form, "ScriptChannelNumberEdit").Text = "80";
            Harness.Field<TextBox>(form, "ScriptChannelProgramEdit").Text = "1";
            Assert.True(Harness.Field<Button>(form, "ScriptChannelAddBtn").Enabled);
            // The click handler is called directly with a null sender and null args. Trace: tuner
            // 1, us-cable, channel 80, program 1 turns the old "channel auto:9" line into a
            // channelmap line followed by "channel auto:80", while the comment and program line
            // stay in order.
            Harness.Call(form, "ScriptChannelAddBtn_Click", null, null);
            Assert.Equal("# script\r\n/tuner1/channelmap us-cable\r\n/tuner1/channel auto:80\r\n/tuner1/program 1\r\n", script.Text);
            Assert.True(Harness.Field<Button>(form, "ScriptApplyBtn").Enabled);

            Harness.Call(form, "ScriptApplyBtn_Click", null, null);
            Assert.False(Harness.Field<bool>(form, "ScriptModified"));
            Assert.Equal("# script\n/tuner1/channelmap us-cable\n/tuner1/channel auto:80\n/tuner1/program 1\n", device.Script);
            Assert.Equal("auto:80", device.Tuners[1].Vars["channel"]);
            Assert.Equal("us-cable", device.Tuners[1].Vars["channelmap"]);
            form.Close();
        }

        /// <summary>
        /// ScriptAddLine(line, pattern of lines to replace, tuner prefix). Traces: matching lines
        /// are dropped and NEW takes the first one's place; with no match, NEW follows the last
        /// "/tuner1" line; with no tuner 1 lines at all, NEW comes before the trailing blank lines;
        /// when every line matches, only NEW is left.
        /// </summary>
        [Theory]
        [InlineData("a\r\n/tuner1/channel auto:9\r\nb\r\n/tuner1/program 2", "a\r\nNEW\r\nb")]
        [InlineData("/tuner1/x 1\r\n/tuner1/target t\r\n/tuner0/y 2", "/tuner1/x 1\r\n/tuner1/target t\r\nNEW\r\n/tuner0/y 2")]
        [InlineData("/tuner0/y 2\r\n\r\n", "/tuner0/y 2\r\nNEW\r\n\r\n")]
        [InlineData("/tuner1/channel auto:9\r\n/tuner1/program 2", "NEW")]
        public void AddLinesReplaceOrFollowThatTunersLines(string Script, string Result)
        {
            // The form is never shown; only its text box and helper are used.
            MainForm form = new MainForm();
            Harness.Field<TextBox>(form, "ScriptEdit").Text = Script;
            Harness.Call(form, "ScriptAddLine", "NEW", new Regex("^/tuner1/(channel|program)\\s"), "/tuner1");
            Assert.Equal(Result, Harness.Field<TextBox>(form, "ScriptEdit").Text);
        }

        [Fact]
        public void LeavingAsksOnlyAfterAnEdit()
        {
            Harness.Device(0x10B2C3D4).Script = "/tuner0/channel auto:80\n";
            MainForm form = ShowScript();
            // An unedited script leaves without asking; no Answering wrapper is used, so a modal
            // dialog here would hang the test.
            Assert.True((bool)Harness.Call(form, "ScriptBeforeLeaveEvent"));
            TextBox script = Harness.Field<TextBox>(form, "ScriptEdit");

            // A channel line with no value disables Apply, and leaving then asks OK/Cancel: Cancel
            // stays on the page, OK leaves without saving.
            script.Text = "/tuner0/channel";
            Assert.False(Harness.Field<Button>(form, "ScriptApplyBtn").Enabled);
            Harness.Answering(DialogResult.Cancel, () => Assert.False((bool)Harness.Call(form, "ScriptBeforeLeaveEvent")));
            Harness.Answering(DialogResult.OK, () => Assert.True((bool)Harness.Call(form, "ScriptBeforeLeaveEvent")));

            // After a valid edit the question is Yes/No/Cancel: Cancel stays, No leaves and keeps
            // the old device script, Yes saves.
            script.Text = "/tuner0/channel auto:81";
            Harness.Answering(DialogResult.Cancel, () => Assert.False((bool)Harness.Call(form, "ScriptBeforeLeaveEvent")));
            Harness.Answering(DialogResult.No, () => Assert.True((bool)Harness.Call(form, "ScriptBeforeLeaveEvent")));
            Assert.Equal("/tuner0/channel auto:80\n", Harness.Device(0x10B2C3D4).Script);
            Harness.Answering(DialogResult.Yes, () => Assert.True((bool)Harness.Call(form, "ScriptBeforeLeaveEvent")));
            // Yes saves the text exactly as typed, with no trailing newline added.
            Assert.Equal("/tuner0/channel auto:81", Harness.Device(0x10B2C3D4).Script);
            form.Close();
        }
    }
}
