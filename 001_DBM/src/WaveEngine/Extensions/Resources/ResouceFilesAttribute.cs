using System;

namespace WaveEngine.Extensions.Resources
{
    /// <summary>
    /// Base of the attributes telling where the files of a resource enum are: Path (a folder, or for atlases the
    /// atlas file without extension) and the file Formats (extensions).
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, Inherited = false, AllowMultiple = false)]
    public abstract class ResouceFilesAttribute : Attribute
    {
        /// <summary>
        /// Joined to the value name with nothing in between, so a folder needs its trailing
        /// separator.
        /// </summary>
        public string Path { get; set; }

        public string[] Formats { get; set; }
    }
}
