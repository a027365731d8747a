/*
 * A viewer that starts VLC listening for UDP on local port 5000 and relays the tuner's stream to
 * that port itself. ViewerThreadStartPlaying starts the device stream, creates a UDP socket if
 * none exists, and records the timing baseline. ViewerThreadPlaying then loops, receiving chunks
 * from the device, sending them to the player and logging the byte total about once a second.
 * ViewerThreadStopPlaying stops the device stream and destroys the socket before the base class
 * cleans up.
 */
using System;

namespace hdhomerun
{
    public unsafe class TViewerVLC : TViewerExe
    {
        /// <summary>
        /// Null means no relay is running, and ViewerThreadPlaying falls back to the base loop in
        /// that case.
        /// </summary>
        protected hdhomerun_sock_t* StreamSock;
        protected UInt64 StartTime;
        protected UInt64 NextDebugTime;

        public TViewerVLC(string Title) : base(Title, GetExeName(), "vlc: ") { }

        public static string GetExeName()
        {
            // The executable path is read from this key using an empty value name. A missing value
            // or a path to a file that does not exist yields null, which makes IsInstalled false.
            string ExeName = Module1.RegistryGetValueString("HKEY_LOCAL_MACHINE\\SOFTWARE\\VideoLAN\\VLC", "");
            if (ExeName == null)
                return null;

            if (!System.IO.File.Exists(ExeName))
                return null;

            return ExeName;
        }

        public static bool IsInstalled()
        {
            return GetExeName() != null;
        }

        protected override String ViewerThreadGetCommandLine(TViewerTuneRequest TuneRequest)
        {
            string CmdOptions = "--deinterlace=-1";
            return String.Format("{0} {1} udp://@127.0.0.1:{2:D}", ViewerExeName, CmdOptions, 5000);
        }

        protected override bool ViewerThreadStartPlaying(TViewerTuneRequest TuneRequest)
        {
            if (!base.ViewerThreadStartPlaying(TuneRequest))
                return false;

            // A result of zero or less counts as failure, and no socket is created in that case.
            if (Module1.hdhomerun_device_stream_start(hd) <= 0)
            {
                return false;
            }

            // An existing socket is reused, so a second start without a stop does not create
            // another one.
            if (StreamSock == null)
                StreamSock = Module1.hdhomerun_sock_create_udp();

            UInt64 CurrentTime = Module1.getcurrenttime();
            this.StartTime = CurrentTime;
            // The first debug line is due one second after the start.
            this.NextDebugTime = CurrentTime + 1000;
            return true;
        }

        /// <summary>
        /// Forwards the device's stream to the player's port until the request changes.
        /// </summary>
        protected override void ViewerThreadPlaying()
        {
            if (StreamSock == null)
            {
                base.ViewerThreadPlaying();
                return;
            }

            UInt64 Bytes = 0;
            while (!NewTuneRequestPending && ViewerThreadRunState)
            {
                // Asks for at most 1 << 20 = 1,048,576 bytes per call.
                byte[] Data = Module1.hdhomerun_device_stream_recv(hd, 1 << 20);
                // Sends to the same loopback address and port given to VLC on its command line.
                // When nothing arrives or the send fails, the loop sleeps 16 ms instead of
                // spinning, and those bytes are not counted.
                if (Data.Length > 0 && Module1.hdhomerun_sock_sendto(StreamSock, 0x7F000001, 5000, Data))
                    Bytes += (UInt64)Data.Length;
                else
                    ViewerThreadSleep(16);

                UInt64 CurrentTime = Module1.getcurrenttime();
                // Bytes is a running total from the start of the loop, and the elapsed time is
                // measured from StartTime, so each line reports cumulative figures.
                if (CurrentTime >= NextDebugTime)
                {
                    Module1.hdhomerun_debug_printf(Module1.dbg, "stream: {0} bytes in {1} ms", Bytes, CurrentTime - StartTime);
                    NextDebugTime = CurrentTime + 1000;
                }
            }

            // The interrupt that ended the loop is taken here, not in the next blocking call.
            ViewerThreadSleep(0);
        }

        /// <summary>
        /// The device stream is stopped before the socket it feeds is destroyed, and both happen
        /// before the base class cleans up.
        /// </summary>
        protected override void ViewerThreadStopPlaying()
        {
            if (hd != null)
                Module1.hdhomerun_device_stream_stop(hd);

            if (StreamSock != null)
            {
                Module1.hdhomerun_sock_destroy(StreamSock);
                StreamSock = null;
            }

            base.ViewerThreadStopPlaying();
        }
    }
}
