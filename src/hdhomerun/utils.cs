using System;
using System.Collections.Generic;
using static hdhomerun.Module1;

namespace hdhomerun
{
  public class THDHomeRunDeviceTuner : IDisposable
  {
    public string Name;

    public THDHomeRunDevice Device;

    public THDHomeRunDeviceInput Input;

    public uint TunerIndex;

    public string RegistryKey;

    public bool Discovered;

    public bool RegRegistered;

    public bool BDARegistered;

    public bool DRIBDARegistered;

    public unsafe hdhomerun_device_t* hd;

    public unsafe THDHomeRunDeviceTuner(THDHomeRunDevice Device, THDHomeRunDeviceInput Input, uint TunerIndex)
    {
      this.Device = Device;
      this.Input = Input;
      this.TunerIndex = TunerIndex;
      string text = string.Format("{0}-{1:D}", Device.Name, TunerIndex);
      Name = text;
      RegistryKey = string.Format("HKEY_LOCAL_MACHINE\\SOFTWARE\\Bririfen\\HDHomeRun\\Tuners\\{0}", text);
      Discovered = false;
      RegRegistered = false;
      BDARegistered = false;
      DRIBDARegistered = false;
      hd = hdhomerun_device_create(Device.DeviceID, 0u, TunerIndex, dbg);
    }

    private unsafe void Cleanup()
    {
      hdhomerun_device_destroy(hd);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        Cleanup();
      }
    }

    public void Dispose()
    {
      Dispose(disposing: true);
      GC.SuppressFinalize(this);
    }
  }

  public partial class THDHomeRunDeviceInput : IDisposable
  {
    public string Name;

    public THDHomeRunDevice Device;

    public uint TunerCount;

    public uint FirstTunerIndex;

    public bool Discovered;

    public unsafe hdhomerun_device_t* hd;

    protected System.Threading.ReaderWriterLock Lock;

    protected Dictionary<uint, THDHomeRunDeviceTuner> TunerList;

    protected ValueType TunerEnum;

    public unsafe THDHomeRunDeviceInput(THDHomeRunDevice Device, bool MultipleInputs, uint FirstTunerIndex)
    {
      this.Device = Device;
      TunerCount = 0u;
      this.FirstTunerIndex = FirstTunerIndex;
      if (MultipleInputs)
      {
        Name = string.Format("{0}-{1:D}", Device.Name, FirstTunerIndex);
      }
      else
      {
        Name = Device.Name;
      }
      Discovered = false;
      Lock = new System.Threading.ReaderWriterLock();
      TunerList = new Dictionary<uint, THDHomeRunDeviceTuner>();
      TunerEnum = null;
      hd = hdhomerun_device_create(Device.DeviceID, 0u, FirstTunerIndex, dbg);
    }

    private unsafe void Cleanup()
    {
      hdhomerun_device_destroy(hd);
      THDHomeRunDeviceTuner tHDHomeRunDeviceTuner = TunerFirst();
      TunerIterateComplete();
      if (tHDHomeRunDeviceTuner != null)
      {
        do
        {
          RemoveTuner(tHDHomeRunDeviceTuner);
          tHDHomeRunDeviceTuner = TunerFirst();
          TunerIterateComplete();
        }
        while (tHDHomeRunDeviceTuner != null);
      }
    }

    public THDHomeRunDeviceTuner TunerFind(string Name)
    {
      THDHomeRunDeviceTuner tHDHomeRunDeviceTuner = TunerFirst();
      if (tHDHomeRunDeviceTuner != null)
      {
        while (!(tHDHomeRunDeviceTuner.Name == Name))
        {
          tHDHomeRunDeviceTuner = TunerNext();
          if (tHDHomeRunDeviceTuner == null)
          {
            break;
          }
        }
      }
      TunerIterateComplete();
      return tHDHomeRunDeviceTuner;
    }

    public void TunerIterateComplete()
    {
      if (!Lock.IsWriterLockHeld)
      {
        return;
      }
      TunerEnum = null;
      Lock.ReleaseWriterLock();
    }

    public THDHomeRunDeviceTuner AddTuner(uint TunerIndex)
    {
      THDHomeRunDeviceTuner value = null;
      Lock.AcquireWriterLock(-1);
      value = null;
      TunerList.TryGetValue(TunerIndex, out value);
      if (value == null)
      {
        value = new THDHomeRunDeviceTuner(Device, this, TunerIndex);
        TunerList.Add(TunerIndex, value);
        TunerCount++;
      }
      Lock.ReleaseWriterLock();
      return value;
    }

    public void RemoveTuner(THDHomeRunDeviceTuner Tuner)
    {
      Lock.AcquireWriterLock(-1);
      TunerList.Remove(Tuner.TunerIndex);
      Lock.ReleaseWriterLock();
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        Cleanup();
      }
    }

    public void Dispose()
    {
      Dispose(disposing: true);
      GC.SuppressFinalize(this);
    }
  }

  public partial class THDHomeRunDevice : IDisposable
  {
    public string Name;

    public uint DeviceID;

    public string DeviceAuth;

    public string BaseUrl;

    public bool Discovered;

    public bool Legacy;

    public unsafe hdhomerun_device_t* hd;

    protected System.Threading.ReaderWriterLock Lock;

    protected Dictionary<uint, THDHomeRunDeviceInput> InputList;

    protected ValueType InputEnum;

    protected string CachedModel;

    protected string CachedDetectSupportedChannelmaps;

    protected string CachedDetectSupportedTranscodeProfiles;

    public unsafe THDHomeRunDevice(uint DeviceID)
    {
      this.DeviceID = DeviceID;
      Name = string.Format("{0:X8}", DeviceID);
      DeviceAuth = "";
      BaseUrl = "";
      Discovered = false;
      Legacy = DetectLegacy(DeviceID);
      Lock = new System.Threading.ReaderWriterLock();
      InputList = new Dictionary<uint, THDHomeRunDeviceInput>();
      InputEnum = null;
      CachedModel = null;
      CachedDetectSupportedChannelmaps = null;
      CachedDetectSupportedTranscodeProfiles = null;
      hd = hdhomerun_device_create(DeviceID, 0u, 0u, dbg);
    }

    private unsafe void Cleanup()
    {
      hdhomerun_device_destroy(hd);
      THDHomeRunDeviceInput tHDHomeRunDeviceInput = InputFirst();
      InputIterateComplete();
      if (tHDHomeRunDeviceInput != null)
      {
        do
        {
          RemoveInput(tHDHomeRunDeviceInput);
          tHDHomeRunDeviceInput = InputFirst();
          InputIterateComplete();
        }
        while (tHDHomeRunDeviceInput != null);
      }
    }

    public THDHomeRunDeviceInput InputFind(string Name)
    {
      THDHomeRunDeviceInput tHDHomeRunDeviceInput = InputFirst();
      if (tHDHomeRunDeviceInput != null)
      {
        while (!(tHDHomeRunDeviceInput.Name == Name))
        {
          tHDHomeRunDeviceInput = InputNext();
          if (tHDHomeRunDeviceInput == null)
          {
            break;
          }
        }
      }
      InputIterateComplete();
      return tHDHomeRunDeviceInput;
    }

    public void InputIterateComplete()
    {
      if (!Lock.IsWriterLockHeld)
      {
        return;
      }
      InputEnum = null;
      Lock.ReleaseWriterLock();
    }

    public THDHomeRunDeviceTuner TunerFind(string Name)
    {
      THDHomeRunDeviceTuner tHDHomeRunDeviceTuner = TunerFirst();
      if (tHDHomeRunDeviceTuner != null)
      {
        while (!(tHDHomeRunDeviceTuner.Name == Name))
        {
          tHDHomeRunDeviceTuner = TunerNext();
          if (tHDHomeRunDeviceTuner == null)
          {
            break;
          }
        }
      }
      TunerIterateComplete();
      return tHDHomeRunDeviceTuner;
    }

    public THDHomeRunDeviceTuner TunerFirst()
    {
      THDHomeRunDeviceInput tHDHomeRunDeviceInput = InputFirst();
      if (tHDHomeRunDeviceInput != null)
      {
        THDHomeRunDeviceTuner tHDHomeRunDeviceTuner;
        do
        {
          tHDHomeRunDeviceTuner = tHDHomeRunDeviceInput.TunerFirst();
          if (tHDHomeRunDeviceTuner != null)
          {
            return tHDHomeRunDeviceTuner;
          }
          tHDHomeRunDeviceInput.TunerIterateComplete();
          tHDHomeRunDeviceInput = InputNext();
        }
        while (tHDHomeRunDeviceInput != null);
      }
      return null;
    }

    public string GetFirmwareModel()
    {
      if (CachedModel == null)
      {
        CachedModel = GetFirmwareModelInternal();
      }
      return CachedModel;
    }

    public string GuessSupportedChannelmaps()
    {
      string firmwareModel = GetFirmwareModel();
      if (firmwareModel.Contains("atsc"))
      {
        return "kr-bcast kr-cable us-bcast us-cable us-hrc us-irc";
      }
      if (firmwareModel.Contains("cablecard"))
      {
        return "kr-cable us-cable us-hrc us-irc";
      }
      if (firmwareModel.Contains("dvbt"))
      {
        if (!(firmwareModel == "hdhomerun3_dvbt") && !(firmwareModel == "hdhomerun4_dvbt"))
        {
          return "au-bcast au-cable eu-bcast eu-cable tw-bcast tw-cable";
        }
        return "au-bcast eu-bcast tw-bcast";
      }
      if (firmwareModel.Contains("dvbc"))
      {
        return "au-cable eu-cable tw-cable";
      }
      if (firmwareModel.Contains("isdbt"))
      {
        return "jp-bcast us-bcast";
      }
      return "";
    }

    public string DetectSupportedChannelmaps()
    {
      if (CachedDetectSupportedChannelmaps == null)
      {
        CachedDetectSupportedChannelmaps = DetectSupportedChannelmapsInternal();
      }
      return CachedDetectSupportedChannelmaps;
    }

    public string GuessSupportedTranscodeProfiles()
    {
      if (GetFirmwareModel().StartsWith("hdhomeruntc"))
      {
        return "heavy mobile";
      }
      return "";
    }

    public string DetectSupportedTranscodeProfiles()
    {
      if (CachedDetectSupportedTranscodeProfiles == null)
      {
        CachedDetectSupportedTranscodeProfiles = DetectSupportedTranscodeProfilesInternal();
      }
      return CachedDetectSupportedTranscodeProfiles;
    }

    public THDHomeRunDeviceInput AddInput(bool MultipleInputs, uint FirstTunerIndex)
    {
      THDHomeRunDeviceInput value = null;
      Lock.AcquireWriterLock(-1);
      value = null;
      InputList.TryGetValue(FirstTunerIndex, out value);
      if (value == null)
      {
        value = new THDHomeRunDeviceInput(this, MultipleInputs, FirstTunerIndex);
        InputList.Add(FirstTunerIndex, value);
      }
      Lock.ReleaseWriterLock();
      return value;
    }

    public void RemoveInput(THDHomeRunDeviceInput Input)
    {
      Lock.AcquireWriterLock(-1);
      InputList.Remove(Input.FirstTunerIndex);
      Lock.ReleaseWriterLock();
    }

    protected bool DetectLegacy(uint DeviceID)
    {
      switch ((DeviceID >> 20) - 256)
      {
        case 0u:
          return DeviceID < 268697600u;
        case 1u:
        case 2u:
        case 3u:
        case 17u:
        case 33u:
        case 34u:
          return true;
        case 32u:
          return DeviceID < 302186496u;
      }
      return false;
    }

    protected unsafe string GetFirmwareModelInternal()
    {
      if (Discovered)
      {
        hdhomerun_device_t* hd = this.hd;
        if (hd != null)
        {
          sbyte* modelStr = hdhomerun_device_get_model_str(hd);
          if (modelStr != null)
          {
            string text = CStringToSystemString(modelStr);
            return text;
          }
        }
      }
      string text2 = RegistryGetValueString(string.Format("HKEY_LOCAL_MACHINE\\SOFTWARE\\Bririfen\\HDHomeRun\\Tuners\\{0}-0", Name), "Model");
      if (text2 != null && !(text2 == ""))
      {
        return text2;
      }
      return "unknown";
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        Cleanup();
      }
    }

    public void Dispose()
    {
      Dispose(disposing: true);
      GC.SuppressFinalize(this);
    }
  }

  public partial class THDHomeRunDeviceList : IDisposable
  {
    protected System.Threading.ReaderWriterLock Lock;

    protected Dictionary<uint, THDHomeRunDevice> DeviceList;

    protected ValueType DeviceEnum;

    protected ushort FFoundErrorCode;

    public THDHomeRunDeviceList()
    {
      Lock = new System.Threading.ReaderWriterLock();
      DeviceList = new Dictionary<uint, THDHomeRunDevice>();
      DeviceEnum = null;
      FFoundErrorCode = 0;
    }

    private void Cleanup()
    {
    }

    public ushort FoundErrorCode()
    {
      Lock.AcquireReaderLock(-1);
      ushort fFoundErrorCode = FFoundErrorCode;
      Lock.ReleaseReaderLock();
      return fFoundErrorCode;
    }

    public void DeviceIterateComplete()
    {
      if (!Lock.IsWriterLockHeld)
      {
        return;
      }
      DeviceEnum = null;
      Lock.ReleaseWriterLock();
    }

    public THDHomeRunDeviceInput InputFind(string Name)
    {
      THDHomeRunDevice tHDHomeRunDevice = DeviceFind(Name);
      if (tHDHomeRunDevice == null)
      {
        return null;
      }
      THDHomeRunDeviceInput result = tHDHomeRunDevice.InputFind(Name);
      return result;
    }

    public THDHomeRunDeviceInput InputFirst()
    {
      THDHomeRunDevice tHDHomeRunDevice = DeviceFirst();
      if (tHDHomeRunDevice != null)
      {
        THDHomeRunDeviceInput tHDHomeRunDeviceInput;
        do
        {
          tHDHomeRunDeviceInput = tHDHomeRunDevice.InputFirst();
          if (tHDHomeRunDeviceInput != null)
          {
            return tHDHomeRunDeviceInput;
          }
          tHDHomeRunDevice.InputIterateComplete();
          tHDHomeRunDevice = DeviceNext();
        }
        while (tHDHomeRunDevice != null);
      }
      return null;
    }

    public THDHomeRunDeviceTuner TunerFind(string Name)
    {
      THDHomeRunDevice tHDHomeRunDevice = DeviceFind(Name);
      if (tHDHomeRunDevice == null)
      {
        return null;
      }
      THDHomeRunDeviceTuner result = tHDHomeRunDevice.TunerFind(Name);
      return result;
    }

    public THDHomeRunDeviceTuner TunerFirst()
    {
      THDHomeRunDevice tHDHomeRunDevice = DeviceFirst();
      if (tHDHomeRunDevice != null)
      {
        THDHomeRunDeviceTuner tHDHomeRunDeviceTuner;
        do
        {
          tHDHomeRunDeviceTuner = tHDHomeRunDevice.TunerFirst();
          if (tHDHomeRunDeviceTuner != null)
          {
            return tHDHomeRunDeviceTuner;
          }
          tHDHomeRunDevice.TunerIterateComplete();
          tHDHomeRunDevice = DeviceNext();
        }
        while (tHDHomeRunDevice != null);
      }
      return null;
    }

    public void Detect()
    {
      DetectExecuteEntry();
      DetectExecuteDiscover();
      DetectExecuteRegistry();
      DetectExecuteDirectShowFilters();
      DetectExecuteCleanup();
    }

    public void DetectRegistry()
    {
      DetectExecuteEntry();
      DetectExecuteRegistry();
      DetectExecuteCleanup();
    }

    protected bool DetectMultipleInputs(uint DeviceID)
    {
      uint num = DeviceID >> 20;
      switch (num)
      {
        case 256u:
          return DeviceID < 268566528u;
        case 257u:
        case 289u:
          return true;
      }
      return false;
    }

    protected void DetectExecuteEntry()
    {
      FFoundErrorCode = 0;
      THDHomeRunDevice tHDHomeRunDevice = DeviceFirst();
      if (tHDHomeRunDevice != null)
      {
        while (true)
        {
          tHDHomeRunDevice.Discovered = false;
          THDHomeRunDeviceInput tHDHomeRunDeviceInput = tHDHomeRunDevice.InputFirst();
          if (tHDHomeRunDeviceInput != null)
          {
            while (true)
            {
              tHDHomeRunDeviceInput.Discovered = false;
              THDHomeRunDeviceTuner tHDHomeRunDeviceTuner = tHDHomeRunDeviceInput.TunerFirst();
              if (tHDHomeRunDeviceTuner != null)
              {
                while (true)
                {
                  tHDHomeRunDeviceTuner.Discovered = false;
                  tHDHomeRunDeviceTuner.RegRegistered = false;
                  tHDHomeRunDeviceTuner.BDARegistered = false;
                  tHDHomeRunDeviceTuner.DRIBDARegistered = false;
                  tHDHomeRunDeviceTuner = tHDHomeRunDeviceInput.TunerNext();
                  if (tHDHomeRunDeviceTuner == null)
                  {
                    break;
                  }
                }
              }
              tHDHomeRunDeviceInput.TunerIterateComplete();
              tHDHomeRunDeviceInput = tHDHomeRunDevice.InputNext();
              if (tHDHomeRunDeviceInput == null)
              {
                break;
              }
            }
          }
          tHDHomeRunDevice.InputIterateComplete();
          tHDHomeRunDevice = DeviceNext();
          if (tHDHomeRunDevice == null)
          {
            break;
          }
        }
      }
      DeviceIterateComplete();
    }

    protected void DetectExecuteCleanup()
    {
      List<THDHomeRunDevice> removeDevices = new List<THDHomeRunDevice>();
      THDHomeRunDevice tHDHomeRunDevice = DeviceFirst();
      if (tHDHomeRunDevice != null)
      {
        while (true)
        {
          List<THDHomeRunDeviceInput> removeInputs = new List<THDHomeRunDeviceInput>();
          bool deviceInUse = false;
          THDHomeRunDeviceInput tHDHomeRunDeviceInput = tHDHomeRunDevice.InputFirst();
          if (tHDHomeRunDeviceInput != null)
          {
            while (true)
            {
              List<THDHomeRunDeviceTuner> removeTuners = new List<THDHomeRunDeviceTuner>();
              bool inputInUse = false;
              THDHomeRunDeviceTuner tHDHomeRunDeviceTuner = tHDHomeRunDeviceInput.TunerFirst();
              if (tHDHomeRunDeviceTuner != null)
              {
                while (true)
                {
                  if (!tHDHomeRunDeviceTuner.Discovered && !tHDHomeRunDeviceTuner.RegRegistered && !tHDHomeRunDeviceTuner.BDARegistered && !tHDHomeRunDeviceTuner.DRIBDARegistered)
                  {
                    removeTuners.Add(tHDHomeRunDeviceTuner);
                  }
                  else
                  {
                    inputInUse = true;
                  }
                  tHDHomeRunDeviceTuner = tHDHomeRunDeviceInput.TunerNext();
                  if (tHDHomeRunDeviceTuner == null)
                  {
                    break;
                  }
                }
              }
              tHDHomeRunDeviceInput.TunerIterateComplete();
              foreach (THDHomeRunDeviceTuner tuner in removeTuners)
              {
                tHDHomeRunDeviceInput.RemoveTuner(tuner);
              }
              if (!tHDHomeRunDeviceInput.Discovered && !inputInUse)
              {
                removeInputs.Add(tHDHomeRunDeviceInput);
              }
              else
              {
                deviceInUse = true;
              }
              tHDHomeRunDeviceInput = tHDHomeRunDevice.InputNext();
              if (tHDHomeRunDeviceInput == null)
              {
                break;
              }
            }
          }
          tHDHomeRunDevice.InputIterateComplete();
          foreach (THDHomeRunDeviceInput input in removeInputs)
          {
            tHDHomeRunDevice.RemoveInput(input);
          }
          if (!tHDHomeRunDevice.Discovered && !deviceInUse)
          {
            removeDevices.Add(tHDHomeRunDevice);
          }
          tHDHomeRunDevice = DeviceNext();
          if (tHDHomeRunDevice == null)
          {
            break;
          }
        }
      }
      foreach (THDHomeRunDevice device in removeDevices)
      {
        DeviceList.Remove(device.DeviceID);
      }
      DeviceIterateComplete();
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        Cleanup();
      }
    }

    public void Dispose()
    {
      Dispose(disposing: true);
      GC.SuppressFinalize(this);
    }
  }

  public class TViewerTuneRequest
  {
    public THDHomeRunDeviceInput Input;

    public THDHomeRunDeviceTuner Tuner;

    public string VChannel;

    public string Modulation;

    public uint Frequency;

    public ushort ProgramNumber;

    public string TranscodeProfile;

    public TViewerTuneRequest()
    {
      Input = null;
      Tuner = null;
      VChannel = null;
      Modulation = null;
      Frequency = 0u;
      ProgramNumber = 0;
      TranscodeProfile = null;
    }

    public void op_Assign(TViewerTuneRequest Source)
    {
      Input = Source.Input;
      Tuner = Source.Tuner;
      VChannel = Source.VChannel;
      Modulation = Source.Modulation;
      Frequency = Source.Frequency;
      ProgramNumber = Source.ProgramNumber;
      TranscodeProfile = Source.TranscodeProfile;
    }

    public bool op_Equality(TViewerTuneRequest Reference)
    {
      if (Input != Reference.Input)
      {
        return false;
      }
      if (Tuner != Reference.Tuner)
      {
        return false;
      }
      if (VChannel != Reference.VChannel)
      {
        return false;
      }
      if (Modulation != Reference.Modulation)
      {
        return false;
      }
      if (Frequency != Reference.Frequency)
      {
        return false;
      }
      if (ProgramNumber != Reference.ProgramNumber)
      {
        return false;
      }
      if (TranscodeProfile != Reference.TranscodeProfile)
      {
        return false;
      }
      return true;
    }

    public bool op_Inequality(TViewerTuneRequest Reference)
    {
      return !op_Equality(Reference);
    }
  }

  public class TViewerBase
  {
    protected string Title;

    public TViewerBase(string Title)
    {
      this.Title = Title;
    }

    public virtual bool IsPlaying()
    {
      return false;
    }

    public virtual void Stop()
    {
    }

    public virtual bool Start(TViewerTuneRequest TuneRequest)
    {
      return false;
    }

    public virtual void Destroy()
    {
    }
  }

  public partial class TViewerManager
  {
    protected string Title;

    protected TViewerBase Viewer;

    public TViewerManager(string Title)
    {
      this.Title = Title;
      Viewer = null;
    }

    public bool IsPlaying()
    {
      TViewerBase viewer = Viewer;
      if (viewer == null)
      {
        return false;
      }
      bool result = viewer.IsPlaying();
      return result;
    }

    public bool Start(TViewerTuneRequest TuneRequest)
    {
      if (Viewer == null && !AllocateViewer())
      {
        return false;
      }
      if (!SelectTuner(TuneRequest))
      {
        return false;
      }
      bool result = Viewer.Start(TuneRequest);
      return result;
    }

    public void Stop()
    {
      TViewerBase viewer = Viewer;
      if (viewer != null)
      {
        viewer.Stop();
      }
    }

    public void Destroy()
    {
      TViewerBase viewer = Viewer;
      if (viewer != null)
      {
        viewer.Destroy();
        Viewer = null;
      }
    }

    protected unsafe bool SelectTuner(TViewerTuneRequest TuneRequest)
    {
      InuseForm inuseForm = new InuseForm();
      if (TuneRequest.Tuner != null)
      {
        bool result = inuseForm.LockkeyCheckNone(Title, TuneRequest.Tuner.hd, true);
        return result;
      }
      THDHomeRunDeviceTuner tHDHomeRunDeviceTuner = TuneRequest.Input.TunerFirst();
      TuneRequest.Tuner = tHDHomeRunDeviceTuner;
      while (tHDHomeRunDeviceTuner != null)
      {
        if (inuseForm.LockkeyCheckNone(Title, TuneRequest.Tuner.hd, false))
        {
          TuneRequest.Input.TunerIterateComplete();
          return true;
        }
        tHDHomeRunDeviceTuner = TuneRequest.Input.TunerNext();
        TuneRequest.Tuner = tHDHomeRunDeviceTuner;
      }
      TuneRequest.Input.TunerIterateComplete();
      TuneRequest.Tuner = TuneRequest.Input.TunerFirst();
      TuneRequest.Input.TunerIterateComplete();
      THDHomeRunDeviceTuner tuner = TuneRequest.Tuner;
      if (tuner == null)
      {
        return false;
      }
      bool result2 = inuseForm.LockkeyCheckNone(Title, tuner.hd, true);
      return result2;
    }
  }

  public partial class TViewerExe : TViewerBase
  {
    protected System.Threading.ReaderWriterLock Lock;

    protected System.Threading.Thread ViewerThread;

    protected bool ViewerThreadRunState;

    protected unsafe sbyte* ViewerDebugName;

    protected string ViewerExeName;

    protected bool ViewerExeInvokeOnChange;

    protected unsafe _PROCESS_INFORMATION* ViewerExeProcess;

    protected unsafe hdhomerun_device_t* hd;

    protected readonly TViewerTuneRequest CurrentTuneRequest;

    protected readonly TViewerTuneRequest NewTuneRequest;

    protected bool NewTuneRequestPending;

    public override bool IsPlaying()
    {
      return IsExeActive();
    }

    public override void Stop()
    {
      Lock.AcquireWriterLock(-1);
      TViewerTuneRequest source = new TViewerTuneRequest();
      NewTuneRequest.op_Assign(source);
      NewTuneRequestPending = true;
      ViewerThread.Interrupt();
      Lock.ReleaseWriterLock();
    }

    public override void Destroy()
    {
      Lock.AcquireWriterLock(-1);
      ViewerThreadRunState = false;
      ViewerThread.Interrupt();
      Lock.ReleaseWriterLock();
      ViewerThread.Join();
    }

    protected virtual string ViewerThreadGetCommandLine(TViewerTuneRequest TuneRequest)
    {
      return null;
    }

    protected virtual unsafe void ViewerThreadStopPlaying()
    {
      if (ViewerExeProcess != null)
      {
        StopExe();
      }
      hdhomerun_device_t* hd = this.hd;
      if (hd != null)
      {
        hdhomerun_device_destroy(hd);
        this.hd = null;
      }
      hdhomerun_debug_set_prefix(dbg, null);
    }

    protected virtual void ViewerThreadPlaying()
    {
      ViewerThreadSleep(uint.MaxValue);
    }

    protected virtual void ViewerThreadNotPlaying()
    {
      ViewerThreadSleep(uint.MaxValue);
    }

    protected void ViewerThreadExecute()
    {
      while (true)
      {
        if (CurrentTuneRequest.Tuner != null)
        {
          ViewerThreadPlaying();
        }
        else
        {
          ViewerThreadNotPlaying();
        }
        Lock.AcquireWriterLock(-1);
        if (!ViewerThreadRunState)
        {
          break;
        }
        if (NewTuneRequestPending)
        {
          CurrentTuneRequest.op_Assign(NewTuneRequest);
          NewTuneRequestPending = false;
          Lock.ReleaseWriterLock();
          TViewerTuneRequest currentTuneRequest = CurrentTuneRequest;
          if (currentTuneRequest.Tuner != null)
          {
            ViewerThreadStartPlaying(currentTuneRequest);
          }
          else
          {
            ViewerThreadStopPlaying();
          }
        }
        else
        {
          Lock.ReleaseWriterLock();
        }
      }
      Lock.ReleaseWriterLock();
      ViewerThreadStopPlaying();
    }
  }
}
