using System;

namespace hdhomerun
{
    public unsafe class TViewerVLC : TViewerExe
    {
        protected hdhomerun_sock_t* StreamSock;
        protected UInt64 StartTime;
        protected UInt64 NextDebugTime;

        public static string GetExeName()
        {
            string InstallDir = Module1.RegistryGetValueString("HKEY_LOCAL_MACHINE\\SOFTWARE\\VideoLAN\\VLC", "");
            if (InstallDir == null)
                return null;

            if (!System.IO.File.Exists(InstallDir))
                return null;

            return InstallDir;
        }

        public static bool IsInstalled()
        {
            return GetExeName() != null;
        }

        protected override String ViewerThreadGetCommandLine(TViewerTuneRequest TuneRequest)
        {
            string CmdOptions = "--deinterlace=-1";
            string CmdLine = String.Format("{0} {1} udp://@127.0.0.1:{2:D}", ViewerExeName, CmdOptions, 5000);

            GC.KeepAlive(this);
            return CmdLine;
        }

        protected override bool ViewerThreadStartPlaying(TViewerTuneRequest TuneRequest)
        {
            if (!base.ViewerThreadStartPlaying(TuneRequest))
                return false;

            if (Module1.hdhomerun_device_stream_start(hd) <= 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            UInt64 CurrentTime = Module1.getcurrenttime();
            this.StartTime = CurrentTime;
            this.NextDebugTime = CurrentTime + 1000;
            return true;
        }

        protected override void ViewerThreadStopPlaying()
        {
            hdhomerun_device_t* device = hd;
            if (device != null)
                Module1.hdhomerun_device_stream_stop(device);

            base.ViewerThreadStopPlaying();
        }
    }
}
