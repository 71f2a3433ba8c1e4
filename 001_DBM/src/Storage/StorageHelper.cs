using DBM.Services.Log;
using System;
using WaveEngine.Framework.Services;

namespace DBM.Storage
{
    /// <summary>
    /// Encapsulates safer read and write methods than the WavEngine service,
    /// because those can fail when there is a bit of stress on the storage from android.
    /// </summary>
    public static class StorageHelper
    {
        private const int MAX_RETRIES = 8;

        /// <summary>
        /// Tries to save a value on the storage for a maximum of MAX_RETRIES times.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        public static void SafeStorageWrite<T>(T value)
        {
            // Counting from 1 gives at most MAX_RETRIES attempts, eight in all; the first success
            // exits the loop.
            int retriesCount = 1;
            while (retriesCount <= MAX_RETRIES)
            {
                try
                {
                    WaveServices.Storage.Write<T>(value);
                    break;
                }
                catch (Exception ex)
                {
                    // Only the final failure is logged; earlier exceptions are swallowed, and the
                    // method never throws, so callers cannot tell the write was lost.
                    if (retriesCount == MAX_RETRIES)
                    {
                        LogService.Instance.LogError(LogCategory.Crash, String.Format("WaveServices.Storage.Write fails {0} times.", retriesCount));
                        LogService.Instance.LogException(ex);
                    }
                }
                retriesCount++;
            }
        }

        /// <summary>
        /// Tries to load a value from the storage for a maximum of MAX_RETRIES times.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static T SafeStorageRead<T>() where T : new()
        {
            T result = default(T);
            int retriesCount = 1;
            while (retriesCount <= MAX_RETRIES)
            {
                try
                {
                    result = WaveServices.Storage.Read<T>();
                    break;
                }
                catch (Exception ex)
                {
                    // Only the last failed read is logged; when all eight attempts fail, result
                    // stays default(T).
                    if (retriesCount == MAX_RETRIES)
                    {
                        LogService.Instance.LogError(LogCategory.Crash, String.Format("WaveServices.Storage.Read fails {0} times.", retriesCount));
                        LogService.Instance.LogException(ex);
                    }
                }
                retriesCount++;
            }

            //this could have failed from an android exception, so worst case scenario, let's give this object back
            if (result == null)
            {
                result = new T();
            }

            return result;
        }

        /// <summary>
        /// Used to storage the game saves.
        /// </summary>
        private const string SAVES_DIR = "gamesaves";

        /// <summary>
        /// Sufix used when creating a backup of the content of a storage file.
        /// Note: the current limit is 100 characters, and this sufix at the moment is at 3 chars.
        /// </summary>
        private const string BCKUP_SUFIX = "_bk";
    }
}
