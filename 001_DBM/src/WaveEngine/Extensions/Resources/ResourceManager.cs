using System;
using System.Reflection;

namespace WaveEngine.Extensions.Resources
{
    /// <summary>
    /// Paths of the resources named by enum values, read from the resource attribute on the enum type.
    /// </summary>
    public static class ResourceManager
    {
        /// <summary>
        /// The file of a resource: for an atlas enum the atlas file (Path.format), else the value's own file
        /// (Path + value name + "." + format).
        /// </summary>
        public static string GetResourcePath(Enum resource)
        {
            ResouceFilesAttribute attribute = GetResourceFileEnumMetaInfo(resource);
            // Atlas values share one atlas file, so the value name is left out. For example, Path
            // "Sounds/", value Click and format "mp3" give "Sounds/Click.mp3"; without formats,
            // the result is "Sounds/Click".
            string path = attribute is AtlasAssetAttribute ? attribute.Path : attribute.Path + resource.ToString();
            return attribute.Formats != null && attribute.Formats.Length > 0 ? path + "." + attribute.Formats[0] : path;
        }

        /// <summary>The resource attribute of the value's enum type.</summary>
        public static ResouceFilesAttribute GetResourceFileEnumMetaInfo(Enum resource)
        {
            // Only the attribute on the enum type itself counts. An enum without one throws
            // ArgumentException.
            var attribute = resource.GetType().GetCustomAttribute<ResouceFilesAttribute>(false);
            if (attribute == null)
            {
                throw new ArgumentException("The enum " + resource.GetType().Name + " has no resource attribute.", "resource");
            }

            return attribute;
        }
    }
}
