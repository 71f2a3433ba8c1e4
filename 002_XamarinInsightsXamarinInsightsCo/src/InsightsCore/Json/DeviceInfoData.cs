/*
 * Describes the device and app as public fields that TinyJson serializes into a report. Most
 * fields carry a JsonFieldType attribute naming a CollectionTypes category such as hardware,
 * network, jailbreak or locale. ApplicationID, PlatformID and OS carry none.
 */
using System;
using Xamarin.InsightsCore.Xamarin.InsightsCore.Attributes;
using CollectionTypes = Xamarin.Insights.CollectionTypes;

namespace Xamarin.InsightsCore.Json
{
  internal class DeviceInfoData
  {
    public string ApplicationID;
    public string PlatformID;

    [JsonFieldType(CollectionTypes.HardwareInfo)]
    public Drive[] Drives;

    [JsonFieldType(CollectionTypes.Jailbroken)]
    public bool Jailbroken;

    [JsonFieldType(CollectionTypes.HardwareInfo)]
    public string Manufacturer;

    [JsonFieldType(CollectionTypes.NetworkInfo)]
    public string MobileOperator;

    [JsonFieldType(CollectionTypes.HardwareInfo)]
    public string Model;

    public string OS;

    [JsonFieldType(CollectionTypes.HardwareInfo)]
    public DeviceResolution PhysicalSize;

    [JsonFieldType(CollectionTypes.HardwareInfo)]
    public DeviceResolution Resolution;

    [JsonFieldType(CollectionTypes.HardwareInfo)]
    public long TotalMemory;

    [JsonFieldType(CollectionTypes.HardwareInfo)]
    public int CpuCount;

    [JsonFieldType(CollectionTypes.Locale)]
    public string Locale;

    [JsonFieldType(CollectionTypes.HardwareInfo)]
    public string Version;

    /// <summary>
    /// Serializes the whole object, nested Drives and resolutions included, with TinyJson's default
    /// settings.
    /// </summary>
    internal string GetRepresentation()
    {
      return TinyJson.Serialize(this);
    }
  }

  /// <summary>
  /// One storage volume with its name and size, as listed in DeviceInfoData.Drives.
  /// </summary>
  internal class Drive
  {
    public string Name;
    public long Size;
  }

}
