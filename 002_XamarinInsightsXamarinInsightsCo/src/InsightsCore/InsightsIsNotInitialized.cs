using System;

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// Exception type carrying no message or data of its own.
	/// </summary>
	class InsightsIsNotInitialized : Exception
	{
		public InsightsIsNotInitialized()
		{

		}
	}
}
