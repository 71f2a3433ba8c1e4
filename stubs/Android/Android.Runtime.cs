// Stand-in for Xamarin.Android (Mono.Android), written from the callers.
using System;

namespace Android.Runtime
{
	public class RaiseThrowableEventArgs : EventArgs
	{
		public RaiseThrowableEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; private set; }
	}

	/// <summary>Raises UnhandledExceptionRaiser for every exception nothing caught.</summary>
	public static class AndroidEnvironment
	{
		static AndroidEnvironment()
		{
			AppDomain.CurrentDomain.UnhandledException += (sender, e) => {
				var handler = UnhandledExceptionRaiser;
				if (handler != null)
					handler(sender, new RaiseThrowableEventArgs(e.ExceptionObject as Exception));
			};
		}

		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
	}

	/// <summary>Resource ids are the app's own generated constants; there are no library ids to merge.</summary>
	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
		}
	}

	public static class Extensions
	{
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
		{
			var result = instance as TResult;
			if (instance != null && result == null)
				throw new InvalidCastException(instance.GetType() + " is not a " + typeof(TResult));
			return result;
		}
	}
}
