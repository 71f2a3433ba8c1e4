/*
 * Declares the uploader that IPlatformServices.CreateWebPoster returns. It posts blobs, JSON
 * strings or bytes, using GZip unless another CompressionType is passed, and can ping a host for a
 * dictionary reply.
 */
using Xamarin.InsightsCore.States;
using System.Collections.Generic;

namespace Xamarin.InsightsCore
{
  internal interface IWebPoster
  {
    void WebPostBlob(string host, string apikey, ApiBlob blob);

    void WebPostString(string endpoint, string json, CompressionType compressionType = CompressionType.GZip);

    void WebPostBytes(string endpoint, byte[] data, CompressionType compressionType = CompressionType.GZip);

    IDictionary<string, string> TestPing(string host);
  }
}
