/*
 * Keeps a tree of devices, their inputs and their tuners. Each level holds a native handle from
 * hdhomerun_device_create and a dictionary of children keyed by tuner index, guarded by a
 * ReaderWriterLock. A walk over a level begins with a First call and ends with the matching
 * IterateComplete call, which releases that level's writer lock when the calling thread holds it.
 * Detection clears the presence flags, runs marking passes, then prunes entries left unmarked. A
 * viewer manager picks a tuner for a tune request, and a viewer thread applies pending requests
 * handed over under a lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using static hdhomerun.Module1;

namespace hdhomerun
{
  /// <summary>
  /// One tuner of an input, owning its own native handle opened for its tuner index.
  /// </summary>
  public class THDHomeRunDeviceTuner : IDisposable
  {
    public string Name;

    public THDHomeRunDevice Device;

    public THDHomeRunDeviceInput Input;

    public uint TunerIndex;

    public string RegistryKey;

    /// <summary>
    /// DetectExecuteEntry clears this flag and the three below it, and DetectExecuteCleanup drops
    /// the tuner only when all four are still false.
    /// </summary>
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
      // Example: a device with DeviceID 0x1010ABCD is named "1010ABCD", so tuner 1 becomes
      // "1010ABCD-1", and the registry key ends with that name.
      Name = string.Format("{0}-{1:D}", Device.Name, TunerIndex);
      RegistryKey = string.Format("HKEY_LOCAL_MACHINE\\SOFTWARE\\Bririfen\\HDHomeRun\\Tuners\\{0}", Name);
      Discovered = false;
      RegRegistered = false;
      BDARegistered = false;
      DRIBDARegistered = false;
      // The handle is created here and destroyed only through Dispose, so each tuner object must
      // be disposed to release it.
      hd = hdhomerun_device_create(Device.DeviceID, 0u, TunerIndex, dbg);
    }

    private unsafe void Cleanup()
    {
      hdhomerun_device_destroy(hd);
    }

    /// <summary>
    /// Only the disposing path releases the handle; called with false it does nothing.
    /// </summary>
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

    /// <summary>
    /// Raised by AddTuner only when a new index is added; an existing index leaves it unchanged.
    /// </summary>
    public uint TunerCount;

    /// <summary>
    /// Also the key of this input in its device's InputList and the tuner index its own handle is
    /// opened for.
    /// </summary>
    public uint FirstTunerIndex;

    public bool Discovered;

    public unsafe hdhomerun_device_t* hd;

    protected System.Threading.ReaderWriterLock Lock;

    protected Dictionary<uint, THDHomeRunDeviceTuner> TunerList;

    /// <summary>
    /// Boxed enumerator state for the tuner walk, set back to null when the walk completes.
    /// </summary>
    protected ValueType TunerEnum;

    public unsafe THDHomeRunDeviceInput(THDHomeRunDevice Device, bool MultipleInputs, uint FirstTunerIndex)
    {
      this.Device = Device;
      TunerCount = 0u;
      this.FirstTunerIndex = FirstTunerIndex;
      // Example: with MultipleInputs, device "1010ABCD" and first tuner 2 give "1010ABCD-2";
      // otherwise the input takes the device name unchanged.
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
      // Takes the first tuner and closes the walk at once, then removes that tuner and restarts,
      // so no walk is open while the dictionary changes; the loop ends when TunerFirst finds
      // nothing.
      THDHomeRunDeviceTuner tuner = TunerFirst();
      TunerIterateComplete();
      if (tuner != null)
      {
        do
        {
          RemoveTuner(tuner);
          tuner = TunerFirst();
          TunerIterateComplete();
        }
        while (tuner != null);
      }
    }

    /// <summary>
    /// Linear search by name; returns the match, or null when nothing matches, including when there
    /// are no tuners, and closes the walk before returning in both cases.
    /// </summary>
    public THDHomeRunDeviceTuner TunerFind(string Name)
    {
      THDHomeRunDeviceTuner tuner = TunerFirst();
      if (tuner != null)
      {
        while (tuner.Name != Name)
        {
          tuner = TunerNext();
          if (tuner == null)
          {
            break;
          }
        }
      }
      TunerIterateComplete();
      return tuner;
    }

    public void TunerIterateComplete()
    {
      // The early return makes a call harmless when the thread holds no writer lock, so callers
      // can close a walk without checking whether one is open.
      if (!Lock.IsWriterLockHeld)
      {
        return;
      }
      TunerEnum = null;
      Lock.ReleaseWriterLock();
    }

    /// <summary>
    /// Adds at most one tuner per index: an existing tuner for TunerIndex is returned as it is.
    /// </summary>
    public THDHomeRunDeviceTuner AddTuner(uint TunerIndex)
    {
      THDHomeRunDeviceTuner tuner;
      // Timeout.Infinite blocks until the lock is free; ReaderWriterLock lets a thread that
      // already holds the writer lock take it again.
      Lock.AcquireWriterLock(Timeout.Infinite);
      TunerList.TryGetValue(TunerIndex, out tuner);
      if (tuner == null)
      {
        tuner = new THDHomeRunDeviceTuner(Device, this, TunerIndex);
        TunerList.Add(TunerIndex, tuner);
        TunerCount++;
      }
      Lock.ReleaseWriterLock();
      return tuner;
    }

    public void RemoveTuner(THDHomeRunDeviceTuner Tuner)
    {
      Lock.AcquireWriterLock(Timeout.Infinite);
      // Removes by index; a tuner whose index is not in the list leaves the list unchanged.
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

    /// <summary>
    /// Boxed walk state for InputList, cleared by InputIterateComplete.
    /// </summary>
    protected ValueType InputEnum;

    /// <summary>
    /// These caches use null to mean not yet computed; once set, the value is reused for the life
    /// of the device object.
    /// </summary>
    protected string CachedModel;

    protected string CachedDetectSupportedChannelmaps;

    protected string CachedDetectSupportedTranscodeProfiles;

    public unsafe THDHomeRunDevice(uint DeviceID)
    {
      this.DeviceID = DeviceID;
      // Eight upper-case hex digits; for example, 0x00A1B2C3 gives "00A1B2C3".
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
      // The device-level handle is opened for tuner 0.
      hd = hdhomerun_device_create(DeviceID, 0u, 0u, dbg);
    }

    private unsafe void Cleanup()
    {
      hdhomerun_device_destroy(hd);
      // Same pattern as the input cleanup: the walk is closed before each removal, and then
      // restarted from the first input.
      THDHomeRunDeviceInput input = InputFirst();
      InputIterateComplete();
      if (input != null)
      {
        do
        {
          RemoveInput(input);
          input = InputFirst();
          InputIterateComplete();
        }
        while (input != null);
      }
    }

    public THDHomeRunDeviceInput InputFind(string Name)
    {
      THDHomeRunDeviceInput input = InputFirst();
      if (input != null)
      {
        while (input.Name != Name)
        {
          input = InputNext();
          if (input == null)
          {
            break;
          }
        }
      }
      InputIterateComplete();
      return input;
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

    /// <summary>
    /// Searches tuners across all inputs through the device-wide TunerFirst/TunerNext walk, and
    /// returns null when no name matches.
    /// </summary>
    public THDHomeRunDeviceTuner TunerFind(string Name)
    {
      THDHomeRunDeviceTuner tuner = TunerFirst();
      if (tuner != null)
      {
        while (tuner.Name != Name)
        {
          tuner = TunerNext();
          if (tuner == null)
          {
            break;
          }
        }
      }
      TunerIterateComplete();
      return tuner;
    }

    /// <summary>
    /// Returns the first tuner of the first input that has one, leaving that input's walk open for
    /// the following TunerNext. Inputs with no tuners have their walks closed before the next input
    /// is taken. Returns null when no input has tuners.
    /// </summary>
    public THDHomeRunDeviceTuner TunerFirst()
    {
      THDHomeRunDeviceInput input = InputFirst();
      if (input != null)
      {
        THDHomeRunDeviceTuner tuner;
        do
        {
          tuner = input.TunerFirst();
          if (tuner != null)
          {
            return tuner;
          }
          input.TunerIterateComplete();
          input = InputNext();
        }
        while (input != null);
      }
      return null;
    }

    /// <summary>
    /// Computed once: later calls return the cached string even if Discovered or the registry value
    /// changes afterwards.
    /// </summary>
    public string GetFirmwareModel()
    {
      if (CachedModel == null)
      {
        CachedModel = GetFirmwareModelInternal();
      }
      return CachedModel;
    }

    /// <summary>
    /// Checks run in order and the first match wins, so a model containing both "atsc" and
    /// "cablecard" gets the first list. Among dvbt models, only exactly "hdhomerun3_dvbt" or
    /// "hdhomerun4_dvbt" get the broadcast-only list. A model of "unknown" yields an empty string.
    /// </summary>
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
        if (firmwareModel != "hdhomerun3_dvbt" && firmwareModel != "hdhomerun4_dvbt")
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

    /// <summary>
    /// Only models starting with "hdhomeruntc" get profiles; all others, including "unknown", yield
    /// an empty string.
    /// </summary>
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

    /// <summary>
    /// Keyed by FirstTunerIndex; a second call with the same index returns the existing input and
    /// ignores MultipleInputs.
    /// </summary>
    public THDHomeRunDeviceInput AddInput(bool MultipleInputs, uint FirstTunerIndex)
    {
      THDHomeRunDeviceInput input;
      Lock.AcquireWriterLock(Timeout.Infinite);
      InputList.TryGetValue(FirstTunerIndex, out input);
      if (input == null)
      {
        input = new THDHomeRunDeviceInput(this, MultipleInputs, FirstTunerIndex);
        InputList.Add(FirstTunerIndex, input);
      }
      Lock.ReleaseWriterLock();
      return input;
    }

    public void RemoveInput(THDHomeRunDeviceInput Input)
    {
      Lock.AcquireWriterLock(Timeout.Infinite);
      InputList.Remove(Input.FirstTunerIndex);
      Lock.ReleaseWriterLock();
    }

    /// <summary>
    /// Groups IDs by their top twelve bits, and for two groups also compares the whole ID against a
    /// bound. Example: 0x1003FFFF shifts to 0x100 and is below 0x10040000, so it returns true,
    /// while 0x10040000 is in the same group and returns false. IDs in no listed group return
    /// false.
    /// </summary>
    protected bool DetectLegacy(uint DeviceID)
    {
      switch (DeviceID >> 20)
      {
        case 0x100u:
          return DeviceID < 0x10040000u;
        case 0x101u:
        case 0x102u:
        case 0x103u:
        case 0x111u:
        case 0x121u:
        case 0x122u:
          return true;
        case 0x120u:
          return DeviceID < 0x12030000u;
      }
      return false;
    }

    /// <summary>
    /// Uses the model reported by the live handle once the device is marked Discovered. Otherwise,
    /// or when the handle or string is null, it reads Model from tuner 0's registry key (the
    /// "{Name}-0" key the tuner constructor builds). It falls back to "unknown" when that value is
    /// absent or empty.
    /// </summary>
    protected unsafe string GetFirmwareModelInternal()
    {
      if (Discovered)
      {
        if (hd != null)
        {
          sbyte* modelStr = hdhomerun_device_get_model_str(hd);
          if (modelStr != null)
          {
            return CStringToSystemString(modelStr);
          }
        }
      }
      string model = RegistryGetValueString(string.Format("HKEY_LOCAL_MACHINE\\SOFTWARE\\Bririfen\\HDHomeRun\\Tuners\\{0}-0", Name), "Model");
      if (model != null && model != "")
      {
        return model;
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

    /// <summary>
    /// Reset to zero at the start of each detection run by DetectExecuteEntry.
    /// </summary>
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

    /// <summary>
    /// Read under the reader lock so the read does not overlap a writer.
    /// </summary>
    public ushort FoundErrorCode()
    {
      Lock.AcquireReaderLock(Timeout.Infinite);
      ushort errorCode = FFoundErrorCode;
      Lock.ReleaseReaderLock();
      return errorCode;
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

    /// <summary>
    /// Finds the device from the name first, then searches that device's inputs for the full name;
    /// returns null when either lookup fails.
    /// </summary>
    public THDHomeRunDeviceInput InputFind(string Name)
    {
      THDHomeRunDevice device = DeviceFind(Name);
      if (device == null)
      {
        return null;
      }
      return device.InputFind(Name);
    }

    /// <summary>
    /// Returns the first input of the first device that has one, leaving that device's walk open;
    /// devices with no inputs have their walks closed before moving on.
    /// </summary>
    public THDHomeRunDeviceInput InputFirst()
    {
      THDHomeRunDevice device = DeviceFirst();
      if (device != null)
      {
        THDHomeRunDeviceInput input;
        do
        {
          input = device.InputFirst();
          if (input != null)
          {
            return input;
          }
          device.InputIterateComplete();
          device = DeviceNext();
        }
        while (device != null);
      }
      return null;
    }

    public THDHomeRunDeviceTuner TunerFind(string Name)
    {
      THDHomeRunDevice device = DeviceFind(Name);
      if (device == null)
      {
        return null;
      }
      return device.TunerFind(Name);
    }

    /// <summary>
    /// Same shape as InputFirst, one level further down: it uses each device's own tuner walk.
    /// </summary>
    public THDHomeRunDeviceTuner TunerFirst()
    {
      THDHomeRunDevice device = DeviceFirst();
      if (device != null)
      {
        THDHomeRunDeviceTuner tuner;
        do
        {
          tuner = device.TunerFirst();
          if (tuner != null)
          {
            return tuner;
          }
          device.TunerIterateComplete();
          device = DeviceNext();
        }
        while (device != null);
      }
      return null;
    }

    /// <summary>
    /// Order matters: Entry clears the flags, the middle passes mark what they find, and Cleanup
    /// prunes whatever was left unmarked.
    /// </summary>
    public void Detect()
    {
      DetectExecuteEntry();
      DetectExecuteDiscover();
      DetectExecuteRegistry();
      DetectExecuteDirectShowFilters();
      DetectExecuteCleanup();
    }

    /// <summary>
    /// Skips the discovery and filter passes, so only what the registry pass marks survives
    /// Cleanup.
    /// </summary>
    public void DetectRegistry()
    {
      DetectExecuteEntry();
      DetectExecuteRegistry();
      DetectExecuteCleanup();
    }

    /// <summary>
    /// Example: 0x1001FFFF shifts to 0x100 and is below 0x10020000, so it returns true. IDs whose
    /// top twelve bits are 0x101 or 0x121 always give true, and every other group gives false.
    /// </summary>
    protected bool DetectMultipleInputs(uint DeviceID)
    {
      switch (DeviceID >> 20)
      {
        case 0x100u:
          return DeviceID < 0x10020000u;
        case 0x101u:
        case 0x121u:
          return true;
      }
      return false;
    }

    /// <summary>
    /// A nested walk over devices, inputs and tuners; each inner walk is closed before the outer
    /// walk advances.
    /// </summary>
    protected void DetectExecuteEntry()
    {
      FFoundErrorCode = 0;
      THDHomeRunDevice device = DeviceFirst();
      if (device != null)
      {
        while (true)
        {
          device.Discovered = false;
          THDHomeRunDeviceInput input = device.InputFirst();
          if (input != null)
          {
            while (true)
            {
              input.Discovered = false;
              THDHomeRunDeviceTuner tuner = input.TunerFirst();
              if (tuner != null)
              {
                while (true)
                {
                  tuner.Discovered = false;
                  tuner.RegRegistered = false;
                  tuner.BDARegistered = false;
                  tuner.DRIBDARegistered = false;
                  tuner = input.TunerNext();
                  if (tuner == null)
                  {
                    break;
                  }
                }
              }
              input.TunerIterateComplete();
              input = device.InputNext();
              if (input == null)
              {
                break;
              }
            }
          }
          device.InputIterateComplete();
          device = DeviceNext();
          if (device == null)
          {
            break;
          }
        }
      }
      DeviceIterateComplete();
    }

    /// <summary>
    /// Prunes from the bottom up. A tuner is removed when none of its four flags is set. An input
    /// is kept if it is Discovered or still has a flagged tuner, and a device is kept if it is
    /// Discovered or kept an input. Example: a tuner with only BDARegistered set survives, and
    /// keeps its input and device even when neither was discovered.
    /// </summary>
    protected void DetectExecuteCleanup()
    {
      List<THDHomeRunDevice> removeDevices = new List<THDHomeRunDevice>();
      THDHomeRunDevice device = DeviceFirst();
      if (device != null)
      {
        while (true)
        {
          List<THDHomeRunDeviceInput> removeInputs = new List<THDHomeRunDeviceInput>();
          bool deviceInUse = false;
          THDHomeRunDeviceInput input = device.InputFirst();
          if (input != null)
          {
            while (true)
            {
              List<THDHomeRunDeviceTuner> removeTuners = new List<THDHomeRunDeviceTuner>();
              bool inputInUse = false;
              THDHomeRunDeviceTuner tuner = input.TunerFirst();
              if (tuner != null)
              {
                while (true)
                {
                  if (!tuner.Discovered && !tuner.RegRegistered && !tuner.BDARegistered && !tuner.DRIBDARegistered)
                  {
                    removeTuners.Add(tuner);
                  }
                  else
                  {
                    inputInUse = true;
                  }
                  tuner = input.TunerNext();
                  if (tuner == null)
                  {
                    break;
                  }
                }
              }
              input.TunerIterateComplete();
              // Removals are applied after the tuner walk is closed, so the dictionary is not
              // changed in the middle of the walk.
              foreach (THDHomeRunDeviceTuner removeTuner in removeTuners)
              {
                input.RemoveTuner(removeTuner);
              }
              if (!input.Discovered && !inputInUse)
              {
                removeInputs.Add(input);
              }
              else
              {
                deviceInUse = true;
              }
              input = device.InputNext();
              if (input == null)
              {
                break;
              }
            }
          }
          device.InputIterateComplete();
          foreach (THDHomeRunDeviceInput removeInput in removeInputs)
          {
            device.RemoveInput(removeInput);
          }
          if (!device.Discovered && !deviceInUse)
          {
            removeDevices.Add(device);
          }
          device = DeviceNext();
          if (device == null)
          {
            break;
          }
        }
      }
      // Device removals are collected during the walk and applied to DeviceList afterwards, before
      // DeviceIterateComplete ends the walk.
      foreach (THDHomeRunDevice removeDevice in removeDevices)
      {
        DeviceList.Remove(removeDevice.DeviceID);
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

  /// <summary>
  /// Describes what to tune. A null Tuner means no tuner has been chosen, and in the viewer thread
  /// it means stop.
  /// </summary>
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

    /// <summary>
    /// Copies field by field; Input and Tuner remain shared references, so both requests point at
    /// the same objects.
    /// </summary>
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

    /// <summary>
    /// Input and Tuner compare by reference and the strings compare by value; a null Reference
    /// throws NullReferenceException.
    /// </summary>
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

  /// <summary>
  /// Default viewer that does nothing: it never reports playing, and Start reports failure.
  /// </summary>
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
      if (Viewer == null)
      {
        return false;
      }
      return Viewer.IsPlaying();
    }

    /// <summary>
    /// Creates the viewer on first use, picks a tuner, and only then starts; if any step fails it
    /// returns false without starting.
    /// </summary>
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
      return Viewer.Start(TuneRequest);
    }

    public void Stop()
    {
      if (Viewer != null)
      {
        Viewer.Stop();
      }
    }

    public void Destroy()
    {
      if (Viewer != null)
      {
        Viewer.Destroy();
        // Setting Viewer to null lets the next Start allocate a new viewer.
        Viewer = null;
      }
    }

    /// <summary>
    /// A tuner already named in the request is only checked, with true as the last argument.
    /// Otherwise each tuner of the input is tried with false, and the first that passes stays in
    /// the request. If none passes, the input's first tuner is retried with true. Input must be set
    /// when Tuner is null.
    /// </summary>
    protected unsafe bool SelectTuner(TViewerTuneRequest TuneRequest)
    {
      InuseForm inuseForm = new InuseForm();
      if (TuneRequest.Tuner != null)
      {
        return inuseForm.LockkeyCheckNone(Title, TuneRequest.Tuner.hd, true);
      }
      TuneRequest.Tuner = TuneRequest.Input.TunerFirst();
      while (TuneRequest.Tuner != null)
      {
        if (inuseForm.LockkeyCheckNone(Title, TuneRequest.Tuner.hd, false))
        {
          // The walk is closed before returning, since the loop leaves it open.
          TuneRequest.Input.TunerIterateComplete();
          return true;
        }
        TuneRequest.Tuner = TuneRequest.Input.TunerNext();
      }
      TuneRequest.Input.TunerIterateComplete();
      TuneRequest.Tuner = TuneRequest.Input.TunerFirst();
      TuneRequest.Input.TunerIterateComplete();
      if (TuneRequest.Tuner == null)
      {
        return false;
      }
      return inuseForm.LockkeyCheckNone(Title, TuneRequest.Tuner.hd, true);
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

    /// <summary>
    /// The viewer thread works from CurrentTuneRequest. Other threads write NewTuneRequest and
    /// NewTuneRequestPending under Lock, and the thread copies them over under the same lock.
    /// </summary>
    protected readonly TViewerTuneRequest CurrentTuneRequest;

    protected readonly TViewerTuneRequest NewTuneRequest;

    protected bool NewTuneRequestPending;

    public override bool IsPlaying()
    {
      return IsExeActive();
    }

    /// <summary>
    /// Queues an empty request, whose null Tuner makes the thread call ViewerThreadStopPlaying, and
    /// interrupts the thread so it leaves its wait.
    /// </summary>
    public override void Stop()
    {
      Lock.AcquireWriterLock(Timeout.Infinite);
      NewTuneRequest.op_Assign(new TViewerTuneRequest());
      NewTuneRequestPending = true;
      ViewerThread.Interrupt();
      Lock.ReleaseWriterLock();
    }

    /// <summary>
    /// The lock is released before Join because the thread must take the same writer lock to see
    /// that ViewerThreadRunState is false; holding it across Join would block both threads.
    /// </summary>
    public override void Destroy()
    {
      Lock.AcquireWriterLock(Timeout.Infinite);
      ViewerThreadRunState = false;
      ViewerThread.Interrupt();
      Lock.ReleaseWriterLock();
      ViewerThread.Join();
    }

    protected virtual string ViewerThreadGetCommandLine(TViewerTuneRequest TuneRequest)
    {
      return null;
    }

    /// <summary>
    /// Setting hd to null after destroying it keeps a repeat call from destroying the handle again.
    /// </summary>
    protected virtual unsafe void ViewerThreadStopPlaying()
    {
      if (ViewerExeProcess != null)
      {
        StopExe();
      }
      if (hd != null)
      {
        hdhomerun_device_destroy(hd);
        hd = null;
      }
      hdhomerun_debug_set_prefix(dbg, null);
    }

    protected virtual void ViewerThreadPlaying()
    {
      // Waits with uint.MaxValue until an Interrupt from Stop or Destroy wakes the thread.
      ViewerThreadSleep(uint.MaxValue);
    }

    protected virtual void ViewerThreadNotPlaying()
    {
      ViewerThreadSleep(uint.MaxValue);
    }

    /// <summary>
    /// Each pass waits through the Playing or NotPlaying hook, then checks under the writer lock
    /// whether to exit or take a pending request. The pending request is copied and its flag
    /// cleared before unlocking, so a later Stop queues a fresh request instead of altering the one
    /// in use. Starting and stopping run outside the lock, so Stop and Destroy callers are not held
    /// up by them.
    /// </summary>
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
        Lock.AcquireWriterLock(Timeout.Infinite);
        if (!ViewerThreadRunState)
        {
          // Leaves the loop still holding the writer lock, which is released right after the loop.
          break;
        }
        if (NewTuneRequestPending)
        {
          CurrentTuneRequest.op_Assign(NewTuneRequest);
          NewTuneRequestPending = false;
          Lock.ReleaseWriterLock();
          if (CurrentTuneRequest.Tuner != null)
          {
            ViewerThreadStartPlaying(CurrentTuneRequest);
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
      // Stopping again as the thread ends releases the running exe and the handle.
      ViewerThreadStopPlaying();
    }
  }
}
