using System;
using System.Collections.Generic;
using System.Threading;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using static hdhomerun.Module1;

namespace hdhomerun
{
  public partial class THDHomeRunDeviceInput
  {
    public THDHomeRunDeviceTuner TunerFirst()
    {
      Lock.AcquireWriterLock(Timeout.Infinite);
      TunerEnum = TunerList.GetEnumerator();
      return TunerNext();
    }

    public THDHomeRunDeviceTuner TunerNext()
    {
      return THDHomeRunDeviceList.WalkNext<THDHomeRunDeviceTuner>(ref TunerEnum);
    }
  }

  public partial class THDHomeRunDevice
  {
    public THDHomeRunDeviceInput InputFirst()
    {
      Lock.AcquireWriterLock(Timeout.Infinite);
      InputEnum = InputList.GetEnumerator();
      return InputNext();
    }

    public THDHomeRunDeviceInput InputNext()
    {
      return THDHomeRunDeviceList.WalkNext<THDHomeRunDeviceInput>(ref InputEnum);
    }

    /// <summary>
    /// Continues the walk that TunerFirst began: the rest of the current input, then the tuners of
    /// the inputs after it.
    /// </summary>
    public THDHomeRunDeviceTuner TunerNext()
    {
      if (InputEnum == null)
      {
        return null;
      }
      THDHomeRunDeviceInput input = ((Dictionary<uint, THDHomeRunDeviceInput>.Enumerator)InputEnum).Current.Value;
      THDHomeRunDeviceTuner tuner = input?.TunerNext();
      while (tuner == null && input != null)
      {
        input.TunerIterateComplete();
        input = InputNext();
        tuner = input?.TunerFirst();
      }
      return tuner;
    }

    public void TunerIterateComplete()
    {
      if (InputEnum != null)
      {
        ((Dictionary<uint, THDHomeRunDeviceInput>.Enumerator)InputEnum).Current.Value?.TunerIterateComplete();
      }
      InputIterateComplete();
    }

    /// <summary>
    /// The words after "name:" in the device's /sys/features, or null when the device gives none.
    /// </summary>
    protected unsafe string DetectFeature(string Name)
    {
      string features, error;
      if (!Discovered || hdhomerun_device_get_var(hd, "/sys/features", out features, out error) <= 0)
      {
        return null;
      }
      foreach (string line in features.Split('\n'))
      {
        if (line.StartsWith(Name + ":"))
        {
          return line.Substring(Name.Length + 1).Trim();
        }
      }
      return null;
    }

    protected string DetectSupportedChannelmapsInternal()
    {
      return DetectFeature("channelmap") ?? GuessSupportedChannelmaps();
    }

    protected string DetectSupportedTranscodeProfilesInternal()
    {
      return DetectFeature("transcode") ?? GuessSupportedTranscodeProfiles();
    }
  }

  public partial class THDHomeRunDeviceList
  {
    public THDHomeRunDevice DeviceFirst()
    {
      Lock.AcquireWriterLock(Timeout.Infinite);
      DeviceEnum = DeviceList.GetEnumerator();
      return DeviceNext();
    }

    public THDHomeRunDevice DeviceNext()
    {
      return THDHomeRunDeviceList.WalkNext<THDHomeRunDevice>(ref DeviceEnum);
    }

    /// <summary>
    /// Finds the device by the part of Name before any '-', such as "1010ABCD" of "1010ABCD-1".
    /// </summary>
    public THDHomeRunDevice DeviceFind(string Name)
    {
      string DeviceName = Name.Split('-')[0];
      THDHomeRunDevice device = DeviceFirst();
      while (device != null && device.Name != DeviceName)
      {
        device = DeviceNext();
      }
      DeviceIterateComplete();
      return device;
    }

    /// <summary>
    /// The device, input and tuner for a tuner index, each added when missing. A device with
    /// multiple inputs has one input per tuner; otherwise one input holds them all.
    /// </summary>
    protected THDHomeRunDeviceTuner AddTuner(uint DeviceID, uint TunerIndex)
    {
      THDHomeRunDevice device;
      Lock.AcquireWriterLock(Timeout.Infinite);
      if (!DeviceList.TryGetValue(DeviceID, out device))
      {
        device = new THDHomeRunDevice(DeviceID);
        DeviceList.Add(DeviceID, device);
      }
      Lock.ReleaseWriterLock();
      bool MultipleInputs = DetectMultipleInputs(DeviceID);
      return device.AddInput(MultipleInputs, MultipleInputs ? TunerIndex : 0u).AddTuner(TunerIndex);
    }

    protected unsafe void DetectExecuteDiscover()
    {
      List<hdhomerun_discover_device_t> result;
      if (hdhomerun_discover_find_devices(0u, dbg, out result) < 0)
      {
        return;
      }
      foreach (hdhomerun_discover_device_t found in result)
      {
        for (uint TunerIndex = 0; TunerIndex < found.tuner_count; TunerIndex++)
        {
          THDHomeRunDeviceTuner tuner = AddTuner(found.device_id, TunerIndex);
          tuner.Discovered = true;
          tuner.Input.Discovered = true;
          tuner.Device.Discovered = true;
          tuner.Device.DeviceAuth = found.device_auth;
          tuner.Device.BaseUrl = found.base_url;
        }
      }
    }

    protected void DetectExecuteRegistry()
    {
      RegistryKey tuners = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Bririfen\\HDHomeRun\\Tuners");
      if (tuners == null)
      {
        return;
      }
      foreach (string name in tuners.GetSubKeyNames())
      {
        Match match = TunerNameRegex.Match(name);
        if (match.Success)
        {
          AddTuner(Convert.ToUInt32(match.Groups[1].Value, 16), Convert.ToUInt32(match.Groups[2].Value)).RegRegistered = true;
        }
      }
      tuners.Close();
    }

    /// <summary>
    /// A BDA tuner filter whose name holds a tuner's name marks that tuner; a name with "DRI" in
    /// it marks it as a DRI BDA tuner.
    /// </summary>
    protected void DetectExecuteDirectShowFilters()
    {
      foreach (string name in DirectShow.FilterNames(DirectShow.KSCATEGORY_BDA_NETWORK_TUNER))
      {
        Match match = TunerNameRegex.Match(name);
        if (!match.Success)
        {
          continue;
        }
        THDHomeRunDeviceTuner tuner = AddTuner(Convert.ToUInt32(match.Groups[1].Value, 16), Convert.ToUInt32(match.Groups[2].Value));
        if (name.Contains("DRI"))
        {
          tuner.DRIBDARegistered = true;
        }
        else
        {
          tuner.BDARegistered = true;
        }
      }
    }

    /// <summary>
    /// The next entry of a walk whose dictionary enumerator Enum holds, or null at its end.
    /// </summary>
    internal static T WalkNext<T>(ref ValueType Enum) where T : class
    {
      if (Enum == null)
      {
        return null;
      }
      Dictionary<uint, T>.Enumerator enumerator = (Dictionary<uint, T>.Enumerator)Enum;
      bool found = enumerator.MoveNext();
      Enum = enumerator;
      return found ? enumerator.Current.Value : null;
    }

    protected static readonly Regex TunerNameRegex = new Regex("([0-9A-Fa-f]{8})-([0-9]+)");
  }
}
