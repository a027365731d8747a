using System;
using System.Drawing;
using System.Text.RegularExpressions;
using static hdhomerun.Module1;

namespace hdhomerun
{
    public partial class PlotForm
    {
        /// <summary>
        /// Gathers the device's constellation samples ("I,Q" pairs from -256 to 255) for the tuner,
        /// or for the OOB channel in OobMode, while it is locked; the lock sets Modulation.
        /// </summary>
        private unsafe void SampleTimer_Tick(object sender, EventArgs e)
        {
            if (Dev == null)
            {
                return;
            }

            string prefix = OobMode ? "/oob" : string.Format("/tuner{0:D}", Dev.TunerIndex);
            string status, samples, error;
            if (hdhomerun_device_get_var(Dev.hd, prefix + "/status", out status, out error) <= 0)
            {
                return;
            }
            Match lock_match = Regex.Match(status, @"lock=(\S+)");
            if (!lock_match.Success || (lock_match.Groups[1].Value == "none"))
            {
                Modulation = null;
                return;
            }
            Modulation = OobMode ? "oob" : lock_match.Groups[1].Value;

            if (hdhomerun_device_get_var(Dev.hd, prefix + "/plotsample", out samples, out error) <= 0)
            {
                return;
            }
            foreach (string sample in samples.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] iq = sample.Split(',');
                PlotSamples[PlotSampleIndex] = new Point(Convert.ToInt32(iq[0]), Convert.ToInt32(iq[1]));
                PlotSampleIndex = (PlotSampleIndex + 1) % PlotSamples.Length;
                PlotSampleCount = Math.Min(PlotSampleCount + 1, PlotSamples.Length);
            }
        }

        /// <summary>
        /// A sample value from -256 to 255 as a pixel from 0 to 512, clamped to the picture.
        /// </summary>
        private static int PlotPosition(int Value)
        {
            return Math.Max(0, Math.Min(512, Value + 256));
        }

        /// <summary>
        /// 8VSB carries its symbol in I alone: each sample is placed across by I and down by its
        /// place in the store.
        /// </summary>
        private void OutputDraw8vsb(Bitmap Output)
        {
            for (int i = 0; i < PlotSampleCount; i++)
            {
                Output.SetPixel(PlotPosition(PlotSamples[i].X), i % 513, Color.Yellow);
            }
        }

        /// <summary>
        /// QAM and OOB samples are placed across by I and up by Q.
        /// </summary>
        private void OutputDrawQam(Bitmap Output)
        {
            for (int i = 0; i < PlotSampleCount; i++)
            {
                Output.SetPixel(PlotPosition(PlotSamples[i].X), PlotPosition(-PlotSamples[i].Y), Color.Yellow);
            }
        }
    }
}
