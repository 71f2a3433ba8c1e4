/*
 * Declares the platform layer the core code calls for device identity, app and device state, file
 * storage, compression, web posting, timing, hashing and logging. Through seven events it also
 * reports crashes, internal exceptions, backgrounding, termination, new crash blobs, network
 * changes and track events. Envelope, ExceptionMessage and RawException reach it through
 * Device.PlatformServices to fill their fields.
 */
using System;
using System.IO;
using System.Reflection;
using Xamarin.InsightsCore.Json;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{

  internal interface IPlatformServices
  {
    event EventHandler<PortableUnhandledExceptionEventArgs> UnhandledException;

    event EventHandler<PortableUnhandledExceptionEventArgs> InternalException;

    event EventHandler<BackgroundedChangedEventArgs> BackgroundStateChange;

    event EventHandler<EventArgs> Terminating;

    event EventHandler<PortableCrashBlobEventArgs> NewCrashBlob;

    event EventHandler<FuzzyNetworkChangeEventArgs> NetworkChanged;

    event EventHandler<PortableTrackEventArgs> TrackEvent;

    void Ready();

    /// <summary>
    /// Takes an emitter whose only member is an UnhandledException event with the same argument
    /// type as this interface's own UnhandledException event.
    /// </summary>
    void InjectMockEventEmitter(IMockUnhandledExceptionEventEmitter eventEmitter);

    string GetDeviceId ();

    bool IsBackgrounded ();

    IExceptionProcessor GetExceptionProcessor();

    System.Reflection.Assembly[] GetAssemblies ();

    DeviceInfoData GetDeviceInfoData ();

    Stream GetFileReadStream (string id);

    Stream GetFileWriteStream (string id);
    
    string[] GetDirectoryListing ();

    void DeleteFile(string filename);

    AppState GetAppState ();

    DeviceState GetDeviceState ();

    string GetAppVersion ();

    string GetAppExtraVersion ();

    void LogDebug (string message);

    void LogWarning (string message);

    bool IsCompressedStreamSupported();

    Stream GetCompressedStream(Stream stream, CompressionMode compressionMode);

    IWebPoster CreateWebPoster();

    IStopwatch GetStopwatch();

    string GenerateHash(string input);

    void EmitInternalException (Exception exception, bool disableInsights = false);

    long GetMilliSecondsSinceEpoch ();

    string SystemLogs();
  }

}
