using System;

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// Exception type whose only content is the message passed in.
	/// </summary>
	class InvalidInitialization : Exception
	{
		public InvalidInitialization(string message)
			: base(message)
		{
		}
	}
}
