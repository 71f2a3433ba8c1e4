using System;

namespace WaveEngine.Extensions.Resources
{
    /// <summary>
    /// An attribute used to design an enum whose values are plain files of one format (e.g. "mp3").
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, Inherited = false, AllowMultiple = false)]
    public class ResouceFileAttribute : ResouceFilesAttribute
    {
        public string Format
        {
            // Only the first format is read, and null or empty Formats gives null. Setting
            // replaces all formats with the one given.
            get { return this.Formats != null && this.Formats.Length > 0 ? this.Formats[0] : null; }
            set { this.Formats = new String[] { value }; }
        }
    }
}
