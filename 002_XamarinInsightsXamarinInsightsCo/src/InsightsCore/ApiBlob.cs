using Xamarin.InsightsCore.Xamarin.InsightsCore.Attributes;


namespace Xamarin.InsightsCore
{
	class ApiBlob
	{
		// The API revision.
		public readonly int ApiRevision;

		// A string representation of the data.
		private string dataStringLazyCached;

		// The destination API endpoint
		public readonly string Endpoint;

		[JsonIgnore]
		public readonly long Timestamp;

		[JsonIgnore]
		public readonly long InTimestampOrder;

		// The dynamic data for the blob (not available when created from a data string).
		private readonly Json.Envelope envelope;

		/// <summary>
		/// Serialized from the envelope on first read and then cached. An empty cached value is
		/// serialized again on every read.
		/// </summary>
		public string DataString {
		    get {

					// Dynamically serialize the envelope if we need to, and cache the value.
					if (string.IsNullOrEmpty (dataStringLazyCached)) {
						dataStringLazyCached = envelope.ToString();
					}

		        return dataStringLazyCached;
		    } 
		}

		/// <summary>
		/// Blobs built from a data string have no envelope, and Timestamp and InTimestampOrder stay
		/// 0.
		/// </summary>
		public ApiBlob (string endpoint, int apiRevision, string dataString)
		{
			dataStringLazyCached = dataString;
			ApiRevision = apiRevision;
			Endpoint = endpoint;
		}

		public ApiBlob (string endpoint, Json.Envelope dataEnvelope)
		{
			envelope = dataEnvelope;

			Endpoint = endpoint;
			ApiRevision = dataEnvelope.ApiRevision;
		    Timestamp = dataEnvelope.Timestamp;

			InTimestampOrder = dataEnvelope.InTimestampOrder;

		}

		/// <summary>
		/// Serializes now and replaces any cached string.
		/// </summary>
		public void LazyCacheDataString()
		{
			dataStringLazyCached = envelope.ToString();
		}

		public override int GetHashCode()
		{
			// Keys on endpoint, revision and data; for example "x", 2 and "{}" give "x2{}".
			return (Endpoint + ApiRevision + DataString).GetHashCode ();
		}

		public override bool Equals(object obj)
		{
			// Two blobs are equal whenever their hash codes match.
			return obj != null && obj.GetHashCode () == GetHashCode ();
		}

		public override string ToString()
		{
			return string.Format ("{0}({1}): {2}", Endpoint, ApiRevision, DataString);
		}

		/**
    	* @return The path in the API signed with a given API key. For read-write operations.
    	*/
		public string GetApiPath(string apiKey)
		{
			// Calculate the path and return it.
			return string.Format ("{0}?apikey={1}&apiRevision={2}", Endpoint, apiKey, ApiRevision);
		}

	}
}
