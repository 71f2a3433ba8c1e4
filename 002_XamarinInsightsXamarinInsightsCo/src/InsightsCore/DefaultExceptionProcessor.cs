/*
 * Turns an exception into report data: its plain stack trace string, plus an extra-data dictionary
 * with one key that holds a recursive tree of per-frame details. Each node of the tree records the
 * exception type name and a list of frame dictionaries. When inner exceptions exist, the node also
 * holds an "inner" list built the same way. Log gathering returns an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Java.Lang;
using Xamarin.InsightsCore.Json;
using Exception = System.Exception;

namespace Xamarin.InsightsCore
{
	internal class DefaultExceptionProcessor : IExceptionProcessor
	{
		public string GetStackTrace(Exception exception)
		{
			var baseTrace = exception.StackTrace;
			var innerException = exception.InnerException;
			return baseTrace;
		}

		public System.Collections.IDictionary GatherExtraDataForException(Exception exception)
		{
			return new Dictionary<string, object> {{"X-Xamarin-StackTrace", GetExtendedStackTrace(exception)}};
		}

		public IEnumerable<Log> GatherLogs()
		{
			return new List<Log>();
		}


		/// <summary>
		/// Builds one dictionary per frame of the exception's stack trace. The metadata token, IL
		/// offset and module version id together point at the exact code in a specific build of its
		/// module. methodNamespace is omitted when the method has no declaring type.
		/// </summary>
		private IEnumerable GatherFrameData(Exception exception)
		{
			var stackTraceAll = new System.Diagnostics.StackTrace(exception);
			var stackTraceFrameData = new List<System.Collections.IDictionary>();
			for(var i = 0; i < stackTraceAll.FrameCount; i++)
			{
				var stackFrame = stackTraceAll.GetFrame(i);
				var method = stackFrame.GetMethod();
				var dict = new Dictionary<string, object>();

				if(method.DeclaringType != null)
					dict["methodNamespace"] = method.DeclaringType.FullName;
				
				dict["method"] = method.ToString();
				dict["metadataToken"] = method.MetadataToken;
				dict["ilOffset"] = stackFrame.GetILOffset();
				dict["nativeOffset"] = stackFrame.GetNativeOffset();
				dict["mvid"] = method.Module.ModuleVersionId.ToString();
				stackTraceFrameData.Add(dict);
			}
			return stackTraceFrameData;
		}

		private System.Collections.IDictionary GetExtendedStackTrace(Exception exception)
		{
			var result = new Dictionary<string, object>{["type"] = exception.GetType().Name};

			result["frames"] = GatherFrameData(exception);

			// An AggregateException recurses into every one of its InnerExceptions, not just
			// InnerException, which holds only the first. The "inner" key is left out when that
			// list is empty.
			if(exception is AggregateException)
			{
				var agg = exception as AggregateException;
				var innerFrames = new List<IDictionary>();
				foreach(var e in agg.InnerExceptions)
				{
					innerFrames.Add(GetExtendedStackTrace(e));
				}
				if(innerFrames.Count > 0)
					result["inner"] = innerFrames;
			}
			else if(exception.InnerException != null)
			{
				var innerFrames = new List<IDictionary>();
				innerFrames.Add(GetExtendedStackTrace(exception.InnerException));

				result["inner"] = innerFrames;
			}
			return result;
		}
	}
}
