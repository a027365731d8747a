/*
 * A user control that paints a horizontal bar in BarColor, filled from the left edge to Position
 * percent of the control's width, with the control's Text centred over it in ForeColor. The
 * Position and BarColor setters store the new value and repaint only when it differs from the
 * current one. If setup in the constructor throws, the base control is disposed before the
 * exception propagates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SignalStatus
{
    public class SignalStatusControl : UserControl
    {
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Percent of the width to fill, with no range check: a value of 150 on a 175-pixel control
        /// gives a 262-pixel bar, and a negative value draws no bar.
        /// </summary>
        protected Int32 FPosition;
        protected System.Drawing.Color FBarColor;

        public SignalStatusControl()
        {
            // Stays false if InitializeComponent or a field assignment throws, so the finally
            // block disposes the half-built control while the exception still reaches the caller.
            bool constructed = false;
            try
            {
                this.InitializeComponent();

                this.FPosition = 0;
                this.FBarColor = System.Drawing.Color.Black;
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            base.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            base.Name = "SignalStatusControl";
            this.Size = new System.Drawing.Size(175, 20);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SignalStatusControl_Paint);

            this.ResumeLayout(false);

        }
        #endregion

        public Int32 Position
        {
            get
            {
                 return this.FPosition;
            }
            set
            {
                // Comparing first skips the repaint when the same value is assigned again, which
                // matters for callers that set Position on every update.
                if (this.FPosition != value)
                {
                    this.FPosition = value;
                    this.Invalidate();
                }
            }
        }

        public Color BarColor
        {
            get
            {
                 return this.FBarColor;
            }
            set
            {
                if (this.FBarColor == value)
                {
                    return;
                }
                this.FBarColor = value;
                this.Invalidate();
            }
        }

        private void SignalStatusControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            double Width = this.Width;
            double Height = this.Height;
            // Dividing by 100.0 keeps the arithmetic in floating point, because integer division
            // would give 0 for every Position under 100; for example, Position 40 on a 175-wide
            // control gives 0.4 * 175 = 70 pixels.
            Int32 BarWidth = (Int32)(this.Position / 100.0 * Width);
            // A zero or negative width skips the fill entirely, so only the text is drawn.
            if (BarWidth > 0)
            {
                System.Drawing.Brush barBrush = new System.Drawing.SolidBrush(this.BarColor);
                e.Graphics.FillRectangle(barBrush, 0, 0, BarWidth, this.Height);
                barBrush.Dispose();
            }

            System.Drawing.Brush brush = new System.Drawing.SolidBrush(this.ForeColor);
            System.Drawing.SizeF Size = e.Graphics.MeasureString(this.Text, this.Font);
            // Centres the measured text; for example, text 50 wide on the 175-wide default gives X
            // = 87.5 - 25 = 62.5.
            double StringX = Width / 2 - Size.Width / 2;
            double StringY = Height / 2 - Size.Height / 2;
            e.Graphics.DrawString(this.Text, this.Font, brush, (Single)StringX, (Single)StringY);
            brush.Dispose();
        }

        /// <summary>
        /// The components are released before the base control, and the finally block still runs
        /// the base dispose if releasing them throws.
        /// </summary>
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
