/*
 * Base for messages sent to the server. Construction stamps the device id, linked identity, API
 * revision, client and app versions, and a millisecond timestamp. A static counter under a shared
 * lock numbers envelopes created within the same millisecond, so their order survives equal
 * timestamps. Identity, RawException and Track use the protected constructor, which takes the
 * device id from Device.Id.
 */
using Xamarin.InsightsCore.Xamarin.InsightsCore.Attributes;

namespace Xamarin.InsightsCore.Json
{
  internal class Envelope
  {
    [JsonIgnore]
    public readonly int ApiRevision;

    public readonly string AppVersion;
    public readonly string AppExtraVersion;
    public readonly string ClientVersion;
    public readonly string DeviceId;

    public readonly long Timestamp;
    public readonly long InTimestampOrder;

    public readonly string LinkedIdentity;

    private static readonly object syncRoot = new object();

    private Envelope(string uniqueDeviceId, int apiRevision, string linkedIdentity)
    {
      LinkedIdentity = linkedIdentity;
      DeviceId = uniqueDeviceId;
      ApiRevision = apiRevision;
      Timestamp = Utilities.GetMillisecondsSinceEpoch();
      lock (syncRoot)
      {
        // Example: envelopes created at 1000, 1000, 1000 and 1001 ms get InTimestampOrder 0, 1, 2
        // and 0.
        if (Timestamp != lastRecordedTimestamp)
        {
          System.Threading.Interlocked.Exchange(ref globalCounter, 0);
          System.Threading.Interlocked.Exchange(ref lastRecordedTimestamp, Timestamp);
        }
        InTimestampOrder = globalCounter;
        System.Threading.Interlocked.Increment(ref globalCounter);
      }
      ClientVersion = "1.11.0-tree";
      AppVersion = Device.PlatformServices.GetAppVersion();
      AppExtraVersion = Device.PlatformServices.GetAppExtraVersion();
    }
    protected Envelope(int apiRevision, string linkedIdentity)
		    : this(Device.Id, apiRevision, linkedIdentity)
    {
    }
    public override string ToString()
    {
      return TinyJson.Serialize(this, 16);
    }

    private static long globalCounter;
    private static long lastRecordedTimestamp;
  }
}
