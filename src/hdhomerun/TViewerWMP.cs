using System;

namespace hdhomerun
{
    public class TViewerWMP : TViewerExe
    {
        public TViewerWMP(string Title) : base(Title, GetExeName(), "wmp: ") { }

        public static string GetExeName()
        {
            String InstallDir = Module1.RegistryGetValueString("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\MediaPlayer", "Installation Directory");
            if (InstallDir == null)
                return null;

            string ExeName = InstallDir + "\\wmplayer.exe";
            // A missing directory value or file yields null, so IsInstalled reports false.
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
            return String.Format("{0} hdhomerun://{1}/current", ViewerExeName, TuneRequest.Tuner.Name);
        }
    }
}
