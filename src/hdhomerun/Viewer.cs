/*
 * Chooses a viewer and, through TViewerExe, drives an external player from an HDHomeRun tuner.
 * Start only stores a tune request under the writer lock and interrupts the background viewer
 * thread. The work happens later on that thread. ViewerThreadStartPlaying creates a fresh device
 * handle, takes the tuner's lock key, sets the transcode profile and program, and then starts the
 * player process unless one is already running and may be kept. The player's process id lives in
 * an unmanaged block that StopExe frees. InuseForm asks the user before another client's lock key
 * is forced.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using static hdhomerun.Module1;

namespace hdhomerun
{
  /// <summary>
  /// Holds only the player's process id; ViewerExeProcess points to an unmanaged copy of it,
  /// allocated in ViewerThreadStartPlaying and freed in StopExe.
  /// </summary>
  public struct _PROCESS_INFORMATION
  {
    public int dwProcessId;
  }

  public partial class TViewerManager
  {
    /// <summary>
    /// VLC is chosen over WMP when both are installed; with neither, no viewer is made here.
    /// </summary>
    protected bool AllocateViewer()
    {
      if (TViewerVLC.IsInstalled())
      {
        Viewer = new TViewerVLC(Title);
      }
      else if (TViewerWMP.IsInstalled())
      {
        Viewer = new TViewerWMP(Title);
      }
      return Viewer != null;
    }
  }

  public partial class TViewerExe
  {
    protected unsafe TViewerExe(string Title, string ExeName, string DebugName) : base(Title)
    {
      Lock = new ReaderWriterLock();
      // The debug prefix call takes an sbyte pointer, so the name is copied once into unmanaged
      // ANSI memory and kept for every later prefix call.
      ViewerDebugName = (sbyte*)Marshal.StringToHGlobalAnsi(DebugName);
      ViewerExeName = ExeName;
      ViewerExeInvokeOnChange = false;
      ViewerExeProcess = null;
      hd = null;
      CurrentTuneRequest = new TViewerTuneRequest();
      NewTuneRequest = new TViewerTuneRequest();
      NewTuneRequestPending = false;
      ViewerThreadRunState = true;
      // An interrupt that arrives outside ViewerThreadSleep resumes the loop, which keeps no state
      // of its own between steps.
      ViewerThread = new Thread(() =>
      {
        while (true)
        {
          try
          {
            ViewerThreadExecute();
            return;
          }
          catch (ThreadInterruptedException)
          {
          }
        }
      });
      // A background thread does not keep the process alive after the main form closes; it is
      // started only after every field above is set, since it may read them at once.
      ViewerThread.IsBackground = true;
      ViewerThread.Start();
    }

    public override bool Start(TViewerTuneRequest TuneRequest)
    {
      // Copying the request under the writer lock keeps the viewer thread from reading a
      // half-copied request; the interrupt wakes the thread from ViewerThreadSleep, and true is
      // returned before any tuning is tried.
      Lock.AcquireWriterLock(Timeout.Infinite);
      NewTuneRequest.op_Assign(TuneRequest);
      NewTuneRequestPending = true;
      ViewerThread.Interrupt();
      Lock.ReleaseWriterLock();
      return true;
    }

    /// <summary>
    /// Sleeps for Timeout ms (uint.MaxValue: until interrupted); Start, Stop and Destroy wake it.
    /// </summary>
    protected void ViewerThreadSleep(uint Timeout)
    {
      try
      {
        // uint.MaxValue is mapped to Infinite, so the thread sleeps until Start, Stop or Destroy
        // interrupts it.
        Thread.Sleep(Timeout == uint.MaxValue ? System.Threading.Timeout.Infinite : (int)Timeout);
      }
      catch (ThreadInterruptedException)
      {
      }
    }

    protected virtual unsafe bool ViewerThreadStartPlaying(TViewerTuneRequest TuneRequest)
    {
      THDHomeRunDeviceTuner tuner = TuneRequest.Tuner;
      if (hd != null)
      {
        hdhomerun_device_destroy(hd);
      }
      // A new handle is made for each request, after the previous one is destroyed, so hd always
      // addresses the requested device and tuner.
      hd = hdhomerun_device_create(tuner.Device.DeviceID, 0u, tuner.TunerIndex, dbg);
      hdhomerun_debug_set_prefix(dbg, ViewerDebugName);

      string error;
      // The lock key is taken before any tuner variable is set; on failure, the reason is logged
      // and nothing is tuned.
      if (hdhomerun_device_tuner_lockkey_request(hd, out error) <= 0)
      {
        hdhomerun_debug_printf(dbg, "lockkey request failed: {0}", error);
        return false;
      }
      // The transcode profile is set only when one is given, and its result is not checked; the
      // program must be set for the request to succeed.
      if (TuneRequest.TranscodeProfile != null)
      {
        hdhomerun_device_set_var(hd, string.Format("/tuner{0}/transcode", tuner.TunerIndex), TuneRequest.TranscodeProfile, out error);
      }
      if (hdhomerun_device_set_var(hd, string.Format("/tuner{0}/program", tuner.TunerIndex), TuneRequest.ProgramNumber.ToString(), out error) <= 0)
      {
        return false;
      }

      // A player that is still running keeps playing after the retune, unless
      // ViewerExeInvokeOnChange asks for a new process on each change.
      if (IsExeActive() && !ViewerExeInvokeOnChange)
      {
        return true;
      }
      StopExe();
      string CmdLine = ViewerThreadGetCommandLine(TuneRequest);
      // The command line starts with the exe name and one separator, which Substring drops; with
      // ExeName "vlc.exe" and CmdLine "vlc.exe -I dummy", the arguments are "-I dummy".
      Process process = Process.Start(new ProcessStartInfo(ViewerExeName.Replace('\\', Path.DirectorySeparatorChar), CmdLine.Substring(ViewerExeName.Length + 1)) { UseShellExecute = false });
      ViewerExeProcess = (_PROCESS_INFORMATION*)Marshal.AllocHGlobal(sizeof(_PROCESS_INFORMATION));
      ViewerExeProcess->dwProcessId = process.Id;
      hdhomerun_debug_printf(dbg, "started {0}", CmdLine);
      return true;
    }

    protected unsafe bool IsExeActive()
    {
      if (ViewerExeProcess == null)
      {
        return false;
      }
      try
      {
        // GetProcessById throws ArgumentException when no process has that id, and that case
        // counts as not running.
        return !Process.GetProcessById(ViewerExeProcess->dwProcessId).HasExited;
      }
      catch (ArgumentException)
      {
        return false;
      }
    }

    protected unsafe void StopExe()
    {
      if (ViewerExeProcess == null)
      {
        return;
      }
      if (IsExeActive())
      {
        Process process = Process.GetProcessById(ViewerExeProcess->dwProcessId);
        // The wait is at most 5000 ms; the block is then freed and the pointer nulled, so
        // IsExeActive reports false afterwards.
        process.Kill();
        process.WaitForExit(5000);
      }
      Marshal.FreeHGlobal((IntPtr)ViewerExeProcess);
      ViewerExeProcess = null;
    }
  }

  /// <summary>
  /// Asks before a tuner that another client holds is taken.
  /// </summary>
  public class InuseForm : Form
  {
    protected Label MessageLabel;

    public InuseForm()
    {
      MessageLabel = new Label();
      MessageLabel.SetBounds(12, 12, 296, 40);
      Button YesBtn = new Button();
      YesBtn.Text = "&Yes";
      // Each button's DialogResult closes the dialog and becomes the value ShowDialog returns;
      // Enter picks Yes and Esc picks No.
      YesBtn.DialogResult = DialogResult.Yes;
      YesBtn.SetBounds(152, 60, 75, 23);
      Button NoBtn = new Button();
      NoBtn.Text = "&No";
      NoBtn.DialogResult = DialogResult.No;
      NoBtn.SetBounds(233, 60, 75, 23);
      Controls.AddRange(new Control[] { MessageLabel, YesBtn, NoBtn });
      AcceptButton = YesBtn;
      CancelButton = NoBtn;
      ClientSize = new Size(320, 95);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      StartPosition = FormStartPosition.CenterParent;
    }

    /// <summary>
    /// True when nobody else holds the tuner. Otherwise, with Prompt, the user may take it, which
    /// forces the lock key.
    /// </summary>
    public unsafe bool LockkeyCheckNone(string Title, hdhomerun_device_t* hd, bool Prompt)
    {
      string owner, error;
      // The lockkey of the handle's own tuner is read; a failed read counts as not free, and
      // "none" means no client holds it.
      if (hdhomerun_device_get_var(hd, string.Format("/tuner{0}/lockkey", hdhomerun_device_get_tuner(hd)), out owner, out error) <= 0)
      {
        return false;
      }
      if (owner == "none")
      {
        return true;
      }
      if (!Prompt)
      {
        return false;
      }
      Text = Title;
      MessageLabel.Text = string.Format("The tuner is in use by {0}.\nTake the tuner from {0}?", owner);
      if (ShowDialog() != DialogResult.Yes)
      {
        return false;
      }
      // True only when the device accepts the forced lock key.
      return hdhomerun_device_tuner_lockkey_force(hd) > 0;
    }
  }
}
