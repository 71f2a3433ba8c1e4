// Stand-in for Xamarin.Android (Mono.Android), written from the callers.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Util;

namespace Android.Views
{
	public enum Keycode
	{
		Back = 4
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1
	}

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action, Keycode code)
		{
			Action = action;
			KeyCode = code;
		}

		public KeyEventActions Action { get; private set; }

		public Keycode KeyCode { get; private set; }
	}

	public enum WindowFeatures
	{
		NoTitle = 1
	}

	[Flags]
	public enum WindowManagerFlags
	{
		KeepScreenOn = 0x80
	}

	public enum StatusBarVisibility
	{
		Visible = 0,
		Hidden = 1
	}

	[Flags]
	public enum SystemUiFlags
	{
		LowProfile = 1,
		HideNavigation = 2
	}

	public class View : Java.Lang.Object
	{
		public StatusBarVisibility SystemUiVisibility { get; set; }
	}

	public class Window : Java.Lang.Object
	{
		private readonly View decorView = new View();
		private readonly List<WindowFeatures> features = new List<WindowFeatures>();
		private WindowManagerFlags flags;

		public View DecorView
		{
			get { return decorView; }
		}

		/// <summary>
		/// Only records the feature and always returns true; on Android it returns whether the
		/// feature is supported and throws if content was already set.
		/// </summary>
		public bool RequestFeature(WindowFeatures featureId)
		{
			features.Add(featureId);
			return true;
		}

		public void AddFlags(WindowManagerFlags flags)
		{
			this.flags |= flags;
		}
	}

	public enum SurfaceOrientation
	{
		Rotation0 = 0,
		Rotation90 = 1,
		Rotation180 = 2,
		Rotation270 = 3
	}

	public interface IWindowManager : Android.Runtime.IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	internal class WindowManager : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay
		{
			get { return new Display(); }
		}
	}

	/// <summary>The stand-in device's screen: a 1920x1080 phone held in landscape.</summary>
	public class Display : Java.Lang.Object
	{
		private const float Dpi = 441f;

		/// <summary>
		/// Width, height and rotation are fixed in this stub, while Android's Display reports the
		/// device's current values.
		/// </summary>
		public int Width
		{
			get { return 1920; }
		}

		public int Height
		{
			get { return 1080; }
		}

		public SurfaceOrientation Rotation
		{
			get { return SurfaceOrientation.Rotation90; }
		}

		public void GetMetrics(DisplayMetrics outMetrics)
		{
			outMetrics.WidthPixels = Width;
			outMetrics.HeightPixels = Height;
			outMetrics.Xdpi = Dpi;
			outMetrics.Ydpi = Dpi;
		}

		public void GetRectSize(Rect outSize)
		{
			outSize.Left = 0;
			outSize.Top = 0;
			outSize.Right = Width;
			outSize.Bottom = Height;
		}
	}
}

namespace Android.Widget
{
	/// <summary>The Main layout's image (Resource.Id.imgMain); MainActivity imports this namespace.</summary>
	public class ImageView : Android.Views.View
	{
	}
}

namespace Android.Graphics
{
	public class Rect : Java.Lang.Object
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public int Width()
		{
			return Right - Left;
		}

		public int Height()
		{
			return Bottom - Top;
		}
	}
}

namespace Android.Util
{
	public class DisplayMetrics : Java.Lang.Object
	{
		public int HeightPixels { get; set; }
		public int WidthPixels { get; set; }
		public float Xdpi { get; set; }
		public float Ydpi { get; set; }
	}
}
