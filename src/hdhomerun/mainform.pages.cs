/*
 * Fills the main window's tuner, OOB, script and system pages from device variables and writes the
 * user's changes back. Each Update method reads everything it needs through the library first and
 * calls CommunicationError when the device does not answer. A library result below zero means no
 * answer, zero means a refusal with a message in error, and above zero means success. Handlers
 * write through SetTunerVar or SetDeviceVar, and the tuner handlers do nothing while
 * SuppressSetChannel is set or no tuner is selected. Channel scanning moves the channel spinner
 * one step per ScanNext call and relies on the spinner's ValueChanged handler to tune.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using SignalStatus;
using static hdhomerun.Module1;

namespace hdhomerun
{
    public partial class MainForm
    {
        public MainForm()
        {
            InitializeComponent();

            // Each bar fills its designer panel, so the panel's layout decides the bar's size.
            SignalStrengthStatus = CreateStatusBar(SignalStrengthStatusPanel);
            SignalQualityStatus = CreateStatusBar(SignalQualityStatusPanel);
            SymbolQualityStatus = CreateStatusBar(SymbolQualityStatusPanel);
            OobSignalStrengthStatus = CreateStatusBar(OobSignalStrengthStatusPanel);
            OobSignalQualityStatus = CreateStatusBar(OobSignalQualityStatusPanel);
            // Position i holds the status box of the i-th PLP reported; UpdateTunerPagePlps fills
            // them by that position.
            PlpStatusList = new List<TextBox> { Plp0Status, Plp1Status, Plp2Status, Plp3Status };

            // Physical channel, PLP number before the colon of a PLP line, PLP modulation, signal
            // strength and signal quality, as the device's status lines give them.
            ChRegex = new Regex(@"ch=(\S+)");
            PlpNumRegex = new Regex(@"^([0-9]+):");
            PlpModRegex = new Regex(@"mod=(\S+)");
            SsRegex = new Regex(@"ss=([0-9]+)");
            SnqRegex = new Regex(@"snq=([0-9]+)");

            // The device list is created empty here.
            DeviceList = new THDHomeRunDeviceList();
            ViewerManager = new TViewerManager(Text);
            // The command kinds offered by the script page's Add helper.
            ScriptCmdEdit.Items.AddRange(new object[] { "Virtual Channel", "Physical Channel", "Target" });
        }

        private static SignalStatusControl CreateStatusBar(Panel Panel)
        {
            SignalStatusControl bar = new SignalStatusControl();
            bar.Dock = DockStyle.Fill;
            Panel.Controls.Add(bar);
            return bar;
        }

        /// <summary>
        /// Shows the selected tuner's channel map, channel, signal, stream target, programs and
        /// PLPs as the device reports them.
        /// </summary>
        private unsafe void UpdateTunerPage()
        {
            hdhomerun_device_t* hd = SelectedTuner.hd;
            string prefix = string.Format("/tuner{0:D}/", SelectedTuner.TunerIndex);
            string channelmap, status_str, target, streaminfo, program, error;
            hdhomerun_tuner_status_t status;
            // All five reads must succeed before any control is touched, so one failing read never
            // leaves the page half refreshed.
            if ((hdhomerun_device_get_var(hd, prefix + "channelmap", out channelmap, out error) <= 0) ||
                (hdhomerun_device_get_tuner_status(hd, out status_str, out status) <= 0) ||
                (hdhomerun_device_get_var(hd, prefix + "target", out target, out error) <= 0) ||
                (hdhomerun_device_get_var(hd, prefix + "streaminfo", out streaminfo, out error) <= 0) ||
                (hdhomerun_device_get_var(hd, prefix + "program", out program, out error) <= 0))
            {
                CommunicationError();
                return;
            }

            // When the map changes, the channel list is rebuilt, the spinner's maximum becomes the
            // map's last channel (65535 when the map is unknown), and LastChannel is reset to -1
            // so the channel below is shown even if its number is unchanged.
            if (channelmap != LastChannelMap)
            {
                LastChannelMap = channelmap;
                // IndexOf gives -1 for a map that is not in the list, which clears the selection.
                ChannelModulationEdit.SelectedIndex = ChannelModulationEdit.Items.IndexOf(channelmap);
                if (ChannelList != null)
                {
                    hdhomerun_channel_list_destroy(ChannelList);
                }
                ChannelList = hdhomerun_channel_list_create(channelmap);
                ChannelNumberEdit.Maximum = (ChannelList != null) ? hdhomerun_channel_list_last_channel(ChannelList) : ushort.MaxValue;
                LastChannel = -1;
            }

            int channel;
            // Takes the text after the colon: "auto:33" gives 33, and text without a colon is
            // parsed whole; text that is not a number, such as "none", leaves channel at 0.
            int.TryParse(status.channel.Substring(status.channel.IndexOf(':') + 1), out channel);
            // A channel above the spinner's maximum is not shown, since setting Value beyond
            // Maximum throws ArgumentOutOfRangeException.
            if ((channel != LastChannel) && (channel <= ChannelNumberEdit.Maximum))
            {
                LastChannel = channel;
                ChannelNumberEdit.Value = channel;
                ClearProgramList();
            }

            PhysicalChannelStatus.Text = status.channel;
            // Forces the top byte of the library's colour to 0xFF, which is fully opaque when the
            // value is read as ARGB.
            UpdateStatusProgressBar(SignalStrengthStatus, status.signal_strength, 0xFF000000 | hdhomerun_device_get_tuner_status_ss_color(status), null);
            UpdateStatusProgressBar(SignalQualityStatus, status.signal_to_noise_quality, 0xFF000000 | hdhomerun_device_get_tuner_status_snq_color(status), null);
            UpdateStatusProgressBar(SymbolQualityStatus, status.symbol_error_quality, 0xFF000000 | hdhomerun_device_get_tuner_status_seq_color(status), null);
            // For example, 19392658 bits per second is shown as "19.393 Mbps".
            NetworkRateStatus.Text = string.Format("{0:0.000} Mbps", status.raw_bits_per_second / 1000000.0);
            NetworkTargetStatus.Text = target;

            // Programs are the stream info lines that start with a number and a colon.
            List<string> programs = new List<string>();
            foreach (string line in streaminfo.Split('\n'))
            {
                if (Regex.IsMatch(line, "^[0-9]+:"))
                {
                    programs.Add(line.Trim());
                }
            }
            // If any listed entry is no longer reported, the whole list and the selection are
            // cleared; the loop below then adds or updates every reported program.
            foreach (string entry in ProgramList.Items)
            {
                if (!programs.Contains(entry))
                {
                    ClearProgramList();
                    SelectedProgramStr = "";
                    break;
                }
            }
            foreach (string entry in programs)
            {
                // The number before the colon is the program number: "3: 5.1 ABC" gives 3.
                UpdateProgramListEntry(Convert.ToUInt16(entry.Substring(0, entry.IndexOf(':'))), entry);
            }
            ViewBtn.Enabled = (ProgramList.Items.Count > 0);
            // The tuner's current program is selected in the list.
            LastProgram = Convert.ToUInt16(program);
            UpdateTunerPageSelectProgram((ushort)LastProgram);

            UpdateTunerPagePlps(hd, prefix);
        }

        /// <summary>
        /// One status box and one check list entry per PLP the tuner reports; the check marks
        /// follow the tuner's PLP selection.
        /// </summary>
        private unsafe void UpdateTunerPagePlps(hdhomerun_device_t* hd, string prefix)
        {
            string plpinfo, plp, error;
            // Without both answers, no PLP rows are updated and the page is finished with no PLPs;
            // this is not treated as a communication error.
            if ((hdhomerun_device_get_var(hd, prefix + "plpinfo", out plpinfo, out error) <= 0) ||
                (hdhomerun_device_get_var(hd, prefix + "plp", out plp, out error) <= 0))
            {
                UpdateTunerPagePlpsComplete();
                return;
            }

            // The plp value lists the selected PLPs, separated by spaces: "0 2" checks PLPs 0 and
            // 2.
            List<string> selected = new List<string>(plp.Split(' '));
            int count = 0;
            foreach (string line in plpinfo.Split('\n'))
            {
                Match number = PlpNumRegex.Match(line);
                if (!number.Success)
                {
                    continue;
                }
                // Only the first PlpStatusList.Count PLPs get a status box, but the check list
                // holds all of them.
                if (count < PlpStatusList.Count)
                {
                    UpdateStatusPlp((uint)count, line);
                }
                // Rows are replaced in place and the surplus is removed after the loop, so the
                // list ends with exactly count rows in device order.
                if (count < PlpsListBox.Items.Count)
                {
                    PlpsListBox.Items[count] = number.Groups[1].Value;
                }
                else
                {
                    PlpsListBox.Items.Add(number.Groups[1].Value);
                }
                PlpsListBox.SetItemChecked(count, selected.Contains(number.Groups[1].Value));
                count++;
            }
            while (PlpsListBox.Items.Count > count)
            {
                PlpsListBox.Items.RemoveAt(count);
            }
            // Passes the number of status boxes filled and whether any PLP was reported.
            UpdateTunerPagePlpsComplete(Math.Min(count, PlpStatusList.Count), count > 0);
        }

        /// <summary>
        /// Sets a variable of the selected tuner, such as "channel". False when the device does not
        /// answer, which ends in CommunicationError.
        /// </summary>
        private unsafe bool SetTunerVar(string Name, string Value)
        {
            string error;
            // Only a negative result is handled here; a result of 0 also returns true.
            if (hdhomerun_device_set_var(SelectedTuner.hd, string.Format("/tuner{0:D}/{1}", SelectedTuner.TunerIndex, Name), Value, out error) < 0)
            {
                CommunicationError();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets a variable of the selected device. False when it does not answer, which ends in
        /// CommunicationError, or when it refuses the value, which shows its message.
        /// </summary>
        private unsafe bool SetDeviceVar(string Name, string Value)
        {
            string error;
            int ret = hdhomerun_device_set_var(SelectedDevice.hd, Name, Value, out error);
            if (ret < 0)
            {
                CommunicationError();
                return false;
            }
            if (ret == 0)
            {
                MessageBox.Show(error, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        private unsafe void PlpsListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (SuppressSetChannel || (SelectedTuner == null))
            {
                return;
            }

            List<string> selected = new List<string>();
            for (int i = 0; i < PlpsListBox.Items.Count; i++)
            {
                // ItemCheck fires before the check state changes, so the changed item's state
                // comes from e.NewValue and the others come from GetItemChecked; with "0" checked
                // and "1" being checked, "0 1" is sent.
                if ((i == e.Index) ? (e.NewValue == CheckState.Checked) : PlpsListBox.GetItemChecked(i))
                {
                    selected.Add((string)PlpsListBox.Items[i]);
                }
            }

            SetTunerVar("plp", string.Join(" ", selected));
        }

        private unsafe void ChannelModulationEdit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SuppressSetChannel || (SelectedTuner == null))
            {
                return;
            }

            // Sends the name of the selected map.
            SetTunerVar("channelmap", ChannelModulationEdit.Text);
        }

        /// <summary>
        /// Tunes the number the spinner shows, after moving it on to a channel that the map holds;
        /// that move raises this event again, which then tunes.
        /// </summary>
        private unsafe void ChannelNumberEdit_ValueChanged(object sender, EventArgs e)
        {
            if (SuppressSetChannel || (SelectedTuner == null))
            {
                return;
            }

            int channel = ChannelNumberEdit_ValueChangedGetChannelNumber();
            // The corrected Value raises this event again, and that call finds the numbers equal
            // and tunes.
            if (channel != ChannelNumberEdit.Value)
            {
                ChannelNumberEdit.Value = channel;
                return;
            }

            // Setting LastChannel first keeps UpdateTunerPage from treating the new channel as a
            // change and clearing the programs a second time.
            LastChannel = channel;
            ClearProgramList();
            // Channel 0 sends "none", which stops tuning; 33 sends "auto:33".
            string value = (channel == 0) ? "none" : string.Format("auto:{0:D}", channel);
            SetTunerVar("channel", value);
        }

        private void ScanUpBtn_Click(object sender, EventArgs e)
        {
            ScanStep = 1;
            // A zero timeout makes the next ScanNext step at once, without testing the current
            // channel.
            ScanTestTimeout = 0;
        }

        private void ScanDownBtn_Click(object sender, EventArgs e)
        {
            ScanStep = -1;
            ScanTestTimeout = 0;
        }

        /// <summary>
        /// One scan step per timer tick: a channel tuned on the previous tick that carries signal
        /// ends the scan; otherwise the spinner moves on by ScanStep, which tunes the next channel
        /// the map holds. The scan also ends at either end of the map.
        /// </summary>
        private unsafe void ScanNext()
        {
            if ((ScanStep == 0) || (SelectedTuner == null))
            {
                return;
            }

            // After each move, ScanTestTimeout is 1, so the next call checks the channel just
            // tuned; a failed status read also ends the scan.
            if (ScanTestTimeout > 0)
            {
                ScanTestTimeout--;
                string status_str;
                hdhomerun_tuner_status_t status;
                if (hdhomerun_device_get_tuner_status(SelectedTuner.hd, out status_str, out status) <= 0)
                {
                    ScanStep = 0;
                    return;
                }
                if (status.lock_supported)
                {
                    ScanStep = 0;
                    return;
                }
                // With the timeout of 1 set below, this is never true after the decrement; a
                // larger timeout would wait that many calls.
                if (ScanTestTimeout > 0)
                {
                    return;
                }
            }

            // From 5 with step -1, the next value is 4; from 1 it would be 0, which ends the scan.
            // Setting Value raises ValueChanged, which moves on to a mapped channel and tunes it.
            decimal next = ChannelNumberEdit.Value + ScanStep;
            if ((next < 1) || (next > ChannelNumberEdit.Maximum))
            {
                ScanStep = 0;
                return;
            }
            ChannelNumberEdit.Value = next;
            ScanTestTimeout = 1;
        }

        /// <summary>
        /// Physical channel, signal strength and signal quality of the device's OOB tuner.
        /// </summary>
        private unsafe void UpdateOobPage()
        {
            string status, error;
            if (hdhomerun_device_get_var(SelectedDevice.hd, "/oob/status", out status, out error) <= 0)
            {
                CommunicationError();
                return;
            }

            // Fields missing from the status give an empty channel and a strength and quality of
            // 0; the status struct is filled only so the library's colour functions can be used.
            Match ch = ChRegex.Match(status);
            Match ss = SsRegex.Match(status);
            Match snq = SnqRegex.Match(status);
            hdhomerun_tuner_status_t oob = new hdhomerun_tuner_status_t();
            oob.signal_strength = ss.Success ? Convert.ToUInt32(ss.Groups[1].Value) : 0;
            oob.signal_to_noise_quality = snq.Success ? Convert.ToUInt32(snq.Groups[1].Value) : 0;

            OobPhysicalChannelStatus.Text = ch.Success ? ch.Groups[1].Value : "";
            UpdateStatusProgressBar(OobSignalStrengthStatus, oob.signal_strength, 0xFF000000 | hdhomerun_device_get_tuner_status_ss_color(oob), null);
            UpdateStatusProgressBar(OobSignalQualityStatus, oob.signal_to_noise_quality, 0xFF000000 | hdhomerun_device_get_tuner_status_snq_color(oob), null);
        }

        /// <summary>
        /// Loads the device's tuner script and fills the Add helpers' tuner and channel map lists.
        /// </summary>
        private unsafe void UpdateScriptPage()
        {
            string script, error;
            // Only a negative result is a communication error; with a refusal, script may be null
            // and is then shown as empty.
            if (hdhomerun_device_get_var(SelectedDevice.hd, "/sys/script", out script, out error) < 0)
            {
                CommunicationError();
                return;
            }
            // The device separates lines with \n and the text box needs \r\n; normalizing to \n
            // first keeps existing \r\n pairs from being doubled.
            ScriptEdit.Text = (script ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");

            ScriptTunerEdit.Items.Clear();
            // TunerIterateComplete after the loop ends the walk that TunerFirst began, even when
            // the walk reached its end.
            for (THDHomeRunDeviceTuner tuner = SelectedDevice.TunerFirst(); tuner != null; tuner = SelectedDevice.TunerNext())
            {
                ScriptTunerEdit.Items.Add(string.Format("Tuner {0:D}", tuner.TunerIndex));
            }
            SelectedDevice.TunerIterateComplete();

            ScriptChannelMapEdit.Items.Clear();
            // The supported maps come as one string separated by spaces.
            ScriptChannelMapEdit.Items.AddRange(SelectedDevice.DetectSupportedChannelmaps().Split(' '));
            ScriptModified = false;
        }

        /// <summary>
        /// Saves the script on the device, which runs it.
        /// </summary>
        private unsafe void ScriptApplyBtn_Click(object sender, EventArgs e)
        {
            // The text box's \r\n line ends are turned back into \n before sending.
            if (SetDeviceVar("/sys/script", ScriptEdit.Text.Replace("\r\n", "\n")))
            {
                ScriptModified = false;
            }
        }

        private unsafe void UpdateSystemPageFirmware()
        {
            string version, error;
            int ret = hdhomerun_device_get_var(SelectedDevice.hd, "/sys/version", out version, out error);
            if (ret < 0)
            {
                CommunicationError();
                return;
            }
            // A refusal leaves the old version text in place.
            if (ret > 0)
            {
                FirmwareVersion.Text = "Firmware Version: " + version;
            }
        }

        private unsafe void UpgradeBtn_Click(object sender, EventArgs e)
        {
            int ret;
            try
            {
                // Any exception inside the try, from opening the file or raised during the
                // upgrade, is shown as a read error.
                using (FileStream file = File.OpenRead(UpgradeFileEdit.Text))
                {
                    ret = hdhomerun_device_upgrade(SelectedDevice.hd, file);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR: unable to read file: " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (ret < 0)
            {
                CommunicationError();
                return;
            }
            if (ret == 0)
            {
                MessageBox.Show("ERROR: upgrade rejected by device", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            MessageBox.Show("Upgrade complete", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // The version is read again so the page shows the firmware just installed.
            UpdateSystemPageFirmware();
        }

        /// <summary>
        /// The device's IP settings: "dhcp", or "static" with address, subnet, gateway and DNS.
        /// </summary>
        private unsafe void UpdateSystemPageIpAddress()
        {
            string settings, error;
            int ret = hdhomerun_device_get_var(SelectedDevice.hd, "/sys/ipaddr", out settings, out error);
            if (ret < 0)
            {
                CommunicationError();
                return;
            }
            if (ret == 0)
            {
                return;
            }

            string[] words = settings.Split(' ');
            // Only a five-word "static" answer fills the fields; any other answer selects DHCP and
            // leaves the fields as they were.
            if (words[0] == "static" && words.Length == 5)
            {
                IpAddressAddressEdit.Text = words[1];
                IpAddressSubnetEdit.Text = words[2];
                IpAddressGatewayEdit.Text = words[3];
                IpAddressDnsEdit.Text = words[4];
                IpAddressStaticBtn.Checked = true;
            }
            else
            {
                IpAddressDhcpBtn.Checked = true;
            }
        }

        private unsafe void IpAddressApplyBtn_Click(object sender, EventArgs e)
        {
            string settings = "dhcp";
            if (IpAddressStaticBtn.Checked)
            {
                // Builds the same five-word "static" form that UpdateSystemPageIpAddress reads.
                settings = string.Join(" ", "static", IpAddressAddressEdit.Text, IpAddressSubnetEdit.Text, IpAddressGatewayEdit.Text, IpAddressDnsEdit.Text);
            }

            // Any refusal is shown by SetDeviceVar; the result is not used here.
            SetDeviceVar("/sys/ipaddr", settings);
        }
    }
}
