/*
 * Keeps recent log messages in memory, in bounded per-severity queues plus one combined queue, and
 * sends errors and warnings to Xamarin Insights. Instance creates one shared object on first
 * access. Stored messages carry the time elapsed since that object was created, and the getters
 * return them newest first. LogException reports an exception to Insights with buffered info
 * messages attached.
 */
using Xamarin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using WaveEngine.Framework.Services;

namespace DBM.Services.Log
{
    public class LogService
    {
        private Queue<string> errorList;
        private Queue<string> warningList;
        private Queue<string> inforList;
        /// <summary>
        /// Per-severity queues hold at most logSize + 1 messages and the combined queue at most 46;
        /// see AddMessageToList.
        /// </summary>
        private int logSize = 30;
        private Stopwatch stopwatch;
        private Queue<string> logOrderedList;

        public LogService()
        {
            stopwatch = Stopwatch.StartNew();

            errorList = new Queue<string>();
            warningList = new Queue<string>();
            inforList = new Queue<string>();
            logOrderedList = new Queue<string>();
        }

        private static LogService instance;

        public static LogService Instance
        {
            get { if (instance == null)
                { instance = new LogService(); }
                return instance; }
        }

        public void LogException(Exception e)
        {
            var dictionary = new Dictionary<string, string>();

            // Adds info messages from position 1 onward, keyed by their position as text;
            // ElementAt walks the queue for each index.
            for (int i = 1; i < inforList.Count; i++)
            {
                dictionary.Add(i.ToString(), inforList.ElementAt(i));
            }

            if (Insights.IsInitialized)
            {
                Insights.Report(e, dictionary, Insights.Severity.Error);
            }

        }

        /// <summary>
        /// The tracked event has no timestamp; the stored copy gets one.
        /// </summary>
        public void LogWarning(LogCategory cat, string msg)
        {
            Insights.Track(GetFormatMessage(cat, msg));
            AddMessageToList(warningList, GetFormatMessage(cat, msg, true));

        }

        /// <summary>
        /// Virtual, so a subclass can replace error handling; the params overload also routes
        /// through this method.
        /// </summary>
        public virtual void LogError(LogCategory cat, string msg)
        {
            Insights.Track(GetFormatMessage(cat, msg));
            AddMessageToList(errorList, GetFormatMessage(cat, msg, true));
        }

        public void LogInfo(LogCategory cat, string msg)
        {
            AddMessageToList(inforList, GetFormatMessage(cat, msg, true));
        }

        /// <summary>
        /// mask is a composite format string such as "Item {0}"; it is formatted and passed to the
        /// plain overload.
        /// </summary>
        public void LogInfo(LogCategory cat, string mask, params object[] parameters)
        {
            LogInfo(cat, string.Format(mask, parameters));
        }

        public void LogError(LogCategory cat, string mask, params object[] parameters)
        {
            LogError(cat, string.Format(mask, parameters));
        }

        public void LogWarning(LogCategory cat, string mask, params object[] parameters)
        {
            LogWarning(cat, string.Format(mask, parameters));
        }

        public IEnumerable<string> GetErrorList()
        {
            return this.errorList.Reverse();
        }

        public IEnumerable<string> GetInfosList()
        {
            return this.inforList.Reverse();
        }

        public IEnumerable<string> GetWarningList()
        {
            return this.warningList.Reverse();
        }

        public IEnumerable<string> GetLogList()
        {
            return this.logOrderedList.Reverse();
        }

        /// <summary>
        /// Shows the combined log newest first, one message per line, without awaiting the dialog;
        /// does nothing when no platform is available.
        /// </summary>
        public void ShowLastLogs()
        {
            if (WaveEngine.Framework.Services.WaveServices.Platform != null)
            {
                WaveEngine.Framework.Services.WaveServices.Platform.ShowMessageBoxAsync("Last Logs:", string.Join("\n", GetLogList()));
            }
        }

        /// <summary>
        /// Trims before adding. With logSize 30, a severity queue of 31 drops its oldest message
        /// and returns to 31. The combined queue levels off at 46 because it trims only above 45.
        /// </summary>
        void AddMessageToList(Queue<string> list, string msg)
        {
            if (this.logOrderedList.Count > (float)this.logSize * 1.5f)
            {
                this.logOrderedList.Dequeue();
            }

            if (list.Count > logSize)
            {
                list.Dequeue();
            }
            this.logOrderedList.Enqueue(msg);
            list.Enqueue(msg);
        }

        /// <summary>
        /// With a timestamp the result looks like "[00:01:05.1234567 - Purchase] msg", using the
        /// stopwatch's elapsed TimeSpan; without one it looks like "[Purchase] msg".
        /// </summary>
        private string GetFormatMessage(LogCategory cat, string msg, bool timestamp = false)
        {
            if (timestamp)
            {
                String currTime = String.Format("{0}", stopwatch.Elapsed);
                return String.Format("[{0} - {1}] {2}", currTime, cat.ToString(), msg);
            }
            return String.Format("[{0}] {1}", cat.ToString(), msg);
        }
    }

}
