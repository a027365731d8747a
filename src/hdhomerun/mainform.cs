/*
 * Main window logic for the tuner setup tool. A tree of discovered devices and their tuners on the
 * left decides which tabs appear on the right and what each tab shows. Rescan rebuilds that tree
 * by clearing every node tag, re-tagging the nodes whose devices and tuners are still discovered,
 * and then deleting any node left untagged. Selecting a node sets SelectedDevice and
 * SelectedTuner, attaches the tabs that the device's firmware model allows, and resets all
 * per-page state through tabControl_SelectedIndexChanged. StatusTimer then refreshes the active
 * page every 500 ms through UpdateStatus and calls ScanNext; SuppressSetChannel keeps control
 * changes made during that refresh from acting as user actions. The Script tab edits the tuner
 * script as text, gates Apply on a line-shape check, and asks before the user leaves it with
 * unsaved edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Text.RegularExpressions;

using SignalStatus;

namespace hdhomerun
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Reset to 0 on every tab change, before the timer resumes calling ScanNext.
        /// </summary>
        protected int ScanStep;
        /// <summary>
        /// Text of the chosen ProgramList entry. ViewBtn_Click and UpdateTunerPageSelectProgram
        /// parse the program number from the text before its first colon. The field is empty after
        /// a tab change.
        /// </summary>
        protected string SelectedProgramStr;
        /// <summary>
        /// These three are reset to empty and -1 on each tab change, so the next refresh sees no
        /// earlier value. LastChannel also sets the search direction in
        /// ChannelNumberEdit_ValueChangedGetChannelNumber.
        /// </summary>
        protected string LastChannelMap;
        protected int LastChannel;
        protected int LastProgram;
        protected int ScanTestTimeout;
        /// <summary>
        /// True only while UpdateStatus runs UpdateTunerPage. Control events raised by that
        /// refresh, such as ProgramList_SelectedIndexChanged, then skip restarting playback.
        /// </summary>
        protected bool SuppressSetChannel;
        /// <summary>
        /// Set by every ScriptEdit text change. ScriptBeforeLeaveEvent prompts only while it is
        /// true.
        /// </summary>
        protected bool ScriptModified;
        /// <summary>
        /// When this is null, the channel number helper accepts any nonzero number as it is.
        /// </summary>
        protected unsafe hdhomerun_channel_list_t* ChannelList;
        protected THDHomeRunDeviceList DeviceList;
        protected THDHomeRunDevice SelectedDevice;
        /// <summary>
        /// Null whenever a device node is selected or nothing is selected.
        /// </summary>
        protected THDHomeRunDeviceTuner SelectedTuner;
        /// <summary>
        /// The tuner last handed to ViewerManager. A program change restarts viewing only when this
        /// equals SelectedTuner.
        /// </summary>
        protected THDHomeRunDeviceTuner PlayingTuner;
        protected TViewerManager ViewerManager;
        /// <summary>
        /// Created on first use, shared by both plot buttons, and closed and nulled when a device
        /// without "tech" in its firmware model is selected.
        /// </summary>
        protected PlotForm plotForm;
        /// <summary>
        /// The last tab other than Tuner. It is restored when a device node is selected again, if
        /// that tab was reattached.
        /// </summary>
        protected TabPage LastTopLevelPage;
        /// <summary>
        /// UpdateStatusPlp indexes this list directly. UpdateTunerPagePlpsComplete clears indexes
        /// up to 3, so the list must hold at least four boxes.
        /// </summary>
        protected List<TextBox> PlpStatusList;
        protected Regex ChRegex;
        /// <summary>
        /// Capture group 1 of PlpNumRegex supplies the PLP number, and group 1 of PlpModRegex
        /// supplies the text after it in the status box.
        /// </summary>
        protected Regex PlpNumRegex;
        protected Regex PlpModRegex;
        protected Regex SsRegex;
        protected Regex SnqRegex;

        /// <summary>
        /// Shows one PLP status line in box Index. The colour comes from lock alone, and the text
        /// adds detail only as far as the regexes match. For example, a line containing "lock=1"
        /// whose number group is "2" and whose second group is "M" shows green "PLP2 M". The same
        /// line without "lock=1" shows red "PLP2 no-lock".
        /// </summary>
        private void UpdateStatusPlp(uint Index, string Line)
        {
            TextBox plp = PlpStatusList[(int)Index];

            // An empty line hides the box and restores the default colour. The code uses this to
            // clear unused slots.
            if (Line == "")
            {
                plp.Visible = false;
                plp.BackColor = SystemColors.Control;
                plp.Text = "";
                return;
            }

            plp.Visible = true;
            bool lock_supported = Line.Contains("lock=1");
            if (!lock_supported)
            {
                plp.BackColor = Color.Red;
            }
            else
            {
                plp.BackColor = Color.FromArgb(0, 192, 0);
            }

            // When no PLP number is found, the text is blanked but the box stays visible with its
            // red or green colour.
            Match match_plp = PlpNumRegex.Match(Line);
            if (!match_plp.Success)
            {
                plp.Text = "";
                return;
            }

            if (!lock_supported)
            {
                plp.Text = "PLP" + match_plp.Groups[1] + " no-lock";
                return;
            }

            // With lock but no second match, the box falls back to "PLPn lock".
            Match match_mod = PlpModRegex.Match(Line);
            if (!match_mod.Success)
            {
                plp.Text = "PLP" + match_plp.Groups[1] + " lock";
                return;
            }

            plp.Text = "PLP" + match_plp.Groups[1] + " " + match_mod.Groups[1];
        }

        /// <summary>
        /// Updates one signal bar. Null Text shows the position as a percentage, so Position 75
        /// gives "75%". Otherwise the given text is shown while the bar still moves to Position.
        /// </summary>
        private void UpdateStatusProgressBar(SignalStatusControl SignalStatusControl, uint Position, uint StatusColor, string Text)
        {
            if (Text != null)
            {
                SignalStatusControl.Text = Text;
            }
            else
            {
                SignalStatusControl.Text = string.Format("{0}%", Position);
            }

            // The cast reads StatusColor as raw ARGB bits; values at or above 0x80000000 wrap
            // negative in the default unchecked context and keep the same bits. A colour of 0 is
            // fully transparent black, which is what a tab reset passes.
            SignalStatusControl.BarColor = Color.FromArgb((int)StatusColor);
            SignalStatusControl.Position = (int)Position;
        }

        /// <summary>
        /// With disposing true, the designer container is disposed first, and the finally block
        /// still runs base.Dispose(true) if that throws. With disposing false, only the base class
        /// is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally { base.Dispose(true); }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #region " Windows Form Designer generated code "

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.DeviceTreeView = new System.Windows.Forms.TreeView();
			this.panel1 = new System.Windows.Forms.Panel();
			this.RescanBtn = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.WebpagePage = new System.Windows.Forms.TabPage();
			this.panel2 = new System.Windows.Forms.Panel();
			this.WebpageRefreshBtn = new System.Windows.Forms.Button();
			this.WebpageBackBtn = new System.Windows.Forms.Button();
			this.WebpageHomeBtn = new System.Windows.Forms.Button();
			this.DeviceWebBrowser = new System.Windows.Forms.WebBrowser();
			this.TunerPage = new System.Windows.Forms.TabPage();
			this.TunerPanel = new System.Windows.Forms.Panel();
			this.PlpsGroupBox = new System.Windows.Forms.GroupBox();
			this.PlpsListBox = new System.Windows.Forms.CheckedListBox();
			this.TunerStatusGroupBox = new System.Windows.Forms.GroupBox();
			this.Plp3Status = new System.Windows.Forms.TextBox();
			this.Plp2Status = new System.Windows.Forms.TextBox();
			this.Plp1Status = new System.Windows.Forms.TextBox();
			this.Plp0Status = new System.Windows.Forms.TextBox();
			this.NetworkTargetStatus = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.SymbolQualityStatusPanel = new System.Windows.Forms.Panel();
			this.SignalQualityStatusPanel = new System.Windows.Forms.Panel();
			this.SignalStrengthStatusPanel = new System.Windows.Forms.Panel();
			this.NetworkRateStatus = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.PhysicalChannelStatus = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.TunerConfigurationBox = new System.Windows.Forms.GroupBox();
			this.label9 = new System.Windows.Forms.Label();
			this.ProgramList = new System.Windows.Forms.ComboBox();
			this.ScanDownBtn = new System.Windows.Forms.Button();
			this.ScanUpBtn = new System.Windows.Forms.Button();
			this.ViewBtn = new System.Windows.Forms.Button();
			this.ChannelNumberEdit = new System.Windows.Forms.NumericUpDown();
			this.ChannelModulationEdit = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.TranscodeEdit = new System.Windows.Forms.ComboBox();
			this.PlotBtn = new System.Windows.Forms.Button();
			this.OobPage = new System.Windows.Forms.TabPage();
			this.OobPlotBtn = new System.Windows.Forms.Button();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.OobSignalQualityStatusPanel = new System.Windows.Forms.Panel();
			this.OobSignalStrengthStatusPanel = new System.Windows.Forms.Panel();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.OobPhysicalChannelStatus = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.ScriptPage = new System.Windows.Forms.TabPage();
			this.ScriptApplyBtn = new System.Windows.Forms.Button();
			this.ScriptEdit = new System.Windows.Forms.TextBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.ScriptVChannelPanel = new System.Windows.Forms.Panel();
			this.ScriptVChannelAddBtn = new System.Windows.Forms.Button();
			this.label23 = new System.Windows.Forms.Label();
			this.ScriptVChannelNumberEdit = new System.Windows.Forms.TextBox();
			this.ScriptTargetPanel = new System.Windows.Forms.Panel();
			this.ScriptTargetAddBtn = new System.Windows.Forms.Button();
			this.label19 = new System.Windows.Forms.Label();
			this.label18 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.ScriptTargetProtocolEdit = new System.Windows.Forms.ComboBox();
			this.ScriptTargetPortEdit = new System.Windows.Forms.TextBox();
			this.ScriptTargetAddressEdit = new System.Windows.Forms.TextBox();
			this.ScriptChannelPanel = new System.Windows.Forms.Panel();
			this.ScriptChannelMapEdit = new System.Windows.Forms.ComboBox();
			this.label24 = new System.Windows.Forms.Label();
			this.ScriptChannelProgramEdit = new System.Windows.Forms.TextBox();
			this.ScriptChannelAddBtn = new System.Windows.Forms.Button();
			this.label22 = new System.Windows.Forms.Label();
			this.ScriptChannelNumberEdit = new System.Windows.Forms.TextBox();
			this.label21 = new System.Windows.Forms.Label();
			this.label20 = new System.Windows.Forms.Label();
			this.ScriptCmdEdit = new System.Windows.Forms.ComboBox();
			this.label16 = new System.Windows.Forms.Label();
			this.ScriptTunerEdit = new System.Windows.Forms.ComboBox();
			this.SystemPage = new System.Windows.Forms.TabPage();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.FirmwareVersion = new System.Windows.Forms.Label();
			this.UpgradeBtn = new System.Windows.Forms.Button();
			this.UpgradeFileSelectBtn = new System.Windows.Forms.Button();
			this.UpgradeFileEdit = new System.Windows.Forms.TextBox();
			this.IpAddressPanel = new System.Windows.Forms.GroupBox();
			this.IpAddressDnsEdit = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.IpAddressGatewayEdit = new System.Windows.Forms.TextBox();
			this.IpAddressSubnetEdit = new System.Windows.Forms.TextBox();
			this.IpAddressAddressEdit = new System.Windows.Forms.TextBox();
			this.IpAddressApplyBtn = new System.Windows.Forms.Button();
			this.label15 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.IpAddressStaticBtn = new System.Windows.Forms.RadioButton();
			this.IpAddressDhcpBtn = new System.Windows.Forms.RadioButton();
			this.UpgradeFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.StatusTimer = new System.Windows.Forms.Timer(this.components);
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.WebpagePage.SuspendLayout();
			this.panel2.SuspendLayout();
			this.TunerPage.SuspendLayout();
			this.TunerPanel.SuspendLayout();
			this.PlpsGroupBox.SuspendLayout();
			this.TunerStatusGroupBox.SuspendLayout();
			this.TunerConfigurationBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ChannelNumberEdit)).BeginInit();
			this.OobPage.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.ScriptPage.SuspendLayout();
			this.panel3.SuspendLayout();
			this.ScriptVChannelPanel.SuspendLayout();
			this.ScriptTargetPanel.SuspendLayout();
			this.ScriptChannelPanel.SuspendLayout();
			this.SystemPage.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.IpAddressPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.DeviceTreeView);
			this.groupBox1.Controls.Add(this.panel1);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Left;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(113, 441);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Device";
			// 
			// DeviceTreeView
			// 
			this.DeviceTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.DeviceTreeView.HideSelection = false;
			this.DeviceTreeView.Location = new System.Drawing.Point(3, 16);
			this.DeviceTreeView.Name = "DeviceTreeView";
			this.DeviceTreeView.Size = new System.Drawing.Size(107, 394);
			this.DeviceTreeView.TabIndex = 3;
			this.DeviceTreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.DeviceTreeView_BeforeSelect);
			this.DeviceTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.DeviceTreeView_AfterSelect);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.RescanBtn);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(3, 410);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(107, 28);
			this.panel1.TabIndex = 4;
			// 
			// RescanBtn
			// 
			this.RescanBtn.Location = new System.Drawing.Point(3, 2);
			this.RescanBtn.Name = "RescanBtn";
			this.RescanBtn.Size = new System.Drawing.Size(101, 23);
			this.RescanBtn.TabIndex = 2;
			this.RescanBtn.Text = "&Rescan";
			this.RescanBtn.UseVisualStyleBackColor = true;
			this.RescanBtn.Click += new System.EventHandler(this.RescanBtn_Click);
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.WebpagePage);
			this.tabControl.Controls.Add(this.TunerPage);
			this.tabControl.Controls.Add(this.OobPage);
			this.tabControl.Controls.Add(this.ScriptPage);
			this.tabControl.Controls.Add(this.SystemPage);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(113, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(511, 441);
			this.tabControl.TabIndex = 1;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// WebpagePage
			// 
			this.WebpagePage.Controls.Add(this.panel2);
			this.WebpagePage.Controls.Add(this.DeviceWebBrowser);
			this.WebpagePage.Location = new System.Drawing.Point(4, 22);
			this.WebpagePage.Name = "WebpagePage";
			this.WebpagePage.Padding = new System.Windows.Forms.Padding(3);
			this.WebpagePage.Size = new System.Drawing.Size(503, 415);
			this.WebpagePage.TabIndex = 4;
			this.WebpagePage.Text = "Webpage";
			this.WebpagePage.UseVisualStyleBackColor = true;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.WebpageRefreshBtn);
			this.panel2.Controls.Add(this.WebpageBackBtn);
			this.panel2.Controls.Add(this.WebpageHomeBtn);
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(30, 90);
			this.panel2.TabIndex = 1;
			// 
			// WebpageRefreshBtn
			// 
			this.WebpageRefreshBtn.Image = ((System.Drawing.Image)(resources.GetObject("WebpageRefreshBtn.Image")));
			this.WebpageRefreshBtn.Location = new System.Drawing.Point(0, 60);
			this.WebpageRefreshBtn.Name = "WebpageRefreshBtn";
			this.WebpageRefreshBtn.Size = new System.Drawing.Size(30, 30);
			this.WebpageRefreshBtn.TabIndex = 4;
			this.WebpageRefreshBtn.UseVisualStyleBackColor = true;
			this.WebpageRefreshBtn.Click += new System.EventHandler(this.WebpageRefreshBtn_Click);
			// 
			// WebpageBackBtn
			// 
			this.WebpageBackBtn.Image = ((System.Drawing.Image)(resources.GetObject("WebpageBackBtn.Image")));
			this.WebpageBackBtn.Location = new System.Drawing.Point(0, 30);
			this.WebpageBackBtn.Name = "WebpageBackBtn";
			this.WebpageBackBtn.Size = new System.Drawing.Size(30, 30);
			this.WebpageBackBtn.TabIndex = 3;
			this.WebpageBackBtn.UseVisualStyleBackColor = true;
			this.WebpageBackBtn.Click += new System.EventHandler(this.WebpageBackBtn_Click);
			// 
			// WebpageHomeBtn
			// 
			this.WebpageHomeBtn.BackColor = System.Drawing.Color.Transparent;
			this.WebpageHomeBtn.Image = ((System.Drawing.Image)(resources.GetObject("WebpageHomeBtn.Image")));
			this.WebpageHomeBtn.Location = new System.Drawing.Point(0, 0);
			this.WebpageHomeBtn.Name = "WebpageHomeBtn";
			this.WebpageHomeBtn.Size = new System.Drawing.Size(30, 30);
			this.WebpageHomeBtn.TabIndex = 2;
			this.WebpageHomeBtn.UseVisualStyleBackColor = false;
			this.WebpageHomeBtn.Click += new System.EventHandler(this.WebpageHomeBtn_Click);
			// 
			// DeviceWebBrowser
			// 
			this.DeviceWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.DeviceWebBrowser.Location = new System.Drawing.Point(3, 3);
			this.DeviceWebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.DeviceWebBrowser.Name = "DeviceWebBrowser";
			this.DeviceWebBrowser.Size = new System.Drawing.Size(497, 409);
			this.DeviceWebBrowser.TabIndex = 0;
			this.DeviceWebBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.DeviceWebBrowser_Navigating);
			// 
			// TunerPage
			// 
			this.TunerPage.Controls.Add(this.TunerPanel);
			this.TunerPage.Location = new System.Drawing.Point(4, 22);
			this.TunerPage.Name = "TunerPage";
			this.TunerPage.Size = new System.Drawing.Size(503, 415);
			this.TunerPage.TabIndex = 0;
			this.TunerPage.Text = "Tuner";
			this.TunerPage.UseVisualStyleBackColor = true;
			// 
			// TunerPanel
			// 
			this.TunerPanel.Controls.Add(this.PlpsGroupBox);
			this.TunerPanel.Controls.Add(this.TunerStatusGroupBox);
			this.TunerPanel.Controls.Add(this.TunerConfigurationBox);
			this.TunerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TunerPanel.Location = new System.Drawing.Point(0, 0);
			this.TunerPanel.Name = "TunerPanel";
			this.TunerPanel.Size = new System.Drawing.Size(503, 415);
			this.TunerPanel.TabIndex = 0;
			this.TunerPanel.Tag = "0";
			// 
			// PlpsGroupBox
			// 
			this.PlpsGroupBox.Controls.Add(this.PlpsListBox);
			this.PlpsGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.PlpsGroupBox.Location = new System.Drawing.Point(0, 246);
			this.PlpsGroupBox.Name = "PlpsGroupBox";
			this.PlpsGroupBox.Size = new System.Drawing.Size(503, 75);
			this.PlpsGroupBox.TabIndex = 2;
			this.PlpsGroupBox.TabStop = false;
			this.PlpsGroupBox.Text = "PLPs";
			this.PlpsGroupBox.Visible = false;
			// 
			// PlpsListBox
			// 
			this.PlpsListBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.PlpsListBox.CheckOnClick = true;
			this.PlpsListBox.FormattingEnabled = true;
			this.PlpsListBox.Location = new System.Drawing.Point(42, 15);
			this.PlpsListBox.Name = "PlpsListBox";
			this.PlpsListBox.Size = new System.Drawing.Size(384, 45);
			this.PlpsListBox.TabIndex = 4;
			this.PlpsListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.PlpsListBox_ItemCheck);
			// 
			// TunerStatusGroupBox
			// 
			this.TunerStatusGroupBox.Controls.Add(this.Plp3Status);
			this.TunerStatusGroupBox.Controls.Add(this.Plp2Status);
			this.TunerStatusGroupBox.Controls.Add(this.Plp1Status);
			this.TunerStatusGroupBox.Controls.Add(this.Plp0Status);
			this.TunerStatusGroupBox.Controls.Add(this.NetworkTargetStatus);
			this.TunerStatusGroupBox.Controls.Add(this.label7);
			this.TunerStatusGroupBox.Controls.Add(this.SymbolQualityStatusPanel);
			this.TunerStatusGroupBox.Controls.Add(this.SignalQualityStatusPanel);
			this.TunerStatusGroupBox.Controls.Add(this.SignalStrengthStatusPanel);
			this.TunerStatusGroupBox.Controls.Add(this.NetworkRateStatus);
			this.TunerStatusGroupBox.Controls.Add(this.label6);
			this.TunerStatusGroupBox.Controls.Add(this.label5);
			this.TunerStatusGroupBox.Controls.Add(this.label4);
			this.TunerStatusGroupBox.Controls.Add(this.label3);
			this.TunerStatusGroupBox.Controls.Add(this.PhysicalChannelStatus);
			this.TunerStatusGroupBox.Controls.Add(this.label2);
			this.TunerStatusGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.TunerStatusGroupBox.Location = new System.Drawing.Point(0, 71);
			this.TunerStatusGroupBox.Name = "TunerStatusGroupBox";
			this.TunerStatusGroupBox.Size = new System.Drawing.Size(503, 175);
			this.TunerStatusGroupBox.TabIndex = 1;
			this.TunerStatusGroupBox.TabStop = false;
			this.TunerStatusGroupBox.Text = "Status";
			// 
			// Plp3Status
			// 
			this.Plp3Status.BackColor = System.Drawing.SystemColors.Control;
			this.Plp3Status.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Plp3Status.Location = new System.Drawing.Point(326, 94);
			this.Plp3Status.Name = "Plp3Status";
			this.Plp3Status.ReadOnly = true;
			this.Plp3Status.Size = new System.Drawing.Size(100, 20);
			this.Plp3Status.TabIndex = 11;
			this.Plp3Status.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.Plp3Status.Visible = false;
			// 
			// Plp2Status
			// 
			this.Plp2Status.BackColor = System.Drawing.SystemColors.Control;
			this.Plp2Status.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Plp2Status.Location = new System.Drawing.Point(326, 69);
			this.Plp2Status.Name = "Plp2Status";
			this.Plp2Status.ReadOnly = true;
			this.Plp2Status.Size = new System.Drawing.Size(100, 20);
			this.Plp2Status.TabIndex = 8;
			this.Plp2Status.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.Plp2Status.Visible = false;
			// 
			// Plp1Status
			// 
			this.Plp1Status.BackColor = System.Drawing.SystemColors.Control;
			this.Plp1Status.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Plp1Status.Location = new System.Drawing.Point(326, 44);
			this.Plp1Status.Name = "Plp1Status";
			this.Plp1Status.ReadOnly = true;
			this.Plp1Status.Size = new System.Drawing.Size(100, 20);
			this.Plp1Status.TabIndex = 5;
			this.Plp1Status.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.Plp1Status.Visible = false;
			// 
			// Plp0Status
			// 
			this.Plp0Status.BackColor = System.Drawing.SystemColors.Control;
			this.Plp0Status.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Plp0Status.Location = new System.Drawing.Point(326, 19);
			this.Plp0Status.Name = "Plp0Status";
			this.Plp0Status.ReadOnly = true;
			this.Plp0Status.Size = new System.Drawing.Size(100, 20);
			this.Plp0Status.TabIndex = 2;
			this.Plp0Status.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.Plp0Status.Visible = false;
			// 
			// NetworkTargetStatus
			// 
			this.NetworkTargetStatus.BackColor = System.Drawing.SystemColors.Control;
			this.NetworkTargetStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.NetworkTargetStatus.Location = new System.Drawing.Point(120, 144);
			this.NetworkTargetStatus.Name = "NetworkTargetStatus";
			this.NetworkTargetStatus.ReadOnly = true;
			this.NetworkTargetStatus.Size = new System.Drawing.Size(200, 20);
			this.NetworkTargetStatus.TabIndex = 15;
			this.NetworkTargetStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(16, 146);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(81, 13);
			this.label7.TabIndex = 14;
			this.label7.Text = "Network Target";
			// 
			// SymbolQualityStatusPanel
			// 
			this.SymbolQualityStatusPanel.BackColor = System.Drawing.SystemColors.Control;
			this.SymbolQualityStatusPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.SymbolQualityStatusPanel.Location = new System.Drawing.Point(120, 94);
			this.SymbolQualityStatusPanel.Name = "SymbolQualityStatusPanel";
			this.SymbolQualityStatusPanel.Size = new System.Drawing.Size(200, 20);
			this.SymbolQualityStatusPanel.TabIndex = 10;
			// 
			// SignalQualityStatusPanel
			// 
			this.SignalQualityStatusPanel.BackColor = System.Drawing.SystemColors.Control;
			this.SignalQualityStatusPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.SignalQualityStatusPanel.Location = new System.Drawing.Point(120, 69);
			this.SignalQualityStatusPanel.Name = "SignalQualityStatusPanel";
			this.SignalQualityStatusPanel.Size = new System.Drawing.Size(200, 20);
			this.SignalQualityStatusPanel.TabIndex = 7;
			// 
			// SignalStrengthStatusPanel
			// 
			this.SignalStrengthStatusPanel.BackColor = System.Drawing.SystemColors.Control;
			this.SignalStrengthStatusPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.SignalStrengthStatusPanel.Location = new System.Drawing.Point(120, 44);
			this.SignalStrengthStatusPanel.Name = "SignalStrengthStatusPanel";
			this.SignalStrengthStatusPanel.Size = new System.Drawing.Size(200, 20);
			this.SignalStrengthStatusPanel.TabIndex = 4;
			// 
			// NetworkRateStatus
			// 
			this.NetworkRateStatus.BackColor = System.Drawing.SystemColors.Control;
			this.NetworkRateStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.NetworkRateStatus.Location = new System.Drawing.Point(120, 119);
			this.NetworkRateStatus.Name = "NetworkRateStatus";
			this.NetworkRateStatus.ReadOnly = true;
			this.NetworkRateStatus.Size = new System.Drawing.Size(200, 20);
			this.NetworkRateStatus.TabIndex = 13;
			this.NetworkRateStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(16, 121);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(73, 13);
			this.label6.TabIndex = 12;
			this.label6.Text = "Network Rate";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(16, 96);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(87, 13);
			this.label5.TabIndex = 9;
			this.label5.Text = "Symbol Quality %";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(16, 71);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(82, 13);
			this.label4.TabIndex = 6;
			this.label4.Text = "Signal Quality %";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(16, 46);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(90, 13);
			this.label3.TabIndex = 3;
			this.label3.Text = "Signal Strength %";
			// 
			// PhysicalChannelStatus
			// 
			this.PhysicalChannelStatus.BackColor = System.Drawing.SystemColors.Control;
			this.PhysicalChannelStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.PhysicalChannelStatus.Location = new System.Drawing.Point(120, 19);
			this.PhysicalChannelStatus.Name = "PhysicalChannelStatus";
			this.PhysicalChannelStatus.ReadOnly = true;
			this.PhysicalChannelStatus.Size = new System.Drawing.Size(200, 20);
			this.PhysicalChannelStatus.TabIndex = 1;
			this.PhysicalChannelStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(16, 21);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 13);
			this.label2.TabIndex = 0;
			this.label2.Text = "Physical Channel";
			// 
			// TunerConfigurationBox
			// 
			this.TunerConfigurationBox.Controls.Add(this.label9);
			this.TunerConfigurationBox.Controls.Add(this.ProgramList);
			this.TunerConfigurationBox.Controls.Add(this.ScanDownBtn);
			this.TunerConfigurationBox.Controls.Add(this.ScanUpBtn);
			this.TunerConfigurationBox.Controls.Add(this.ViewBtn);
			this.TunerConfigurationBox.Controls.Add(this.ChannelNumberEdit);
			this.TunerConfigurationBox.Controls.Add(this.ChannelModulationEdit);
			this.TunerConfigurationBox.Controls.Add(this.label1);
			this.TunerConfigurationBox.Controls.Add(this.TranscodeEdit);
			this.TunerConfigurationBox.Controls.Add(this.PlotBtn);
			this.TunerConfigurationBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.TunerConfigurationBox.Location = new System.Drawing.Point(0, 0);
			this.TunerConfigurationBox.Name = "TunerConfigurationBox";
			this.TunerConfigurationBox.Size = new System.Drawing.Size(503, 71);
			this.TunerConfigurationBox.TabIndex = 0;
			this.TunerConfigurationBox.TabStop = false;
			this.TunerConfigurationBox.Text = "Tune";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(16, 43);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(46, 13);
			this.label9.TabIndex = 8;
			this.label9.Text = "Program";
			// 
			// ProgramList
			// 
			this.ProgramList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ProgramList.FormattingEnabled = true;
			this.ProgramList.Location = new System.Drawing.Point(90, 40);
			this.ProgramList.Name = "ProgramList";
			this.ProgramList.Size = new System.Drawing.Size(166, 21);
			this.ProgramList.TabIndex = 9;
			this.ProgramList.SelectedIndexChanged += new System.EventHandler(this.ProgramList_SelectedIndexChanged);
			// 
			// ScanDownBtn
			// 
			this.ScanDownBtn.Location = new System.Drawing.Point(260, 15);
			this.ScanDownBtn.Name = "ScanDownBtn";
			this.ScanDownBtn.Size = new System.Drawing.Size(40, 21);
			this.ScanDownBtn.TabIndex = 5;
			this.ScanDownBtn.Text = "&<<-";
			this.ScanDownBtn.UseVisualStyleBackColor = true;
			this.ScanDownBtn.Click += new System.EventHandler(this.ScanDownBtn_Click);
			// 
			// ScanUpBtn
			// 
			this.ScanUpBtn.Location = new System.Drawing.Point(300, 15);
			this.ScanUpBtn.Name = "ScanUpBtn";
			this.ScanUpBtn.Size = new System.Drawing.Size(40, 21);
			this.ScanUpBtn.TabIndex = 6;
			this.ScanUpBtn.Text = "->&>";
			this.ScanUpBtn.UseVisualStyleBackColor = true;
			this.ScanUpBtn.Click += new System.EventHandler(this.ScanUpBtn_Click);
			// 
			// ViewBtn
			// 
			this.ViewBtn.Enabled = false;
			this.ViewBtn.Location = new System.Drawing.Point(346, 39);
			this.ViewBtn.Name = "ViewBtn";
			this.ViewBtn.Size = new System.Drawing.Size(80, 21);
			this.ViewBtn.TabIndex = 10;
			this.ViewBtn.Text = "&View";
			this.ViewBtn.UseVisualStyleBackColor = true;
			this.ViewBtn.Click += new System.EventHandler(this.ViewBtn_Click);
			// 
			// ChannelNumberEdit
			// 
			this.ChannelNumberEdit.Location = new System.Drawing.Point(175, 15);
			this.ChannelNumberEdit.Maximum = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.ChannelNumberEdit.Name = "ChannelNumberEdit";
			this.ChannelNumberEdit.Size = new System.Drawing.Size(80, 20);
			this.ChannelNumberEdit.TabIndex = 2;
			this.ChannelNumberEdit.ValueChanged += new System.EventHandler(this.ChannelNumberEdit_ValueChanged);
			// 
			// ChannelModulationEdit
			// 
			this.ChannelModulationEdit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ChannelModulationEdit.FormattingEnabled = true;
			this.ChannelModulationEdit.Location = new System.Drawing.Point(90, 15);
			this.ChannelModulationEdit.Name = "ChannelModulationEdit";
			this.ChannelModulationEdit.Size = new System.Drawing.Size(80, 21);
			this.ChannelModulationEdit.TabIndex = 1;
			this.ChannelModulationEdit.SelectedIndexChanged += new System.EventHandler(this.ChannelModulationEdit_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16, 19);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(46, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Channel";
			// 
			// TranscodeEdit
			// 
			this.TranscodeEdit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.TranscodeEdit.FormattingEnabled = true;
			this.TranscodeEdit.Location = new System.Drawing.Point(260, 40);
			this.TranscodeEdit.Name = "TranscodeEdit";
			this.TranscodeEdit.Size = new System.Drawing.Size(80, 21);
			this.TranscodeEdit.TabIndex = 7;
			// 
			// PlotBtn
			// 
			this.PlotBtn.Location = new System.Drawing.Point(346, 15);
			this.PlotBtn.Name = "PlotBtn";
			this.PlotBtn.Size = new System.Drawing.Size(80, 21);
			this.PlotBtn.TabIndex = 3;
			this.PlotBtn.Text = "&Plot";
			this.PlotBtn.UseVisualStyleBackColor = true;
			this.PlotBtn.Visible = false;
			this.PlotBtn.Click += new System.EventHandler(this.PlotBtn_Click);
			// 
			// OobPage
			// 
			this.OobPage.Controls.Add(this.OobPlotBtn);
			this.OobPage.Controls.Add(this.groupBox4);
			this.OobPage.Location = new System.Drawing.Point(4, 22);
			this.OobPage.Name = "OobPage";
			this.OobPage.Padding = new System.Windows.Forms.Padding(3);
			this.OobPage.Size = new System.Drawing.Size(503, 415);
			this.OobPage.TabIndex = 3;
			this.OobPage.Text = "OOB";
			this.OobPage.UseVisualStyleBackColor = true;
			// 
			// OobPlotBtn
			// 
			this.OobPlotBtn.Location = new System.Drawing.Point(288, 112);
			this.OobPlotBtn.Name = "OobPlotBtn";
			this.OobPlotBtn.Size = new System.Drawing.Size(75, 23);
			this.OobPlotBtn.TabIndex = 10;
			this.OobPlotBtn.Text = "&Plot";
			this.OobPlotBtn.UseVisualStyleBackColor = true;
			this.OobPlotBtn.Visible = false;
			this.OobPlotBtn.Click += new System.EventHandler(this.OobPlotBtn_Click);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.OobSignalQualityStatusPanel);
			this.groupBox4.Controls.Add(this.OobSignalStrengthStatusPanel);
			this.groupBox4.Controls.Add(this.label11);
			this.groupBox4.Controls.Add(this.label12);
			this.groupBox4.Controls.Add(this.OobPhysicalChannelStatus);
			this.groupBox4.Controls.Add(this.label13);
			this.groupBox4.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox4.Location = new System.Drawing.Point(3, 3);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(497, 103);
			this.groupBox4.TabIndex = 3;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Status";
			// 
			// OobSignalQualityStatusPanel
			// 
			this.OobSignalQualityStatusPanel.BackColor = System.Drawing.SystemColors.Control;
			this.OobSignalQualityStatusPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.OobSignalQualityStatusPanel.Location = new System.Drawing.Point(160, 68);
			this.OobSignalQualityStatusPanel.Name = "OobSignalQualityStatusPanel";
			this.OobSignalQualityStatusPanel.Size = new System.Drawing.Size(200, 20);
			this.OobSignalQualityStatusPanel.TabIndex = 13;
			// 
			// OobSignalStrengthStatusPanel
			// 
			this.OobSignalStrengthStatusPanel.BackColor = System.Drawing.SystemColors.Control;
			this.OobSignalStrengthStatusPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.OobSignalStrengthStatusPanel.Location = new System.Drawing.Point(160, 43);
			this.OobSignalStrengthStatusPanel.Name = "OobSignalStrengthStatusPanel";
			this.OobSignalStrengthStatusPanel.Size = new System.Drawing.Size(200, 20);
			this.OobSignalStrengthStatusPanel.TabIndex = 12;
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(16, 72);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(82, 13);
			this.label11.TabIndex = 4;
			this.label11.Text = "Signal Quality %";
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(16, 47);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(90, 13);
			this.label12.TabIndex = 2;
			this.label12.Text = "Signal Strength %";
			// 
			// OobPhysicalChannelStatus
			// 
			this.OobPhysicalChannelStatus.BackColor = System.Drawing.SystemColors.Control;
			this.OobPhysicalChannelStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.OobPhysicalChannelStatus.Location = new System.Drawing.Point(160, 19);
			this.OobPhysicalChannelStatus.Name = "OobPhysicalChannelStatus";
			this.OobPhysicalChannelStatus.ReadOnly = true;
			this.OobPhysicalChannelStatus.Size = new System.Drawing.Size(200, 20);
			this.OobPhysicalChannelStatus.TabIndex = 1;
			this.OobPhysicalChannelStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(16, 22);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(88, 13);
			this.label13.TabIndex = 0;
			this.label13.Text = "Physical Channel";
			// 
			// ScriptPage
			// 
			this.ScriptPage.Controls.Add(this.ScriptApplyBtn);
			this.ScriptPage.Controls.Add(this.ScriptEdit);
			this.ScriptPage.Controls.Add(this.panel3);
			this.ScriptPage.Location = new System.Drawing.Point(4, 22);
			this.ScriptPage.Name = "ScriptPage";
			this.ScriptPage.Padding = new System.Windows.Forms.Padding(3);
			this.ScriptPage.Size = new System.Drawing.Size(503, 415);
			this.ScriptPage.TabIndex = 5;
			this.ScriptPage.Text = "Script";
			this.ScriptPage.UseVisualStyleBackColor = true;
			// 
			// ScriptApplyBtn
			// 
			this.ScriptApplyBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ScriptApplyBtn.Location = new System.Drawing.Point(420, 333);
			this.ScriptApplyBtn.Name = "ScriptApplyBtn";
			this.ScriptApplyBtn.Size = new System.Drawing.Size(75, 23);
			this.ScriptApplyBtn.TabIndex = 2;
			this.ScriptApplyBtn.Text = "Apply";
			this.ScriptApplyBtn.UseVisualStyleBackColor = true;
			this.ScriptApplyBtn.Click += new System.EventHandler(this.ScriptApplyBtn_Click);
			// 
			// ScriptEdit
			// 
			this.ScriptEdit.AcceptsReturn = true;
			this.ScriptEdit.AcceptsTab = true;
			this.ScriptEdit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.ScriptEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ScriptEdit.Location = new System.Drawing.Point(3, 3);
			this.ScriptEdit.Multiline = true;
			this.ScriptEdit.Name = "ScriptEdit";
			this.ScriptEdit.Size = new System.Drawing.Size(497, 359);
			this.ScriptEdit.TabIndex = 1;
			this.ScriptEdit.WordWrap = false;
			this.ScriptEdit.TextChanged += new System.EventHandler(this.ScriptEdit_TextChanged);
			// 
			// panel3
			// 
			this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel3.Controls.Add(this.ScriptVChannelPanel);
			this.panel3.Controls.Add(this.ScriptTargetPanel);
			this.panel3.Controls.Add(this.ScriptChannelPanel);
			this.panel3.Controls.Add(this.label21);
			this.panel3.Controls.Add(this.label20);
			this.panel3.Controls.Add(this.ScriptCmdEdit);
			this.panel3.Controls.Add(this.label16);
			this.panel3.Controls.Add(this.ScriptTunerEdit);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel3.Location = new System.Drawing.Point(3, 362);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(497, 50);
			this.panel3.TabIndex = 0;
			// 
			// ScriptVChannelPanel
			// 
			this.ScriptVChannelPanel.Controls.Add(this.ScriptVChannelAddBtn);
			this.ScriptVChannelPanel.Controls.Add(this.label23);
			this.ScriptVChannelPanel.Controls.Add(this.ScriptVChannelNumberEdit);
			this.ScriptVChannelPanel.Location = new System.Drawing.Point(224, 0);
			this.ScriptVChannelPanel.Name = "ScriptVChannelPanel";
			this.ScriptVChannelPanel.Size = new System.Drawing.Size(136, 48);
			this.ScriptVChannelPanel.TabIndex = 15;
			this.ScriptVChannelPanel.Visible = false;
			// 
			// ScriptVChannelAddBtn
			// 
			this.ScriptVChannelAddBtn.Location = new System.Drawing.Point(93, 17);
			this.ScriptVChannelAddBtn.Name = "ScriptVChannelAddBtn";
			this.ScriptVChannelAddBtn.Size = new System.Drawing.Size(35, 23);
			this.ScriptVChannelAddBtn.TabIndex = 3;
			this.ScriptVChannelAddBtn.Text = "Add";
			this.ScriptVChannelAddBtn.UseVisualStyleBackColor = true;
			this.ScriptVChannelAddBtn.Click += new System.EventHandler(this.ScriptVChannelAddBtn_Click);
			// 
			// label23
			// 
			this.label23.Location = new System.Drawing.Point(3, 3);
			this.label23.Name = "label23";
			this.label23.Size = new System.Drawing.Size(84, 13);
			this.label23.TabIndex = 13;
			this.label23.Text = "Virtual Channel";
			this.label23.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// ScriptVChannelNumberEdit
			// 
			this.ScriptVChannelNumberEdit.Location = new System.Drawing.Point(3, 19);
			this.ScriptVChannelNumberEdit.Name = "ScriptVChannelNumberEdit";
			this.ScriptVChannelNumberEdit.Size = new System.Drawing.Size(84, 20);
			this.ScriptVChannelNumberEdit.TabIndex = 2;
			this.ScriptVChannelNumberEdit.TextChanged += new System.EventHandler(this.ScriptVChannelEdit_Changed);
			// 
			// ScriptTargetPanel
			// 
			this.ScriptTargetPanel.Controls.Add(this.ScriptTargetAddBtn);
			this.ScriptTargetPanel.Controls.Add(this.label19);
			this.ScriptTargetPanel.Controls.Add(this.label18);
			this.ScriptTargetPanel.Controls.Add(this.label17);
			this.ScriptTargetPanel.Controls.Add(this.ScriptTargetProtocolEdit);
			this.ScriptTargetPanel.Controls.Add(this.ScriptTargetPortEdit);
			this.ScriptTargetPanel.Controls.Add(this.ScriptTargetAddressEdit);
			this.ScriptTargetPanel.Location = new System.Drawing.Point(224, 0);
			this.ScriptTargetPanel.Name = "ScriptTargetPanel";
			this.ScriptTargetPanel.Size = new System.Drawing.Size(267, 48);
			this.ScriptTargetPanel.TabIndex = 12;
			this.ScriptTargetPanel.Visible = false;
			// 
			// ScriptTargetAddBtn
			// 
			this.ScriptTargetAddBtn.Location = new System.Drawing.Point(218, 17);
			this.ScriptTargetAddBtn.Name = "ScriptTargetAddBtn";
			this.ScriptTargetAddBtn.Size = new System.Drawing.Size(35, 23);
			this.ScriptTargetAddBtn.TabIndex = 11;
			this.ScriptTargetAddBtn.Text = "Add";
			this.ScriptTargetAddBtn.UseVisualStyleBackColor = true;
			this.ScriptTargetAddBtn.Click += new System.EventHandler(this.ScriptTargetAddBtn_Click);
			// 
			// label19
			// 
			this.label19.Location = new System.Drawing.Point(165, 3);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(47, 13);
			this.label19.TabIndex = 14;
			this.label19.Text = "Port";
			this.label19.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label18
			// 
			this.label18.Location = new System.Drawing.Point(59, 3);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(100, 13);
			this.label18.TabIndex = 13;
			this.label18.Text = "IP Address";
			this.label18.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label17
			// 
			this.label17.Location = new System.Drawing.Point(3, 3);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(50, 13);
			this.label17.TabIndex = 12;
			this.label17.Text = "Protocol";
			this.label17.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// ScriptTargetProtocolEdit
			// 
			this.ScriptTargetProtocolEdit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ScriptTargetProtocolEdit.FormattingEnabled = true;
			this.ScriptTargetProtocolEdit.Items.AddRange(new object[] {
            "udp",
            "rtp"});
			this.ScriptTargetProtocolEdit.Location = new System.Drawing.Point(3, 19);
			this.ScriptTargetProtocolEdit.Name = "ScriptTargetProtocolEdit";
			this.ScriptTargetProtocolEdit.Size = new System.Drawing.Size(50, 21);
			this.ScriptTargetProtocolEdit.TabIndex = 8;
			this.ScriptTargetProtocolEdit.SelectedIndexChanged += new System.EventHandler(this.ScriptTargetEdit_Changed);
			// 
			// ScriptTargetPortEdit
			// 
			this.ScriptTargetPortEdit.Location = new System.Drawing.Point(165, 19);
			this.ScriptTargetPortEdit.Name = "ScriptTargetPortEdit";
			this.ScriptTargetPortEdit.Size = new System.Drawing.Size(47, 20);
			this.ScriptTargetPortEdit.TabIndex = 10;
			this.ScriptTargetPortEdit.TextChanged += new System.EventHandler(this.ScriptTargetEdit_Changed);
			// 
			// ScriptTargetAddressEdit
			// 
			this.ScriptTargetAddressEdit.Location = new System.Drawing.Point(59, 19);
			this.ScriptTargetAddressEdit.Name = "ScriptTargetAddressEdit";
			this.ScriptTargetAddressEdit.Size = new System.Drawing.Size(100, 20);
			this.ScriptTargetAddressEdit.TabIndex = 9;
			this.ScriptTargetAddressEdit.TextChanged += new System.EventHandler(this.ScriptTargetEdit_Changed);
			// 
			// ScriptChannelPanel
			// 
			this.ScriptChannelPanel.Controls.Add(this.ScriptChannelMapEdit);
			this.ScriptChannelPanel.Controls.Add(this.label24);
			this.ScriptChannelPanel.Controls.Add(this.ScriptChannelProgramEdit);
			this.ScriptChannelPanel.Controls.Add(this.ScriptChannelAddBtn);
			this.ScriptChannelPanel.Controls.Add(this.label22);
			this.ScriptChannelPanel.Controls.Add(this.ScriptChannelNumberEdit);
			this.ScriptChannelPanel.Location = new System.Drawing.Point(224, 0);
			this.ScriptChannelPanel.Name = "ScriptChannelPanel";
			this.ScriptChannelPanel.Size = new System.Drawing.Size(253, 48);
			this.ScriptChannelPanel.TabIndex = 16;
			this.ScriptChannelPanel.Visible = false;
			// 
			// ScriptChannelMapEdit
			// 
			this.ScriptChannelMapEdit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ScriptChannelMapEdit.FormattingEnabled = true;
			this.ScriptChannelMapEdit.Location = new System.Drawing.Point(4, 19);
			this.ScriptChannelMapEdit.Name = "ScriptChannelMapEdit";
			this.ScriptChannelMapEdit.Size = new System.Drawing.Size(68, 21);
			this.ScriptChannelMapEdit.TabIndex = 4;
			this.ScriptChannelMapEdit.SelectedIndexChanged += new System.EventHandler(this.ScriptChannelEdit_Changed);
			// 
			// label24
			// 
			this.label24.Location = new System.Drawing.Point(149, 3);
			this.label24.Name = "label24";
			this.label24.Size = new System.Drawing.Size(55, 13);
			this.label24.TabIndex = 17;
			this.label24.Text = "Program";
			this.label24.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// ScriptChannelProgramEdit
			// 
			this.ScriptChannelProgramEdit.Location = new System.Drawing.Point(149, 19);
			this.ScriptChannelProgramEdit.Name = "ScriptChannelProgramEdit";
			this.ScriptChannelProgramEdit.Size = new System.Drawing.Size(55, 20);
			this.ScriptChannelProgramEdit.TabIndex = 6;
			this.ScriptChannelProgramEdit.TextChanged += new System.EventHandler(this.ScriptChannelEdit_Changed);
			// 
			// ScriptChannelAddBtn
			// 
			this.ScriptChannelAddBtn.Location = new System.Drawing.Point(210, 17);
			this.ScriptChannelAddBtn.Name = "ScriptChannelAddBtn";
			this.ScriptChannelAddBtn.Size = new System.Drawing.Size(35, 23);
			this.ScriptChannelAddBtn.TabIndex = 7;
			this.ScriptChannelAddBtn.Text = "Add";
			this.ScriptChannelAddBtn.UseVisualStyleBackColor = true;
			this.ScriptChannelAddBtn.Click += new System.EventHandler(this.ScriptChannelAddBtn_Click);
			// 
			// label22
			// 
			this.label22.Location = new System.Drawing.Point(3, 3);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(140, 13);
			this.label22.TabIndex = 13;
			this.label22.Text = "Physical Channel";
			this.label22.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// ScriptChannelNumberEdit
			// 
			this.ScriptChannelNumberEdit.Location = new System.Drawing.Point(78, 19);
			this.ScriptChannelNumberEdit.Name = "ScriptChannelNumberEdit";
			this.ScriptChannelNumberEdit.Size = new System.Drawing.Size(65, 20);
			this.ScriptChannelNumberEdit.TabIndex = 5;
			this.ScriptChannelNumberEdit.TextChanged += new System.EventHandler(this.ScriptChannelEdit_Changed);
			// 
			// label21
			// 
			this.label21.Location = new System.Drawing.Point(111, 3);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(110, 13);
			this.label21.TabIndex = 14;
			this.label21.Text = "Set";
			this.label21.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label20
			// 
			this.label20.Location = new System.Drawing.Point(35, 3);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(70, 13);
			this.label20.TabIndex = 13;
			this.label20.Text = "Tuner";
			this.label20.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// ScriptCmdEdit
			// 
			this.ScriptCmdEdit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ScriptCmdEdit.FormattingEnabled = true;
			this.ScriptCmdEdit.Location = new System.Drawing.Point(111, 19);
			this.ScriptCmdEdit.Name = "ScriptCmdEdit";
			this.ScriptCmdEdit.Size = new System.Drawing.Size(110, 21);
			this.ScriptCmdEdit.TabIndex = 1;
			this.ScriptCmdEdit.SelectedIndexChanged += new System.EventHandler(this.ScriptTunerOrCmdEdit_SelectedIndexChanged);
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(3, 22);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(26, 13);
			this.label16.TabIndex = 1;
			this.label16.Text = "Add";
			// 
			// ScriptTunerEdit
			// 
			this.ScriptTunerEdit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ScriptTunerEdit.FormattingEnabled = true;
			this.ScriptTunerEdit.Location = new System.Drawing.Point(35, 19);
			this.ScriptTunerEdit.Name = "ScriptTunerEdit";
			this.ScriptTunerEdit.Size = new System.Drawing.Size(70, 21);
			this.ScriptTunerEdit.TabIndex = 0;
			this.ScriptTunerEdit.SelectedIndexChanged += new System.EventHandler(this.ScriptTunerOrCmdEdit_SelectedIndexChanged);
			// 
			// SystemPage
			// 
			this.SystemPage.Controls.Add(this.groupBox2);
			this.SystemPage.Controls.Add(this.IpAddressPanel);
			this.SystemPage.Location = new System.Drawing.Point(4, 22);
			this.SystemPage.Name = "SystemPage";
			this.SystemPage.Size = new System.Drawing.Size(503, 415);
			this.SystemPage.TabIndex = 2;
			this.SystemPage.Text = "System";
			this.SystemPage.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.FirmwareVersion);
			this.groupBox2.Controls.Add(this.UpgradeBtn);
			this.groupBox2.Controls.Add(this.UpgradeFileSelectBtn);
			this.groupBox2.Controls.Add(this.UpgradeFileEdit);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox2.Location = new System.Drawing.Point(0, 104);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(503, 79);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Upgrade";
			// 
			// FirmwareVersion
			// 
			this.FirmwareVersion.AutoSize = true;
			this.FirmwareVersion.Location = new System.Drawing.Point(12, 53);
			this.FirmwareVersion.Name = "FirmwareVersion";
			this.FirmwareVersion.Size = new System.Drawing.Size(139, 13);
			this.FirmwareVersion.TabIndex = 3;
			this.FirmwareVersion.Text = "Firmware Version: Unknown";
			// 
			// UpgradeBtn
			// 
			this.UpgradeBtn.Enabled = false;
			this.UpgradeBtn.Location = new System.Drawing.Point(407, 18);
			this.UpgradeBtn.Name = "UpgradeBtn";
			this.UpgradeBtn.Size = new System.Drawing.Size(75, 23);
			this.UpgradeBtn.TabIndex = 2;
			this.UpgradeBtn.Text = "Upgrade";
			this.UpgradeBtn.UseVisualStyleBackColor = true;
			this.UpgradeBtn.Click += new System.EventHandler(this.UpgradeBtn_Click);
			// 
			// UpgradeFileSelectBtn
			// 
			this.UpgradeFileSelectBtn.Location = new System.Drawing.Point(377, 19);
			this.UpgradeFileSelectBtn.Name = "UpgradeFileSelectBtn";
			this.UpgradeFileSelectBtn.Size = new System.Drawing.Size(24, 24);
			this.UpgradeFileSelectBtn.TabIndex = 1;
			this.UpgradeFileSelectBtn.Text = "...";
			this.UpgradeFileSelectBtn.UseVisualStyleBackColor = true;
			this.UpgradeFileSelectBtn.Click += new System.EventHandler(this.UpgradeFileSelectBtn_Click);
			// 
			// UpgradeFileEdit
			// 
			this.UpgradeFileEdit.Location = new System.Drawing.Point(15, 20);
			this.UpgradeFileEdit.Name = "UpgradeFileEdit";
			this.UpgradeFileEdit.Size = new System.Drawing.Size(356, 20);
			this.UpgradeFileEdit.TabIndex = 0;
			this.UpgradeFileEdit.TextChanged += new System.EventHandler(this.UpgradeFileEdit_TextChanged);
			// 
			// IpAddressPanel
			// 
			this.IpAddressPanel.Controls.Add(this.IpAddressDnsEdit);
			this.IpAddressPanel.Controls.Add(this.label8);
			this.IpAddressPanel.Controls.Add(this.IpAddressGatewayEdit);
			this.IpAddressPanel.Controls.Add(this.IpAddressSubnetEdit);
			this.IpAddressPanel.Controls.Add(this.IpAddressAddressEdit);
			this.IpAddressPanel.Controls.Add(this.IpAddressApplyBtn);
			this.IpAddressPanel.Controls.Add(this.label15);
			this.IpAddressPanel.Controls.Add(this.label14);
			this.IpAddressPanel.Controls.Add(this.label10);
			this.IpAddressPanel.Controls.Add(this.IpAddressStaticBtn);
			this.IpAddressPanel.Controls.Add(this.IpAddressDhcpBtn);
			this.IpAddressPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.IpAddressPanel.Location = new System.Drawing.Point(0, 0);
			this.IpAddressPanel.Name = "IpAddressPanel";
			this.IpAddressPanel.Size = new System.Drawing.Size(503, 104);
			this.IpAddressPanel.TabIndex = 4;
			this.IpAddressPanel.TabStop = false;
			this.IpAddressPanel.Text = "IP Address";
			// 
			// IpAddressDnsEdit
			// 
			this.IpAddressDnsEdit.Location = new System.Drawing.Point(165, 75);
			this.IpAddressDnsEdit.Name = "IpAddressDnsEdit";
			this.IpAddressDnsEdit.Size = new System.Drawing.Size(100, 20);
			this.IpAddressDnsEdit.TabIndex = 9;
			this.IpAddressDnsEdit.TextChanged += new System.EventHandler(this.IpAddressEdit_TextChanged);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(96, 78);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(100, 13);
			this.label8.TabIndex = 5;
			this.label8.Text = "DNS Server";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// IpAddressGatewayEdit
			// 
			this.IpAddressGatewayEdit.Location = new System.Drawing.Point(165, 56);
			this.IpAddressGatewayEdit.Name = "IpAddressGatewayEdit";
			this.IpAddressGatewayEdit.Size = new System.Drawing.Size(100, 20);
			this.IpAddressGatewayEdit.TabIndex = 8;
			this.IpAddressGatewayEdit.TextChanged += new System.EventHandler(this.IpAddressEdit_TextChanged);
			// 
			// IpAddressSubnetEdit
			// 
			this.IpAddressSubnetEdit.Location = new System.Drawing.Point(165, 37);
			this.IpAddressSubnetEdit.Name = "IpAddressSubnetEdit";
			this.IpAddressSubnetEdit.Size = new System.Drawing.Size(100, 20);
			this.IpAddressSubnetEdit.TabIndex = 7;
			this.IpAddressSubnetEdit.TextChanged += new System.EventHandler(this.IpAddressEdit_TextChanged);
			// 
			// IpAddressAddressEdit
			// 
			this.IpAddressAddressEdit.Location = new System.Drawing.Point(165, 18);
			this.IpAddressAddressEdit.Name = "IpAddressAddressEdit";
			this.IpAddressAddressEdit.Size = new System.Drawing.Size(100, 20);
			this.IpAddressAddressEdit.TabIndex = 6;
			this.IpAddressAddressEdit.TextChanged += new System.EventHandler(this.IpAddressEdit_TextChanged);
			// 
			// IpAddressApplyBtn
			// 
			this.IpAddressApplyBtn.Location = new System.Drawing.Point(407, 72);
			this.IpAddressApplyBtn.Name = "IpAddressApplyBtn";
			this.IpAddressApplyBtn.Size = new System.Drawing.Size(75, 23);
			this.IpAddressApplyBtn.TabIndex = 10;
			this.IpAddressApplyBtn.Text = "Apply";
			this.IpAddressApplyBtn.UseVisualStyleBackColor = true;
			this.IpAddressApplyBtn.Click += new System.EventHandler(this.IpAddressApplyBtn_Click);
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(96, 59);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(100, 13);
			this.label15.TabIndex = 4;
			this.label15.Text = "Gateway";
			this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(96, 40);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(97, 13);
			this.label14.TabIndex = 3;
			this.label14.Text = "Subnet Mask";
			this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(96, 21);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(100, 13);
			this.label10.TabIndex = 2;
			this.label10.Text = "IP Address";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// IpAddressStaticBtn
			// 
			this.IpAddressStaticBtn.AutoSize = true;
			this.IpAddressStaticBtn.Location = new System.Drawing.Point(15, 38);
			this.IpAddressStaticBtn.Name = "IpAddressStaticBtn";
			this.IpAddressStaticBtn.Size = new System.Drawing.Size(65, 17);
			this.IpAddressStaticBtn.TabIndex = 0;
			this.IpAddressStaticBtn.TabStop = true;
			this.IpAddressStaticBtn.Text = "Static IP";
			this.IpAddressStaticBtn.UseVisualStyleBackColor = true;
			this.IpAddressStaticBtn.CheckedChanged += new System.EventHandler(this.IpAddressStaticBtn_CheckedChanged);
			// 
			// IpAddressDhcpBtn
			// 
			this.IpAddressDhcpBtn.AutoSize = true;
			this.IpAddressDhcpBtn.Location = new System.Drawing.Point(15, 57);
			this.IpAddressDhcpBtn.Name = "IpAddressDhcpBtn";
			this.IpAddressDhcpBtn.Size = new System.Drawing.Size(55, 17);
			this.IpAddressDhcpBtn.TabIndex = 1;
			this.IpAddressDhcpBtn.TabStop = true;
			this.IpAddressDhcpBtn.Text = "DHCP";
			this.IpAddressDhcpBtn.UseVisualStyleBackColor = true;
			this.IpAddressDhcpBtn.CheckedChanged += new System.EventHandler(this.IpAddressDhcpBtn_CheckedChanged);
			// 
			// UpgradeFileDialog
			// 
			this.UpgradeFileDialog.DefaultExt = "bin";
			this.UpgradeFileDialog.Filter = "Firmware files|*.bin";
			// 
			// StatusTimer
			// 
			this.StatusTimer.Interval = 500;
			this.StatusTimer.Tick += new System.EventHandler(this.StatusTimer_Tick);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(624, 441);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.groupBox1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainForm";
			this.Text = "HDHomeRun Config GUI";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Shown += new System.EventHandler(this.MainForm_Shown);
			this.groupBox1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.tabControl.ResumeLayout(false);
			this.WebpagePage.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.TunerPage.ResumeLayout(false);
			this.TunerPanel.ResumeLayout(false);
			this.PlpsGroupBox.ResumeLayout(false);
			this.TunerStatusGroupBox.ResumeLayout(false);
			this.TunerStatusGroupBox.PerformLayout();
			this.TunerConfigurationBox.ResumeLayout(false);
			this.TunerConfigurationBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ChannelNumberEdit)).EndInit();
			this.OobPage.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.ScriptPage.ResumeLayout(false);
			this.ScriptPage.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.ScriptVChannelPanel.ResumeLayout(false);
			this.ScriptVChannelPanel.PerformLayout();
			this.ScriptTargetPanel.ResumeLayout(false);
			this.ScriptTargetPanel.PerformLayout();
			this.ScriptChannelPanel.ResumeLayout(false);
			this.ScriptChannelPanel.PerformLayout();
			this.SystemPage.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.IpAddressPanel.ResumeLayout(false);
			this.IpAddressPanel.PerformLayout();
			this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Turns the spinner value into a channel that the loaded list accepts. The number 0 is
        /// returned as is. Any number is allowed when there is no list. A number is accepted when
        /// hdhomerun_channel_number_to_frequency gives a nonzero result. Otherwise the method walks
        /// away from LastChannel to the next accepted number, clamping at Maximum and giving 0 if
        /// it runs down past 1.
        /// </summary>
        private int ChannelNumberEdit_ValueChangedGetChannelNumber()
        {
            int channel_number = Convert.ToInt32(ChannelNumberEdit.Value);
            if (channel_number == 0)
            {
                return 0;
            }

            unsafe
            {
                if (ChannelList == null)
                {
                    return channel_number;
                }
            }

            unsafe
            {
                if (Module1.hdhomerun_channel_number_to_frequency(ChannelList, (ushort)channel_number) != 0)
                {
                    return channel_number;
                }
            }

            int direction = 1;
            // The step follows the change from LastChannel. From 10 to 11, the walk goes up
            // through 12, 13 and so on. From 10 to 9, it goes down through 8, 7 and so on. An
            // unchanged value steps up.
            if ((channel_number - LastChannel) < 0)
            {
                direction = -direction;
            }

            for (channel_number += direction; channel_number > 0; channel_number += direction)
            {
                // Reaching the spinner's Maximum returns Maximum itself, without checking it
                // against the list.
                if (channel_number >= ChannelNumberEdit.Maximum)
                {
                    return Convert.ToInt32(ChannelNumberEdit.Maximum);
                }

                unsafe
                {
                    if (Module1.hdhomerun_channel_number_to_frequency(ChannelList, (ushort)channel_number) != 0)
                    {
                        return channel_number;
                    }
                }
            }

            // The downward walk ran past channel 1 without finding an accepted number.
            return 0;
        }

        /// <summary>
        /// The first scan runs once the window is shown and selects a node, so a page is filled at
        /// startup.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            Rescan(true);
        }

        private void RescanBtn_Click(object sender, EventArgs e)
        {
            Rescan(true);
        }

        /// <summary>
        /// Rebuilds the device tree without discarding nodes that still exist, so the current
        /// selection survives a rescan. When SelectDevice is true and nothing is selected, the
        /// first device's first tuner is picked, or the device itself if it has no tuners.
        /// </summary>
        private void Rescan(bool SelectDevice)
        {
            Module1.DebugCheckState();

            // Detect runs before the walk so that the Discovered flags are current.
            DeviceList.Detect();

            DeviceTreeView.BeginUpdate();

            // Mark phase: every tag is cleared, and only devices and tuners seen below set their
            // tags again.
            DeviceTreeViewClearNodeTags(DeviceTreeView.Nodes);
            for (THDHomeRunDevice device = DeviceList.DeviceFirst(); device != null; device = DeviceList.DeviceNext())
            {
                if (!device.Discovered)
                {
                    continue;
                }

                // Nodes are keyed by device and tuner Name, so an existing node is reused and only
                // its Tag is refreshed.
                TreeNode device_node = DeviceTreeView.Nodes[device.Name];
                if (device_node == null)
                {
                    device_node = DeviceTreeView.Nodes.Add(device.Name, device.Name);
                }

                for (THDHomeRunDeviceTuner tuner = device.TunerFirst(); tuner != null; tuner = device.TunerNext())
                {
                    TreeNode tuner_node = device_node.Nodes[tuner.Name];
                    if (tuner_node == null)
                    {
                        // The key stays tuner.Name, while the shown text is built from TunerIndex,
                        // for example "Tuner0".
                        tuner_node = device_node.Nodes.Add(tuner.Name, string.Format("Tuner{0:D}", tuner.TunerIndex));
                    }
                    tuner_node.Tag = tuner;
                }

                // Each tuner walk and each device walk is closed with its IterateComplete call
                // before the next step.
                device.TunerIterateComplete();

                device_node.Tag = device;
            }
            DeviceList.DeviceIterateComplete();

            // Sweep phase: nodes whose tag is still null belong to devices or tuners that are
            // gone, and they are removed.
            DeviceTreeViewDeleteNullNodeTags(DeviceTreeView.Nodes);

            // The selection is read after the sweep, so a removed node is not restored.
            TreeNode SaveSelectedNode = DeviceTreeView.SelectedNode;

            DeviceTreeView.Sort();
            DeviceTreeView.ExpandAll();
            DeviceTreeView.EndUpdate();

            if (SelectDevice && (SaveSelectedNode == null) && (DeviceTreeView.Nodes.Count > 0))
            {
                SaveSelectedNode = DeviceTreeView.Nodes[0];
                if (SaveSelectedNode.Nodes.Count > 0)
                {
                    SaveSelectedNode = SaveSelectedNode.Nodes[0];
                }
            }

            if (SaveSelectedNode != null)
            {
                DeviceTreeView.SelectedNode = SaveSelectedNode;
            }
            else
            {
                // With no selection to set, AfterSelect is called directly so the tabs and state
                // are reset for "nothing selected".
                DeviceTreeView_AfterSelect(null, null);
            }
        }

        /// <summary>
        /// The selection is cleared first, so Rescan(false) cannot reselect the failing node; with
        /// nothing selected, the rescan resets the pages through AfterSelect. The message is shown
        /// after that.
        /// </summary>
        private void CommunicationError()
        {
            DeviceTreeView.SelectedNode = null;
            Rescan(false);
            MessageBox.Show("ERROR: communication error", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Keeps ProgramList sorted by the number before each entry's colon. An identical string is
        /// left alone, and an entry with the same number has its text replaced. Otherwise the new
        /// string goes before the first larger number. For example, with entries for 3 and 5,
        /// program 4 is inserted at index 1; program 7 is appended.
        /// </summary>
        private void UpdateProgramListEntry(ushort ProgramNumber, string ProgramStr)
        {
            int i;
            for (i = 0; i < ProgramList.Items.Count; i++)
            {
                string entry = (string)ProgramList.Items[i];
                if (entry == ProgramStr)
                {
                    return;
                }

                int index = entry.IndexOf(':');
                ushort entry_program = Convert.ToUInt16(entry.Substring(0, index));
                if (entry_program == ProgramNumber)
                {
                    ProgramList.Items[i] = ProgramStr;
                    return;
                }

                if (entry_program > ProgramNumber)
                {
                    break;
                }
            }

            if (i == ProgramList.Items.Count)
            {
                ProgramList.Items.Add(ProgramStr);
            }
            else
            {
                ProgramList.Items.Insert(i, ProgramStr);
            }
        }

        private void ClearProgramList()
        {
            ProgramList.Items.Clear();
            ViewBtn.Enabled = false;
        }

        /// <summary>
        /// Selects the entry for ProgramNumber. Program 0 is ignored. Nothing happens when that
        /// program is already chosen, so SelectedIndexChanged is not raised again. The search stops
        /// at the first larger number because the list is sorted.
        /// </summary>
        private void UpdateTunerPageSelectProgram(ushort ProgramNumber)
        {
            if (ProgramNumber == 0)
            {
                return;
            }

            int index = SelectedProgramStr.IndexOf(':');
            if ((index > 0) && (Convert.ToUInt16(SelectedProgramStr.Substring(0, index)) == ProgramNumber))
            {
                return;
            }

            for (int i = 0; i < ProgramList.Items.Count; i++)
            {
                string entry = (string)ProgramList.Items[i];
                index = entry.IndexOf(':');
                ushort entry_program = Convert.ToUInt16(entry.Substring(0, index));
                if (entry_program == ProgramNumber)
                {
                    ProgramList.SelectedIndex = i;
                    return;
                }

                if (entry_program > ProgramNumber)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// StatusIndex is how many PLP boxes the caller has already filled; the remaining boxes up
        /// to index 3 are cleared. When DetailVisible is true, the group is first resized to fit
        /// the whole check list plus a 10-pixel margin.
        /// </summary>
        private void UpdateTunerPagePlpsComplete(int StatusIndex, bool DetailVisible)
        {
            if (DetailVisible)
            {
                PlpsListBox.Height = PlpsListBox.PreferredHeight;
                PlpsGroupBox.Height = PlpsListBox.Top + PlpsListBox.PreferredHeight + 10;
            }

            PlpsGroupBox.Visible = DetailVisible;

            for (; StatusIndex < 4; StatusIndex++)
            {
                UpdateStatusPlp((uint)StatusIndex, "");
            }
        }

        /// <summary>
        /// Hides the PLP group and clears all four PLP boxes.
        /// </summary>
        private void UpdateTunerPagePlpsComplete()
        {
            UpdateTunerPagePlpsComplete(0, false);
        }

        private void UpdateSystemPage()
        {
            UpdateSystemPageIpAddress();
            UpdateSystemPageFirmware();
        }

        /// <summary>
        /// The first visit goes to the root page. Later visits re-navigate the current URL. Both go
        /// through DeviceWebBrowser_Navigating, which points the host at the selected device, so
        /// after a device change the same path opens on the new device.
        /// </summary>
        private void UpdateWebpagePage()
        {
            if (DeviceWebBrowser.Url == null)
            {
                DeviceWebBrowser.Navigate("http://0.0.0.0/");
            }
            else
            {
                DeviceWebBrowser.Navigate(DeviceWebBrowser.Url);
            }
        }

        /// <summary>
        /// FirstTime loads the pages that are filled once per visit (web, script, system). The
        /// tuner and OOB pages are refreshed on every call.
        /// </summary>
        private void UpdateStatus(bool FirstTime)
        {
            if (SelectedDevice != null)
            {
                if (FirstTime)
                {
                    if (tabControl.SelectedTab == WebpagePage)
                    {
                        UpdateWebpagePage();
                    }

                    if (tabControl.SelectedTab == ScriptPage)
                    {
                        UpdateScriptPage();
                    }

                    if (tabControl.SelectedTab == SystemPage)
                    {
                        UpdateSystemPage();
                    }
                }

                if ((SelectedTuner != null) && (tabControl.SelectedTab == TunerPage))
                {
                    // This flag lets the change handlers skip retuning or restarting playback for
                    // values that only reflect the device's current state.
                    SuppressSetChannel = true;
                    UpdateTunerPage();
                    SuppressSetChannel = false;
                }

                if (tabControl.SelectedTab == OobPage)
                {
                    UpdateOobPage();
                }
            }
        }

        /// <summary>
        /// Called every 500 ms. Status is refreshed before the scan step.
        /// </summary>
        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            UpdateStatus(false);
            ScanNext();
        }

        /// <summary>
        /// Clears every per-page field and display and then loads the new page. AfterSelect also
        /// calls this directly to reset state after it changes the tabs.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Nothing is reset while the form is hidden. MainForm_Shown's rescan is the first call
            // that gets past this check.
            if (!Visible)
            {
                return;
            }

            // The timer is stopped while state is cleared, so that a tick cannot poll between the
            // reset and the first refresh.
            StatusTimer.Enabled = false;

            // clear page specific state information
            ScanStep = 0;
            SelectedProgramStr = "";
            LastChannelMap = "";
            LastChannel = -1;
            LastProgram = -1;
            ClearProgramList();
            PlpsGroupBox.Visible = false;
            PhysicalChannelStatus.Text = "";
            UpdateStatusPlp(0, "");
            UpdateStatusPlp(1, "");
            UpdateStatusPlp(2, "");
            UpdateStatusPlp(3, "");
            UpdateStatusProgressBar(SignalStrengthStatus, 0, 0, null);
            UpdateStatusProgressBar(SignalQualityStatus, 0, 0, null);
            UpdateStatusProgressBar(SymbolQualityStatus, 0, 0, null);
            NetworkRateStatus.Text = "";
            NetworkTargetStatus.Text = "";
            OobPhysicalChannelStatus.Text = "";
            UpdateStatusProgressBar(OobSignalStrengthStatus, 0, 0, null);
            UpdateStatusProgressBar(OobSignalQualityStatus, 0, 0, null);
            FirmwareVersion.Text = "Firmware Version: Unknown";
            ScriptEdit.Text = "";

            if (plotForm != null)
            {
                plotForm.Hide();
            }

            // The first-time refresh runs before the timer restarts, so the first tick sees a
            // loaded page.
            UpdateStatus(true);

            StatusTimer.Enabled = true;
        }

        /// <summary>
        /// Starts viewing the chosen program on the selected tuner. It does nothing without a
        /// tuner, without a colon after a nonempty prefix, or when the program number is 0.
        /// </summary>
        private void ViewBtn_Click(object sender, EventArgs e)
        {
            if (SelectedTuner == null)
            {
                return;
            }

            int index = SelectedProgramStr.IndexOf(':');
            if (index <= 0)
            {
                return;
            }

            // Convert.ToUInt16 throws if the text before the colon is not a number in range.
            ushort program = Convert.ToUInt16(SelectedProgramStr.Substring(0, index));
            if (program == 0)
            {
                return;
            }

            // everything is in place. go!
            PlayingTuner = SelectedTuner;

            TViewerTuneRequest Request = new TViewerTuneRequest();
            Request.Input = PlayingTuner.Input;
            Request.Tuner = PlayingTuner;
            Request.ProgramNumber = program;

            // The request gets a profile only when the device reported transcode profiles. The
            // "native" entry is sent as "none", and any other entry is sent as listed.
            if (TranscodeEdit.Enabled)
            {
                string TranscodeProfile;

                if (TranscodeEdit.Text != "native")
                {
                    TranscodeProfile = TranscodeEdit.Text;
                }
                else
                {
                    TranscodeProfile = "none";
                }

                Request.TranscodeProfile = TranscodeProfile;
            }

            ViewerManager.Start(Request);
        }

        private void UpgradeFileEdit_TextChanged(object sender, EventArgs e)
        {
            // Upgrade is possible only once a file path has been entered.
            UpgradeBtn.Enabled = (UpgradeFileEdit.Text != "");
        }

        private void UpgradeFileSelectBtn_Click(object sender, EventArgs e)
        {
            // display the dialog
            UpgradeFileDialog.ShowDialog();

            // check for cancellation
            if (UpgradeFileDialog.FileName == "")
            {
                return;
            }

            // set the file name
            UpgradeFileEdit.Text = UpgradeFileDialog.FileName;
        }

        /// <summary>
        /// The selection is always recorded. A change made by the user sets the tuner's program,
        /// and on the tuner that is playing restarts viewing with the new program.
        /// </summary>
        private void ProgramList_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedProgramStr = ProgramList.Text;

            if (SuppressSetChannel)
            {
                return;
            }

            int index = SelectedProgramStr.IndexOf(':');
            if ((SelectedTuner != null) && (index > 0) && !SetTunerVar("program", SelectedProgramStr.Substring(0, index)))
            {
                return;
            }

            if ((SelectedTuner != null) && (PlayingTuner == SelectedTuner) && ViewerManager.IsPlaying())
            {
                ViewBtn_Click(sender, e);
            }
        }

        /// <summary>
        /// Toggles the shared plot window for the tuner page. Reset is called after Show, with
        /// false from this page and true from the OOB page.
        /// </summary>
        private void PlotBtn_Click(object sender, EventArgs e)
        {
            if (plotForm == null)
            {
                plotForm = new PlotForm();
            }

            if (!plotForm.Visible)
            {
                plotForm.Show();
                plotForm.Reset(SelectedTuner, false);
            }
            else
            {
                plotForm.Hide();
            }
        }

        /// <summary>
        /// Stops all viewers and flushes pending debug output before the window closes.
        /// </summary>
        private unsafe void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            ViewerManager.Destroy();
            Module1.hdhomerun_debug_flush(Module1.dbg, 2000);
        }

        /// <summary>
        /// Same toggle as PlotBtn_Click, but Reset gets true.
        /// </summary>
        private void OobPlotBtn_Click(object sender, EventArgs e)
        {
            if (plotForm == null)
            {
                plotForm = new PlotForm();
            }

            if (!plotForm.Visible)
            {
                plotForm.Show();
                plotForm.Reset(SelectedDevice.TunerFind(SelectedDevice.Name + "-0"), true);
            }
            else
            {
                plotForm.Hide();
            }
        }

        /// <summary>
        /// Recursively sets every node's Tag to null; this is the mark phase of Rescan.
        /// </summary>
        private void DeviceTreeViewClearNodeTags(TreeNodeCollection Nodes)
        {
            foreach (TreeNode node in Nodes)
            {
                node.Tag = null;
                if (node.Nodes != null)
                {
                    DeviceTreeViewClearNodeTags(node.Nodes);
                }
            }
        }

        /// <summary>
        /// The index advances only when a node is kept, because Remove shifts the later nodes down.
        /// For example, with [A(null), B], A is removed and B is checked at index 0. Children are
        /// swept only under kept nodes.
        /// </summary>
        private void DeviceTreeViewDeleteNullNodeTags(TreeNodeCollection Nodes)
        {
            for (int i = 0; i < Nodes.Count; )
            {
                TreeNode node = Nodes[i];

                if (node.Tag == null)
                {
                    Nodes.Remove(node);
                    continue;
                }

                if (node.Nodes != null)
                {
                    DeviceTreeViewDeleteNullNodeTags(node.Nodes);
                }

                i++;
            }
        }


        /// <summary>
        /// Rebuilds the tabs for the new selection. All tabs are detached, then the device-level
        /// tabs are reattached for a device node, or only Tuner for a tuner node. Rescan also calls
        /// this with null arguments when nothing is selected.
        /// </summary>
        private void DeviceTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SelectedDevice = null;
            SelectedTuner = null;
            ChannelModulationEdit.Items.Clear();
            PlpsGroupBox.Visible = false;
            TranscodeEdit.Items.Clear();

            // The current tab is saved before the tabs are detached, since detaching changes
            // SelectedTab.
            if ((tabControl.SelectedTab != null) && (tabControl.SelectedTab != TunerPage))
            {
                LastTopLevelPage = tabControl.SelectedTab;
            }

            // Setting Parent to null removes each tab from the control, so only the tabs
            // reattached below are shown.
            WebpagePage.Parent = null;
            OobPage.Parent = null;
            ScriptPage.Parent = null;
            SystemPage.Parent = null;
            TunerPage.Parent = null;

            if (DeviceTreeView.SelectedNode == null)
            {
                tabControl_SelectedIndexChanged(sender, e);
                return;
            }

            // Only top-level nodes are devices, so a node found in the root collection is a device
            // and any other node is a tuner.
            bool IsDevice = (DeviceTreeView.Nodes.IndexOf(DeviceTreeView.SelectedNode) >= 0);

            if (IsDevice)
            {
                SelectedDevice = (THDHomeRunDevice)DeviceTreeView.SelectedNode.Tag;
            }
            else
            {
                SelectedDevice = (THDHomeRunDevice)DeviceTreeView.SelectedNode.Parent.Tag;
                SelectedTuner = (THDHomeRunDeviceTuner)DeviceTreeView.SelectedNode.Tag;
            }

            // A null tag here means the node lost its device in the last sweep. The tree is
            // rebuilt instead of the tabs being filled.
            if (SelectedDevice == null)
            {
                Rescan(false);
                return;
            }

            // Channel maps and transcode profiles come back as space-separated words, one combo
            // item per word.
            string supported_channelmaps = SelectedDevice.DetectSupportedChannelmaps();
            string[] words = supported_channelmaps.Split(new char[] { ' ' });
            for (int i = 0; i < words.Length; i++)
            {
                ChannelModulationEdit.Items.Add(words[i]);
            }

            string supported_transcode_profiles = SelectedDevice.DetectSupportedTranscodeProfiles();
            TranscodeEdit.Enabled = (supported_transcode_profiles != "");
            // An empty profile string leaves TranscodeEdit disabled. Otherwise "native" is added
            // first and selected by default.
            if (supported_transcode_profiles != "")
            {
                TranscodeEdit.Items.Add("native");
                words = supported_transcode_profiles.Split(new char[] { ' ' });
                for (int i = 0; i < words.Length; i++)
                {
                    TranscodeEdit.Items.Add(words[i]);
                }
                TranscodeEdit.SelectedIndex = 0;
            }

            // The firmware model string decides the features. "cablecard" adds the OOB tab. "tech"
            // shows the plot buttons, the IP panel and the Script tab, and names the last tab
            // "System" instead of "Upgrade".
            string firmware_model = SelectedDevice.GetFirmwareModel();
            bool cablecard_support = firmware_model.Contains("cablecard");
            bool tech_support = firmware_model.Contains("tech");

            PlotBtn.Visible = tech_support;
            OobPlotBtn.Visible = tech_support;
            IpAddressPanel.Visible = tech_support;

            string system_page_title;
            if (tech_support)
            {
                system_page_title = "System";
            }
            else
            {
                system_page_title = "Upgrade";
            }
            SystemPage.Text = system_page_title;

            if (!tech_support)
            {
                if (plotForm != null)
                {
                    plotForm.Visible = false;
                    plotForm.Close();
                    plotForm = null;
                }
            }

            if (IsDevice)
            {
                WebpagePage.Parent = tabControl;
                if (cablecard_support)
                {
                    OobPage.Parent = tabControl;
                }
                if (tech_support)
                {
                    ScriptPage.Parent = tabControl;
                }
                SystemPage.Parent = tabControl;
                // The remembered tab is reselected only if it was reattached for this device.
                if (LastTopLevelPage.Parent != null)
                {
                    tabControl.SelectedTab = LastTopLevelPage;
                }
                // The reset is called directly because reattaching tabs does not reliably raise
                // SelectedIndexChanged for the final page.
                tabControl_SelectedIndexChanged(sender, e);
            }
            else
            {
                TunerPage.Parent = tabControl;
                tabControl_SelectedIndexChanged(sender, e);
            }
        }

        private void WebpageBackBtn_Click(object sender, EventArgs e)
        {
            DeviceWebBrowser.GoBack();
        }

        private void WebpageHomeBtn_Click(object sender, EventArgs e)
        {
            // The Navigating handler rewrites this IPv4 host to the selected device's address.
            DeviceWebBrowser.Navigate("http://0.0.0.0/");
        }

        /// <summary>
        /// Sends every IPv4 navigation to the selected device, keeping its path, query and
        /// fragment. URLs with a host name pass through unchanged.
        /// </summary>
        private void DeviceWebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (e.Url.HostNameType != UriHostNameType.IPv4)
            {
                return;
            }

            unsafe
            {
                uint device_ip = Module1.hdhomerun_device_get_device_ip(SelectedDevice.hd);
                // device_ip is split high byte first: bits 31–24 give the first number and bits
                // 7–0 the last.
                string NewUrl = string.Format("http://{0:D}.{1:D}.{2:D}.{3:D}{4}{5}",
                    device_ip >> 24, (device_ip >> 16) & 0xff, (device_ip >> 8) & 0xff, device_ip & 0xff,
					e.Url.PathAndQuery, e.Url.Fragment);

                // A URL that already points at the device is allowed through. Any other URL is
                // cancelled and reissued, and the second pass then matches.
                if (e.Url.AbsoluteUri != NewUrl)
                {
                    e.Cancel = true;
                    DeviceWebBrowser.Navigate(NewUrl);
                }
            }
        }

        private void WebpageRefreshBtn_Click(object sender, EventArgs e)
        {
            DeviceWebBrowser.Refresh();
        }

        private void IpAddressDhcpBtn_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons raise CheckedChanged when the choice moves, so each handler acts
            // only when its own button becomes checked.
            if (!IpAddressDhcpBtn.Checked)
            {
                return;
            }

            IpAddressAddressEdit.Enabled = false;
            IpAddressSubnetEdit.Enabled = false;
            IpAddressGatewayEdit.Enabled = false;
            IpAddressDnsEdit.Enabled = false;
            // In DHCP mode no address fields are used, so Apply is enabled without validation.
            IpAddressApplyBtn.Enabled = true;
        }

        private void IpAddressStaticBtn_CheckedChanged(object sender, EventArgs e)
        {
            if (!IpAddressStaticBtn.Checked)
            {
                return;
            }

            IpAddressAddressEdit.Enabled = true;
            IpAddressSubnetEdit.Enabled = true;
            IpAddressGatewayEdit.Enabled = true;
            IpAddressDnsEdit.Enabled = true;

            // Returning to static mode revalidates the fields at once, so Apply reflects their
            // current text.
            IpAddressEdit_TextChanged(sender, e);
        }

        /// <summary>
        /// Colours each field black or red and enables Apply only when all four are black. The text
        /// colour serves as the validity flag.
        /// </summary>
        private void IpAddressEdit_TextChanged(object sender, EventArgs e)
        {
            Regex IpAddressRegex = new Regex(@"^[0-9]+\.[0-9]+\.[0-9]+\.[0-9]+$");

            IpAddressAddressEdit.ForeColor = IpAddressRegex.Match(IpAddressAddressEdit.Text).Success ? Color.Black : Color.Red;
            IpAddressSubnetEdit.ForeColor = IpAddressRegex.Match(IpAddressSubnetEdit.Text).Success ? Color.Black : Color.Red;
            IpAddressGatewayEdit.ForeColor = IpAddressRegex.Match(IpAddressGatewayEdit.Text).Success ? Color.Black : Color.Red;
            IpAddressDnsEdit.ForeColor = IpAddressRegex.Match(IpAddressDnsEdit.Text).Success ? Color.Black : Color.Red;

            IpAddressApplyBtn.Enabled = ((IpAddressAddressEdit.ForeColor == Color.Black) &&
            (IpAddressSubnetEdit.ForeColor == Color.Black) && (IpAddressGatewayEdit.ForeColor == Color.Black) &&
            (IpAddressDnsEdit.ForeColor == Color.Black));
        }

        /// <summary>
        /// Shows the input panel that matches the chosen command, and none until a tuner is chosen.
        /// The visible panel is then revalidated, so its Add button is current.
        /// </summary>
        private void ScriptTunerOrCmdEdit_SelectedIndexChanged(object sender, EventArgs e)
        {
            ScriptVChannelPanel.Visible = ((ScriptTunerEdit.Text != "") && (ScriptCmdEdit.Text == "Virtual Channel"));
            ScriptChannelPanel.Visible = ((ScriptTunerEdit.Text != "") && (ScriptCmdEdit.Text == "Physical Channel"));
            ScriptTargetPanel.Visible = ((ScriptTunerEdit.Text != "") && (ScriptCmdEdit.Text == "Target"));

            if (ScriptVChannelPanel.Visible)
            {
                ScriptVChannelEdit_Changed(sender, e);
            }

            if (ScriptChannelPanel.Visible)
            {
                ScriptChannelEdit_Changed(sender, e);
            }

            if (ScriptTargetPanel.Visible)
            {
                ScriptTargetEdit_Changed(sender, e);
            }
        }

        /// <summary>
        /// The address must be four dot-separated digit runs and the port all digits. Add also
        /// needs a protocol to be selected.
        /// </summary>
        private void ScriptTargetEdit_Changed(object sender, EventArgs e)
        {
            Regex IpAddressRegex = new Regex(@"^[0-9]+\.[0-9]+\.[0-9]+\.[0-9]+$");
            Regex PortNumberRegex = new Regex(@"^[0-9]+$");
            ScriptTargetAddressEdit.ForeColor = IpAddressRegex.Match(ScriptTargetAddressEdit.Text).Success ? Color.Black : Color.Red;
            ScriptTargetPortEdit.ForeColor = PortNumberRegex.Match(ScriptTargetPortEdit.Text).Success ? Color.Black : Color.Red;

            ScriptTargetAddBtn.Enabled = ((ScriptTargetProtocolEdit.Text != "") &&
                (ScriptTargetAddressEdit.ForeColor == Color.Black) && (ScriptTargetPortEdit.ForeColor == Color.Black));
        }

        private void ScriptTargetAddBtn_Click(object sender, EventArgs e)
        {
            // The first six characters of the tuner choice are skipped, and the rest is parsed as
            // the tuner number.
            int Tuner = Convert.ToInt32(ScriptTunerEdit.Text.Substring(6));

            string AddLine = string.Format("/tuner{0:D}/target {1}://{2}:{3} no_clear",
                Tuner, ScriptTargetProtocolEdit.Text, ScriptTargetAddressEdit.Text, ScriptTargetPortEdit.Text);

            string WeakInsertAfter = string.Format("/tuner{0:D}", Tuner);
            Regex DeleteRegex = new Regex(string.Format("^/tuner{0}/target\\s", Tuner));
            ScriptAddLine(AddLine, DeleteRegex, WeakInsertAfter);
        }

        private void ScriptVChannelAddBtn_Click(object sender, EventArgs e)
        {
            int Tuner = Convert.ToInt32(ScriptTunerEdit.Text.Substring(6));

            string AddLine = string.Format("/tuner{0:D}/vchannel {1}", Tuner, ScriptVChannelNumberEdit.Text);
            // Adding a virtual channel removes that tuner's vchannel, channel and program lines,
            // so only the new vchannel line remains for it.
            Regex DeleteRegex = new Regex(string.Format("^/tuner{0}/(vchannel|channel|program)\\s", Tuner));
            string WeakInsertAfter = string.Format("/tuner{0:D}", Tuner);

            ScriptAddLine(AddLine, DeleteRegex, WeakInsertAfter);
        }

        private void ScriptVChannelEdit_Changed(object sender, EventArgs e)
        {
            // Accepts "5" or "5.1". It rejects "5.", ".1" and an empty box.
            Regex NumberRegex = new Regex(@"^([0-9]+|[0-9]+\.[0-9]+)$");
            ScriptVChannelNumberEdit.ForeColor = NumberRegex.Match(ScriptVChannelNumberEdit.Text).Success ? Color.Black : Color.Red;
            ScriptVChannelAddBtn.Enabled = (ScriptVChannelNumberEdit.ForeColor == Color.Black);
        }

        /// <summary>
        /// Writes a channelmap, a "channel auto:N" line and a program line together, after removing
        /// all four channel-related line kinds for that tuner. Tuner 0 with channel 5 and program 3
        /// gives "/tuner0/channelmap {map}", "/tuner0/channel auto:5" and "/tuner0/program 3".
        /// </summary>
        private void ScriptChannelAddBtn_Click(object sender, EventArgs e)
        {
            int Tuner = Convert.ToInt32(ScriptTunerEdit.Text.Substring(6));

            List<string> AddLines = new List<string>();
            AddLines.Add(string.Format("/tuner{0:D}/channelmap {1}", Tuner, ScriptChannelMapEdit.Text));
            AddLines.Add(string.Format("/tuner{0:D}/channel auto:{1}", Tuner, ScriptChannelNumberEdit.Text));
            AddLines.Add(string.Format("/tuner{0:D}/program {1}", Tuner, ScriptChannelProgramEdit.Text));
            Regex DeleteRegex = new Regex(string.Format("^/tuner{0}/(channelmap|channel|program|vchannel)\\s", Tuner));
            string WeakInsertAfter = string.Format("/tuner{0:D}", Tuner);

            ScriptAddLines(AddLines, DeleteRegex, WeakInsertAfter);
        }

        private void ScriptChannelEdit_Changed(object sender, EventArgs e)
        {
            // Channel and program must be digits only, and a channel map must be selected, before
            // Add is enabled.
            Regex NumberRegex = new Regex(@"^[0-9]+$");
            ScriptChannelNumberEdit.ForeColor = NumberRegex.Match(ScriptChannelNumberEdit.Text).Success ? Color.Black : Color.Red;
            ScriptChannelProgramEdit.ForeColor = NumberRegex.Match(ScriptChannelProgramEdit.Text).Success ? Color.Black : Color.Red;

            ScriptChannelAddBtn.Enabled = ((ScriptChannelMapEdit.Text != "") &&
                (ScriptChannelNumberEdit.ForeColor == Color.Black) && (ScriptChannelProgramEdit.ForeColor == Color.Black));
        }

        private void ScriptAddLine(string AddLine, Regex DeleteRegex, string WeakInsertAfter)
        {
            List<string> AddLines = new List<string>();
            AddLines.Add(AddLine);

            ScriptAddLines(AddLines, DeleteRegex, WeakInsertAfter);
        }

        private void ScriptAddLines(List<string> AddLines, Regex DeleteRegex, string WeakInsertAfter)
        {
            int insert_point = -1;
            {
                List<string> lines = new List<string>();

                foreach (string line in ScriptEdit.Lines)
                {
                    if (DeleteRegex.Match(line).Success)
                    {
                        // The insert point is the count of kept lines at the first matched line.
                        if (insert_point < 0)
                        {
                            insert_point = lines.Count;
                        }

                        continue;
                    }

                    lines.Add(line);
                }

                // With nothing removed, the block goes after the last line that starts with
                // WeakInsertAfter.
                if (insert_point < 0)
                {
                    for (int i = 0; i < lines.Count; i++)
                    {
                        if (lines[i].StartsWith(WeakInsertAfter))
                        {
                            insert_point = i + 1;
                        }
                    }
                }

                // As a last resort, the block goes at the end, above any trailing blank lines.
                if (insert_point < 0)
                {
                    insert_point = lines.Count;
                    while (insert_point > 0)
                    {
                        if (lines[insert_point - 1] != "")
                        {
                            break;
                        }
                        insert_point--;
                    }
                }

                foreach (string AddLine in AddLines)
                {
                    lines.Insert(insert_point++, AddLine);
                }

                string NewScript = "";
                foreach (string ss in lines)
                {
                    NewScript += ss + "\r\n";
                }

                // Lines are joined with CRLF and the final CRLF is dropped. There is always at
                // least one line here, so the cut is in range.
                ScriptEdit.Text = NewScript.Substring(0, NewScript.Length - 2);
            }
        }

        /// <summary>
        /// Apply is enabled only if every line is blank, or, after removing any '#' comment, is a
        /// non-space word followed by whitespace and more text. For example, "/tuner0/channel
        /// auto:5" passes and a bare "/tuner0/channel" fails. Text changes made in code also set
        /// ScriptModified.
        /// </summary>
        private void ScriptEdit_TextChanged(object sender, EventArgs e)
        {
            Regex r = new Regex(@"^(\S+\s+.+|\s*)$");
            bool NewScriptApplyBtnEnable = true;

            foreach (string s in ScriptEdit.Lines)
            {
                string t = s;
                int k = t.IndexOf('#');
                if (k >= 0)
                {
                    t = t.Substring(0, k);
                }

                if (!r.Match(t).Success)
                {
                    NewScriptApplyBtnEnable = false;
                }
            }

            ScriptApplyBtn.Enabled = NewScriptApplyBtnEnable;
            ScriptModified = true;
        }

        /// <summary>
        /// While the Script tab is open, a new tree selection is cancelled unless
        /// ScriptBeforeLeaveEvent allows leaving.
        /// </summary>
        private void DeviceTreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (tabControl.SelectedTab == ScriptPage)
            {
                e.Cancel = !ScriptBeforeLeaveEvent();
            }
        }

        /// <summary>
        /// Returns true when leaving is allowed. An unmodified script leaves silently. An invalid
        /// script offers only discard (OK) or stay (Cancel). A valid one offers Yes to apply and
        /// leave, No to leave without applying, and Cancel to stay.
        /// </summary>
        private bool ScriptBeforeLeaveEvent()
        {
            if (!ScriptModified)
            {
                return true;
            }

            if (!ScriptApplyBtn.Enabled)
            {
                if (MessageBox.Show("Script invalid - discard changes?", Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                {
                    return false;
                }
                return true;
            }

            DialogResult ret = MessageBox.Show("Save and execute changes?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (ret == DialogResult.Cancel)
            {
                return false;
            }

            if (ret == DialogResult.Yes)
            {
                ScriptApplyBtn_Click(null, null);
            }

            return true;
        }

        private GroupBox groupBox1;
        private Button RescanBtn;
        private TabControl tabControl;
        private TabPage TunerPage;
        private TabPage SystemPage;
        private GroupBox groupBox2;
        private TextBox UpgradeFileEdit;
        private OpenFileDialog UpgradeFileDialog;
        private Button UpgradeBtn;
        private Button UpgradeFileSelectBtn;
        private Panel TunerPanel;
        private GroupBox TunerStatusGroupBox;
        private TextBox NetworkRateStatus;
        private Label label6;
        private Label label5;
        private Label label4;
        private Label label3;
        private TextBox PhysicalChannelStatus;
        private Label label2;
        /// <summary>
        /// These five bars are the targets of UpdateStatusProgressBar. A tab change resets each one
        /// to position 0 with colour 0.
        /// </summary>
        private SignalStatusControl SignalStrengthStatus;
        private SignalStatusControl SignalQualityStatus;
        private SignalStatusControl SymbolQualityStatus;
        private SignalStatusControl OobSignalStrengthStatus;
        private SignalStatusControl OobSignalQualityStatus;
        private GroupBox TunerConfigurationBox;
        private Button ViewBtn;
        private NumericUpDown ChannelNumberEdit;
        private ComboBox ChannelModulationEdit;
        private Label label1;
        private System.Windows.Forms.Timer StatusTimer;
        private Label FirmwareVersion;
        private Button ScanDownBtn;
        private Button ScanUpBtn;
        private Label label9;
        private ComboBox ProgramList;
        private Panel SignalStrengthStatusPanel;
        private Panel SymbolQualityStatusPanel;
        private Panel SignalQualityStatusPanel;
        private Button PlotBtn;
        private TabPage OobPage;
        private GroupBox groupBox4;
        private Button OobPlotBtn;
        private Panel OobSignalQualityStatusPanel;
        private Panel OobSignalStrengthStatusPanel;
        private Label label11;
        private Label label12;
        private TextBox OobPhysicalChannelStatus;
        private Label label13;
        private Panel panel1;
        private TreeView DeviceTreeView;
        private TabPage WebpagePage;
        private WebBrowser DeviceWebBrowser;
        private Panel panel2;
        private Button WebpageBackBtn;
        private Button WebpageHomeBtn;
        private Button WebpageRefreshBtn;
        private TextBox NetworkTargetStatus;
        private Label label7;
        private ComboBox TranscodeEdit;
        private GroupBox IpAddressPanel;
        private RadioButton IpAddressStaticBtn;
        private RadioButton IpAddressDhcpBtn;
        private Label label15;
        private Label label14;
        private Label label10;
        private TextBox IpAddressGatewayEdit;
        private TextBox IpAddressSubnetEdit;
        private TextBox IpAddressAddressEdit;
        private Button IpAddressApplyBtn;
        private TabPage ScriptPage;
        private TextBox ScriptEdit;
        private Panel panel3;
        private ComboBox ScriptTunerEdit;
        private ComboBox ScriptCmdEdit;
        private Label label16;
        private Panel ScriptTargetPanel;
        private ComboBox ScriptTargetProtocolEdit;
        private TextBox ScriptTargetPortEdit;
        private TextBox ScriptTargetAddressEdit;
        private Label label19;
        private Label label18;
        private Label label17;
        private Button ScriptTargetAddBtn;
        private Label label21;
        private Label label20;
        private Panel ScriptVChannelPanel;
        private Button ScriptVChannelAddBtn;
        private Label label23;
        private TextBox ScriptVChannelNumberEdit;
        private Panel ScriptChannelPanel;
        private Label label24;
        private TextBox ScriptChannelProgramEdit;
        private Button ScriptChannelAddBtn;
        private Label label22;
        private TextBox ScriptChannelNumberEdit;
        private ComboBox ScriptChannelMapEdit;
        private Button ScriptApplyBtn;
        private TextBox Plp3Status;
        private TextBox Plp2Status;
        private TextBox Plp1Status;
        private TextBox Plp0Status;
        private GroupBox PlpsGroupBox;
        private CheckedListBox PlpsListBox;
        private TextBox IpAddressDnsEdit;
        private Label label8;

        /// <summary>
        /// Holds designer components such as StatusTimer. Dispose releases them when disposing is
        /// true.
        /// </summary>
        private System.ComponentModel.IContainer components;
    }
}
