// Stand-in for Xamarin.Android (Mono.Android), written from the callers.
using System;
using System.IO;
using System.Text;

namespace Android.Runtime
{
	public interface IJavaObject
	{
	}
}

namespace Java.Lang
{
	public class Object : Android.Runtime.IJavaObject, IDisposable
	{
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Empty in this stub, while the real Java.Lang.Object releases its reference to the Java
		/// peer.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}
	}

	public class Throwable : System.Exception
	{
		public Throwable(string message) : base(message)
		{
		}

		/// <summary>
		/// Prints the .NET ToString() of the exception, not Java's stack trace lines.
		/// </summary>
		public void PrintStackTrace(Java.IO.PrintWriter writer)
		{
			writer.Println(ToString());
		}
	}

	public class Exception : Throwable
	{
		public Exception(string message) : base(message)
		{
		}
	}

	public class Thread : Object
	{
		public interface IUncaughtExceptionHandler : Android.Runtime.IJavaObject
		{
			void UncaughtException(Thread thread, Throwable ex);
		}
	}

	/// <summary>A native process (logcat reader); nothing starts one here.</summary>
	public abstract class Process : Object
	{
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }
	}

	public abstract class Writer : Java.Lang.Object
	{
		public abstract void Write(string text);

		public virtual void Close()
		{
		}
	}

	public class StringWriter : Writer
	{
		private readonly StringBuilder buffer = new StringBuilder();

		public override void Write(string text)
		{
			buffer.Append(text);
		}

		public override string ToString()
		{
			return buffer.ToString();
		}
	}

	public class PrintWriter : Writer
	{
		private readonly Writer target;

		public PrintWriter(Writer target)
		{
			this.target = target;
		}

		public override void Write(string text)
		{
			target.Write(text);
		}

		public void Println(string text)
		{
			Write(text + "\n");
		}

		public override void Close()
		{
			target.Close();
		}
	}

	public abstract class Reader : Java.Lang.Object
	{
		internal abstract TextReader Text { get; }

		protected override void Dispose(bool disposing)
		{
			Text.Dispose();
		}
	}

	public class FileReader : Reader
	{
		private readonly StreamReader reader;

		public FileReader(string path)
		{
			reader = new StreamReader(path);
		}

		internal override TextReader Text
		{
			get { return reader; }
		}
	}

	public class BufferedReader : Reader
	{
		private readonly Reader inner;

		/// <summary>
		/// The size is ignored here, while Java uses it as the buffer size.
		/// </summary>
		public BufferedReader(Reader inner, int size)
		{
			this.inner = inner;
		}

		internal override TextReader Text
		{
			get { return inner.Text; }
		}

		public string ReadLine()
		{
			return inner.Text.ReadLine();
		}
	}
}
