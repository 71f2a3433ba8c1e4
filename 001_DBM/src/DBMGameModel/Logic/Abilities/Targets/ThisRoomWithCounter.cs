/*
 * Narrows ThisRoom's targets to rooms whose Counter is at least Number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class ThisRoomWithCounter : ThisRoom
	{
		[RequiredParameter]
		public int Number
		{
			get;
			set;
		}

		public ThisRoomWithCounter(AbilityUnit ability)
			: base(ability)
		{
		}

		public override void SetParameters(params string[] parameters)
		{
			// The base parameters are applied first, then Number is also read from the first
			// parameter.
			base.SetParameters(parameters);
			Number = Int32.Parse(parameters[0]);
		}

		public override string ToString()
		{
			return string.Format("This Room With Counter");
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			// OfType drops entries that are not rooms. For example, with Number 3 a room with a
			// counter of 3 or more is kept.
			return base.GetAvailableTargets(gameBoard).OfType<Room>().Where(r => r.Counter >= Number);
		}
	}
}
