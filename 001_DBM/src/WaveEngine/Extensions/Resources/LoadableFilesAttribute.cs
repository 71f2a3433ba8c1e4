using System;

namespace WaveEngine.Extensions.Resources
{
    /// <summary>
    /// Extensions to add importing features to resource files.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, Inherited = false, AllowMultiple = false)]
    public class LoadableFilesAttribute : ResouceFilesAttribute
    {
        /// <summary>
        /// Public field; every subclass shown sets it to false.
        /// </summary>
        public Boolean IsGlobalAsset;
    }
}
