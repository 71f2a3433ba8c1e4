// Stand-in for Xamarin.Android (Mono.Android), written from the callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public bool MainLauncher { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	/// <summary>The process's application object (Context.ApplicationContext).</summary>
	public class Application : Context
	{
		internal static readonly Application Current = new Application();

		private readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

		public override Context ApplicationContext
		{
			get { return this; }
		}

		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
		{
			lock (callbacks)
				callbacks.Add(callback);
		}

		internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
		{
			IActivityLifecycleCallbacks[] current;
			lock (callbacks)
				current = callbacks.ToArray();
			foreach (var callback in current)
				call(callback);
		}

		public interface IActivityLifecycleCallbacks : Android.Runtime.IJavaObject
		{
			void OnActivityResumed(Activity activity);
			void OnActivityPaused(Activity activity);
			void OnActivityDestroyed(Activity activity);
		}
	}

	public class Activity : Context
	{
		private readonly Window window = new Window();

		public Window Window
		{
			get { return window; }
		}

		public bool IsFinishing { get; private set; }

		public bool RequestWindowFeature(WindowFeatures featureId)
		{
			return window.RequestFeature(featureId);
		}

		#region Life cycle (called by the system through the Perform* methods)

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnResume()
		{
			Application.Current.Dispatch(c => c.OnActivityResumed(this));
		}

		protected virtual void OnPause()
		{
			Application.Current.Dispatch(c => c.OnActivityPaused(this));
		}

		protected virtual void OnDestroy()
		{
			Application.Current.Dispatch(c => c.OnActivityDestroyed(this));
		}

		public virtual void OnWindowFocusChanged(bool hasFocus)
		{
		}

		/// <summary>As Android: the back key finishes the activity.</summary>
		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			if (keyCode != Keycode.Back)
				return false;
			OnBackPressed();
			return true;
		}

		public virtual void OnBackPressed()
		{
			Finish();
		}

		public virtual void Finish()
		{
			// Only sets IsFinishing here; Android's finish also ends the activity, calling OnPause
			// and OnDestroy.
			IsFinishing = true;
		}

		public void PerformCreate(Bundle savedInstanceState)
		{
			OnCreate(savedInstanceState);
		}

		public void PerformResume()
		{
			OnResume();
		}

		public void PerformPause()
		{
			OnPause();
		}

		public void PerformDestroy()
		{
			OnDestroy();
		}

		#endregion
	}

	public class ActivityManager : Java.Lang.Object
	{
		/// <summary>Reads the machine's available memory from /proc/meminfo.</summary>
		public void GetMemoryInfo(MemoryInfo outInfo)
		{
			var match = Regex.Match(File.ReadAllText("/proc/meminfo"), @"MemAvailable:\s+(\d+)");
			// Only AvailMem is set: the MemAvailable kB value times 1024, or 0 without that line;
			// Android also fills totalMem, threshold and lowMemory.
			outInfo.AvailMem = match.Success ? long.Parse(match.Groups[1].Value) * 1024L : 0;
		}

		public class MemoryInfo : Java.Lang.Object
		{
			public long AvailMem { get; set; }
		}
	}
}
