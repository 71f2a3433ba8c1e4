using System;

namespace Xamarin.InsightsCore.Xamarin.InsightsCore.Attributes
{
	/// <summary>
	///     TinyJson leaves this field out.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	internal class JsonIgnoreAttribute : Attribute
	{
	}
}
