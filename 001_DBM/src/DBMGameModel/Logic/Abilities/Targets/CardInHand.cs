/*
 * Groups cards in hand, rooms and spells together, by the boss holding them: either the owner's
 * own hand or the hand of each opponent. The result is a dictionary keyed by boss rather than a
 * flat list. The PlayerType setter keeps HasSecretValues in step with whose hand is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class CardInHand : ComposedTargetProvider
	{
		int number;
		PlayerTypes playerType;
		/// <summary>
		/// An optional fixed owner; when set, it replaces the board lookup from the ability's
		/// owning card.
		/// </summary>
		Boss bossOwner;

		[RequiredParameter]
		public int Number
		{
			get
			{
				return number;
			}
			set
			{
				number = value;
				TargetsAmount = value;
			}
		}
		[RequiredParameter]
		public PlayerTypes PlayerType
		{
			get
			{
				return playerType;
			}
			set
			{
				playerType = value;
				// Only PlayerTypes.Opponent marks the values as secret; Opponents does not.
				HasSecretValues = value == PlayerTypes.Opponent;
			}
		}

		/// <summary>
		/// Builds a one-card provider over a given boss's own hand, without looking up the owner
		/// from the ability's card.
		/// </summary>
		public CardInHand(Boss bossOwner, AbilityUnit ability)
			: this(ability)
		{
			this.bossOwner = bossOwner;
			PlayerType = PlayerTypes.Owner;
			Number = 1;
		}

		public CardInHand(AbilityUnit ability)
			: base(ability)
		{
			// At this point playerType still holds the enum's default value, so the flag follows
			// that default.
			HasSecretValues = PlayerType == PlayerTypes.Opponent;
		}

		public override void SetParameters(params string[] parameters)
		{
			Number = Int32.Parse(parameters[0]);
			// Number comes first, then a PlayerTypes name.
			PlayerType = (PlayerTypes)Enum.Parse(typeof(PlayerTypes), parameters[1]);
		}

		public override string ToString()
		{
			return string.Format("[{0}] Cards in [{1}] hand", Number, PlayerType);
		}

		protected override IDictionary<Boss, IEnumerable<ILogicCard>> InternalGetAvailableTargets(GameBoard gameBoard)
		{
			var availableTargets = new Dictionary<Boss, IEnumerable<ILogicCard>>();
			var us = bossOwner ?? gameBoard.GetOwnerPlayer(Ability.AbilityOwner);
			if (PlayerType == PlayerTypes.Owner)
			{
				availableTargets.Add(us, us.RoomsInHand.Cast<ILogicCard>().Union(us.SpellsInHand));
			}
			else if (PlayerType == PlayerTypes.Opponent || PlayerType == PlayerTypes.Opponents)
			{
				foreach (var opponent in gameBoard.GetOpponents(us))
				{
					availableTargets.Add(opponent, opponent.RoomsInHand.Cast<ILogicCard>().Union(opponent.SpellsInHand));
				}
			}
			else
			{
				// Any other PlayerTypes value throws instead of returning an empty dictionary.
				throw new NotSupportedException("Invalid playerType");
			}
			return availableTargets;
		}
	}
}
