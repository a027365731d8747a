/*
 * A fixed-size window that shows a 513 by 513 constellation plot for one tuner, with a progress
 * bar under it. Reset binds a tuner and OOB flag, clears the modulation and the sample index and
 * count held in Module1, and starts both timers. Every 500 ms DisplayTimer copies
 * Module1.PlotSampleCount into the progress bar and invalidates the plot. Each repaint builds a
 * new bitmap whose grid spacing is chosen from the modulation string. A user close only hides the
 * window, and visibility switches both timers on or off.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace hdhomerun
{
    public partial class PlotForm : Form
    {
        protected THDHomeRunDeviceTuner Dev;
        /// <summary>
        /// A null value draws only the border grid with no plotted samples.
        /// </summary>
        protected String Modulation;
        protected bool OobMode;
        private PictureBox PlotBox;
        private Timer SampleTimer;
        private Timer DisplayTimer;
        private ProgressBar PlotProgress;
        private System.ComponentModel.IContainer components;

        public PlotForm()
        {
            bool constructed = false;
            try
            {
                this.InitializeComponent();
                this.Dev = null;
                this.Modulation = null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        private void DisposeComponents()
        {
            if (this.components != null)
                this.components.Dispose();
        }

        /// <summary>
        /// Clears the shared counters before invalidating so the next paint starts empty.
        /// DisplayTimer_Tick assigns PlotSampleCount directly to the progress bar, so the count
        /// must stay between 0 and the 8192 maximum set here.
        /// </summary>
        public void Reset(THDHomeRunDeviceTuner Dev, bool OobMode)
        {
            this.Dev = Dev;
            this.OobMode = OobMode;
            this.Modulation = null;
            Module1.PlotSampleIndex = 0;
            Module1.PlotSampleCount = 0;
            this.PlotBox.Invalidate();
            this.PlotProgress.Value = 0;
            this.PlotProgress.Maximum = 8192;
            this.SampleTimer.Enabled = true;
            this.DisplayTimer.Enabled = true;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlotForm));
            this.PlotBox = new System.Windows.Forms.PictureBox();
            this.SampleTimer = new System.Windows.Forms.Timer(this.components);
            this.DisplayTimer = new System.Windows.Forms.Timer(this.components);
            this.PlotProgress = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.PlotBox)).BeginInit();
            this.SuspendLayout();
            // 
            // PlotBox
            // 
            this.PlotBox.Location = new System.Drawing.Point(3, 3);
            this.PlotBox.Name = "PlotBox";
            this.PlotBox.Size = new System.Drawing.Size(513, 513);
            this.PlotBox.TabIndex = 1;
            this.PlotBox.TabStop = false;
            this.PlotBox.Paint += new System.Windows.Forms.PaintEventHandler(this.PlotBox_Paint);
            // 
            // SampleTimer
            // 
            this.SampleTimer.Tick += new System.EventHandler(this.SampleTimer_Tick);
            // 
            // DisplayTimer
            // 
            this.DisplayTimer.Interval = 500;
            this.DisplayTimer.Tick += new System.EventHandler(this.DisplayTimer_Tick);
            // 
            // PlotProgress
            // 
            this.PlotProgress.ForeColor = System.Drawing.SystemColors.ControlText;
            this.PlotProgress.Location = new System.Drawing.Point(3, 517);
            this.PlotProgress.Name = "PlotProgress";
            this.PlotProgress.Size = new System.Drawing.Size(513, 12);
            this.PlotProgress.Step = 1;
            this.PlotProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.PlotProgress.TabIndex = 15;
            // 
            // PlotForm
            // 
            base.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(519, 531);
            this.Controls.Add(this.PlotProgress);
            this.Controls.Add(this.PlotBox);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            base.Icon = ((System.Drawing.Icon)resources.GetObject("$this.Icon"));
            base.MaximizeBox = false;
            base.Name = "PlotForm";
            this.Text = "HDHomeRun Config - Constellation Plot";
            base.VisibleChanged += new System.EventHandler(this.PlotForm_VisibleChanged);
            base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PlotForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.PlotBox)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Draws vertical lines at X = 0, spacing, 2*spacing and so on up to 512, then horizontal
        /// lines the same way. For example, spacing 64 gives nine lines at 0, 64, …, 512, and
        /// spacing 512 gives only the two edges, which is a border. Spacing must be positive, or
        /// the outer loop never advances. Index 512 is valid because the bitmap is 513 pixels wide.
        /// </summary>
        private void OutputDrawGrid(Bitmap Output, int GridSpacingX, int GridSpacingY)
        {
            int Y;
            int X = 0;

            // Do-while loops always draw the line at 0 first, so even the largest spacing still
            // produces the left and top edges.
            do
            {
                Y = 0;
                do
                {
                    Output.SetPixel(X, Y, Color.White);
                    ++Y;
                }
                while (Y <= 512);
                X += GridSpacingX;
            }
            while (X <= 512);

            Y = 0;
            do
            {
                X = 0;
                do
                {
                    Output.SetPixel(X, Y, Color.White);
                    ++X;
                }
                while (X <= 512);
                Y += GridSpacingY;
            }
            while (Y <= 512);
        }

        private void PlotBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // A fresh bitmap is built on every paint and disposed after it is drawn, so nothing
            // carries over between frames.
            Bitmap bitmap = new Bitmap(513, 513);

            switch (Modulation)
            {
                case null:
                    OutputDrawGrid(bitmap, 512, 512);
                    break;

                default:
                    // The first substring that matches wins, so the order of these checks decides
                    // the grid. qam128 and qam256 share a spacing of 32, and an unrecognised
                    // modulation falls through to the border-only grid.
                    if (Modulation.Contains("8vsb"))
                    {
                        OutputDrawGrid(bitmap, 64, 512);
                        OutputDraw8vsb(bitmap);
                        break;
                    }
                    if (Modulation.Contains("qam16"))
                    {
                        OutputDrawGrid(bitmap, 128, 128);
                        OutputDrawQam(bitmap);
                        break;
                    }
                    if (Modulation.Contains("qam64"))
                    {
                        OutputDrawGrid(bitmap, 64, 64);
                        OutputDrawQam(bitmap);
                        break;
                    }
                    if (Modulation.Contains("qam128"))
                    {
                        OutputDrawGrid(bitmap, 32, 32);
                        OutputDrawQam(bitmap);
                        break;
                    }
                    if (Modulation.Contains("qam256"))
                    {
                        OutputDrawGrid(bitmap, 32, 32);
                        OutputDrawQam(bitmap);
                        break;
                    }
                    if (Modulation.Contains("oob"))
                    {
                        OutputDrawGrid(bitmap, 256, 256);
                        OutputDrawQam(bitmap);
                        break;
                    }
                    OutputDrawGrid(bitmap, 512, 512);
                    break;
            }

            e.Graphics.DrawImage(bitmap, 0, 0, 513, 513);
            bitmap.Dispose();
        }

        private void PlotForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Hiding the window and cancelling the close keeps the form and its state alive for
            // reuse. Other close reasons, such as application shutdown, are let through.
            if (e.CloseReason == CloseReason.UserClosing && this.Visible)
            {
                this.Visible = false;
                e.Cancel = true;
            }
        }

        private void DisplayTimer_Tick(object sender, System.EventArgs e)
        {
            // Refreshes at the 500 ms interval set in InitializeComponent.
            this.PlotProgress.Value = Module1.PlotSampleCount;
            this.PlotBox.Invalidate();
        }

        private void PlotForm_VisibleChanged(object sender, System.EventArgs e)
        {
            // Both timers run only while the window is shown, so a user close, which only hides
            // it, also stops them.
            this.SampleTimer.Enabled = this.Visible;
            this.DisplayTimer.Enabled = this.Visible;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
