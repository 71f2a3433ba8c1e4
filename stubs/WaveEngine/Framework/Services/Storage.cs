// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using WaveEngine.Common;

namespace WaveEngine.Framework.Services
{
    /// <summary>
    /// Saved objects: one JSON file per type (every public property and field) in the folder
    /// named by the environment variable DBM_STORAGE_DIR (default: ~/.dbm-storage).
    /// Content files: read from the Content/ folder copied next to the program
    /// (the game passes paths that start with "Content/").
    /// </summary>
    public class Storage : Service
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        private static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("DBM_STORAGE_DIR");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dbm-storage");
                }

                return folder;
            }
        }

        private static string FileOf(Type type)
        {
            return Path.Combine(Folder, type.FullName + ".json");
        }

        private static string ContentPath(string path)
        {
            return Path.Combine(AppContext.BaseDirectory, path.Replace('\\', '/'));
        }

        public bool Exists<T>()
        {
            return File.Exists(FileOf(typeof(T)));
        }

        public T Read<T>()
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(FileOf(typeof(T))), Options);
        }

        public void Write<T>(T value)
        {
            Directory.CreateDirectory(Folder);
            string file = FileOf(typeof(T));
            string temporary = file + ".tmp";
            File.WriteAllText(temporary, JsonSerializer.Serialize<T>(value, Options));
            File.Move(temporary, file, true);
        }

        public bool ExistsContentFile(string path)
        {
            return File.Exists(ContentPath(path));
        }

        public Stream OpenContentFile(string path)
        {
            return File.OpenRead(ContentPath(path));
        }

        public string[] GetContentFileNames(string folder)
        {
            string directory = ContentPath(folder);
            if (!Directory.Exists(directory))
            {
                return new string[0];
            }

            return Directory.GetFiles(directory).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }
    }
}
