/*
 * Event argument carriers that platform services pass to Core's handlers for tracking, crashes,
 * crash blobs, network changes and background transitions.
 */
using System;
using System.Collections.Generic;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
	internal class PortableTrackEventArgs : EventArgs {
		public string ID;
		public IDictionary<string, string> Data;

		public PortableTrackEventArgs(string id, IDictionary<string, string> data) {
			ID = id;
			Data = data;
		}
	}
	internal class PortableUnhandledExceptionEventArgs : EventArgs
	{
		/// <summary>
		/// Defaults DisableInsights to false, so HandleInternalException logs the exception without
		/// disabling.
		/// </summary>
		public PortableUnhandledExceptionEventArgs ( Exception exception ) : this ( exception , false )
		{
		}

		public bool DisableInsights;

		public PortableUnhandledExceptionEventArgs ( Exception exception , bool disableInsights ) {
			Exception = exception;
			DisableInsights = disableInsights;
		}

		/// <summary>
		/// This constructor leaves Exception null and DisableInsights false.
		/// </summary>
		public PortableUnhandledExceptionEventArgs ( ) {
		}

		public Exception Exception { get; set; }
	}

	internal class PortableCrashBlobEventArgs : EventArgs {
		public PortableCrashBlobEventArgs(byte[] blob, string type) {
			Blob = blob;
			BlobType = type;
		}

		public byte[] Blob { get; set; }
		public string BlobType { get; set; }
	}

	internal class FuzzyNetworkChangeEventArgs : EventArgs
	{
		public readonly FuzzyNetworkState State;
		public readonly string DetailedNetworkType;
		
		/// <summary>
		/// The detailed type is derived from the state, for example Limited gives "cellular", using
		/// the same mapping Core.OnNetworkChanged uses for genericStatus. The two fields therefore
		/// agree unless the two-argument constructor supplies its own text.
		/// </summary>
		public FuzzyNetworkChangeEventArgs(FuzzyNetworkState state) {
			State = state;
			switch (state)
			{
				case FuzzyNetworkState.Unlimited:
					DetailedNetworkType = "wifi";
					break;
				case FuzzyNetworkState.Limited:
					DetailedNetworkType = "cellular";
					break;
				case FuzzyNetworkState.Expensive:
					DetailedNetworkType = "roaming";
					break;
				default:
					DetailedNetworkType = "unavailable";
					break;
			}
		}

		public FuzzyNetworkChangeEventArgs(FuzzyNetworkState state, string detailedNetworkType)
		{
			State = state;
			DetailedNetworkType = detailedNetworkType;
		}
	}

	internal class BackgroundedChangedEventArgs : EventArgs
	{
		public bool IsBackgrounded;
		public BackgroundedChangedEventArgs(bool isBackgrounded)
		{
			IsBackgrounded = isBackgrounded;
		}
	}
}
