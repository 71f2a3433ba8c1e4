using System;

namespace Xamarin.InsightsCore.Xamarin.InsightsCore.Attributes
{
	/// <summary>
	///     TinyJson leaves this field out when its collection type is in Device.DisabledCollectionTypes.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	internal class JsonFieldTypeAttribute : Attribute
	{
		public readonly global::Xamarin.Insights.CollectionTypes CollectionType;

		/// <summary>
		/// AttributeUsage leaves AllowMultiple false, so a member carries at most one collection
		/// type.
		/// </summary>
		public JsonFieldTypeAttribute(global::Xamarin.Insights.CollectionTypes collectionType)
		{
			CollectionType = collectionType;
		}
	}
}
