using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DBMGameModel
{
    /// <summary>
    /// Lets the card data files fill the Info properties, whose setters are internal or private.
    /// </summary>
    public class InternalJsonContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            var propertyInfo = member as PropertyInfo;
            if (!property.Writable && propertyInfo != null && propertyInfo.GetSetMethod(true) != null)
            {
                property.Writable = true;
            }

            return property;
        }
    }
}
