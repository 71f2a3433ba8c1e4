/*
 * Snapshot of changeable device conditions (battery, orientation, free space, memory and network)
 * that RawException.GetRawException attaches through IPlatformServices.GetDeviceState. Each field
 * carries a JsonFieldType attribute naming an OS, network or hardware category.
 */
using Xamarin.InsightsCore.Xamarin.InsightsCore.Attributes;
using CollectionTypes = Xamarin.Insights.CollectionTypes;

namespace Xamarin.InsightsCore.Json
{
  internal class DeviceState
  {
    [JsonFieldType(CollectionTypes.OSInfo)]
    public float BatteryLevel;

    [JsonFieldType(CollectionTypes.OSInfo)]
    public bool Charging;

    [JsonFieldType(CollectionTypes.OSInfo)]
    public string DeviceOrientation;

    [JsonFieldType(CollectionTypes.OSInfo)]
    public long FreeSpace;

    [JsonFieldType(CollectionTypes.OSInfo)]
    public long MemoryUse;

    [JsonFieldType(CollectionTypes.NetworkInfo)]
    public string MobileOperator;

    [JsonFieldType(CollectionTypes.NetworkInfo)]
    public string NetworkState;

    [JsonFieldType(CollectionTypes.HardwareInfo)]
    public long TotalMemory;
  }
}
