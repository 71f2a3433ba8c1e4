/*
 * Holds one target request: the provider to resolve, whether it may be canceled, a timeout flag,
 * and the callback that receives the chosen cards or null.
 */
using DBMGameModel.Logic.Abilities.Targets;
using System;
using DBMGameModel.Logic;
using System.Collections.Generic;

namespace DBM.Scenes.GamePlay.UITargetResolution
{
	public class TargetResolverUnit
	{
		public BaseTargetProvider TargetProvider { get; private set;}

		public bool CanBeCanceled { get; private set;}

		/// <summary>
		/// Set from outside, and TargetResolverBehavior then applies the default selection instead
		/// of waiting.
		/// </summary>
		public bool IsTimeoutReached { get; set; }

		public Action<List<LogicCardBase>> Callback { get; private set;}

		public TargetResolverUnit (BaseTargetProvider targetProvider, bool canBeCanceled, Action<List<LogicCardBase>> callback)
		{
			TargetProvider = targetProvider;
			CanBeCanceled = canBeCanceled;
			Callback = callback;
		}
	}
}
