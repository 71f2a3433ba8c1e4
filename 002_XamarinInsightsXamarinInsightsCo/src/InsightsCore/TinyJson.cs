/*
 * Writes an object graph as compact JSON text. Write picks the form by runtime type in a fixed
 * order; plain objects go through WriteObject, which filters members with IsWritten and calls
 * Write again for each value. Each nesting level lowers the depth, and past the limit values
 * become null, which also ends reference cycles.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.InsightsCore.Xamarin.InsightsCore.Attributes;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///     A small JSON writer for the SDK's messages: public fields and properties, dictionaries, lists.
	///     [JsonIgnore] members and members of a disabled [JsonFieldType] are left out;
	///     reflection objects (assemblies, methods, types) are written as their names.
	/// </summary>
	internal static class TinyJson
	{
		public static string Serialize(object value, int maxDepth = 16)
		{
			var builder = new StringBuilder();
			Write(builder, value, maxDepth);
			return builder.ToString();
		}

		private static void Write(StringBuilder builder, object value, int depth)
		{
			// Depth trace: Serialize(obj, 0) writes the object itself, but its members get depth
			// -1, giving {"A":null}.
			if (value == null || depth < 0) {
				builder.Append("null");
			} else if (value is string || value is char || value is Enum || value is Guid
			           || value is Assembly || value is MemberInfo || value is Module) {
				WriteString(builder, value.ToString());
			} else if (value is bool) {
				builder.Append((bool)value ? "true" : "false");
			} else if (value is float || value is double) {
				var number = Convert.ToDouble(value);
				// JSON has no NaN or Infinity, so they become null; "R" keeps enough digits to
				// read the same double back.
				builder.Append(double.IsNaN(number) || double.IsInfinity(number) ? "null" : number.ToString("R", CultureInfo.InvariantCulture));
			} else if (value.GetType().IsPrimitive || value is decimal) {
				// Invariant culture keeps a decimal point whatever the device locale: 1.5m is
				// always written 1.5, never 1,5.
				builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			} else if (value is DateTime) {
				WriteString(builder, ((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
			} else if (value is IDictionary) {
				builder.Append('{');
				var first = true;
				foreach (DictionaryEntry entry in (IDictionary)value) {
					if (!first)
						builder.Append(',');
					first = false;
					WriteString(builder, entry.Key.ToString());
					builder.Append(':');
					Write(builder, entry.Value, depth - 1);
				}
				builder.Append('}');
			} else if (value is IEnumerable) {
				builder.Append('[');
				var first = true;
				foreach (var item in (IEnumerable)value) {
					if (!first)
						builder.Append(',');
					first = false;
					Write(builder, item, depth - 1);
				}
				builder.Append(']');
			} else {
				WriteObject(builder, value, depth);
			}
		}

		private static void WriteObject(StringBuilder builder, object value, int depth)
		{
			builder.Append('{');
			var first = true;
			// Indexers are left out since they can't be read without arguments.
			var members = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>()
				.Concat(value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => p.CanRead && p.GetIndexParameters().Length == 0));
			foreach (var member in members) {
				if (!IsWritten(member))
					continue;
				if (!first)
					builder.Append(',');
				first = false;
				WriteString(builder, member.Name);
				builder.Append(':');
				var field = member as FieldInfo;
				Write(builder, field != null ? field.GetValue(value) : ((PropertyInfo)member).GetValue(value), depth - 1);
			}
			builder.Append('}');
		}

		private static bool IsWritten(MemberInfo member)
		{
			if (member.IsDefined(typeof(JsonIgnoreAttribute), true))
				return false;
			var fieldType = (JsonFieldTypeAttribute)member.GetCustomAttribute(typeof(JsonFieldTypeAttribute), true);
			// Flags test: a member tagged HardwareInfo (1) is dropped when the disabled set
			// includes it; with Locale|OSInfo (24) disabled, 24 & 1 = 0, so it is written.
			return fieldType == null || (Device.DisabledCollectionTypes & fieldType.CollectionType) == 0;
		}

		private static void WriteString(StringBuilder builder, string text)
		{
			builder.Append('"');
			foreach (var c in text) {
				switch (c) {
				case '"':
					builder.Append("\\\"");
					break;
				case '\\':
					builder.Append("\\\\");
					break;
				case '\n':
					builder.Append("\\n");
					break;
				case '\r':
					builder.Append("\\r");
					break;
				case '\t':
					builder.Append("\\t");
					break;
				default:
					if (c < ' ')
						builder.Append("\\u").Append(((int)c).ToString("x4"));
					else
						builder.Append(c);
					break;
				}
			}
			builder.Append('"');
		}
	}
}
