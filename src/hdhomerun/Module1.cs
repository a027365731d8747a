using System;
using System.Diagnostics;
using System.Drawing;
using Microsoft.Win32;

namespace hdhomerun
{
    public static unsafe partial class Module1
    {
        public static hdhomerun_debug_t* dbg;

        /// <summary>
        /// The constellation samples gathered by PlotForm: PlotSampleIndex is where the next one
        /// goes, PlotSampleCount how many the store holds.
        /// </summary>
        public static int PlotSampleIndex;
        public static int PlotSampleCount;
        public static readonly Point[] PlotSamples = new Point[8192];

        public static string RegistryGetValueString(string KeyName, string ValueName)
        {
            return Registry.GetValue(KeyName, ValueName, null) as string;
        }

        public static string CStringToSystemString(sbyte* Str)
        {
            return new string(Str);
        }

        public static UInt64 getcurrenttime()
        {
            return (UInt64)(Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000));
        }

        /// <summary>
        /// The registry value DebugLog names the file for the library's debug log; without it the
        /// log is off.
        /// </summary>
        public static void DebugCheckState()
        {
            string FileName = RegistryGetValueString("HKEY_LOCAL_MACHINE\\SOFTWARE\\Bririfen\\HDHomeRun", "DebugLog");
            if (string.IsNullOrEmpty(FileName))
            {
                hdhomerun_debug_disable(dbg);
                return;
            }
            hdhomerun_debug_set_filename(dbg, FileName);
            hdhomerun_debug_enable(dbg);
        }
    }
}
