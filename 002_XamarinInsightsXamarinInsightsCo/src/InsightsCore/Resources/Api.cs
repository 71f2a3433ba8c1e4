/*
 * String constants naming API resources: collected, crash, crash blob, device, identity, session,
 * track and ping.
 */
namespace Xamarin.InsightsCore.Resources {

internal static class Api {
 public const string Collected = "collected";
 public const string Crash = "crash";
 public const string CrashBlob = "crashblob";
 public const string Device = "device";
 public const string Identity = "identity";
 public const string Session = "session";
 public const string Track = "track";
 public const string Ping = "ping";
}
}
