using System.Collections.Generic;
using DBMGameModel.Info;
using DBMGameModel.Logic;

namespace DBMGameModel.Logic.Abilities.Targets
{
	/// <summary>
	/// Base for the providers that tell an ability which cards it can target. The constructor sets
	/// the defaults: one target, ask the player, no onboard targets. Subclass constructors override
	/// these after it runs.
	/// </summary>
	public abstract class BaseTargetProvider
	{
		protected bool targetsAmountRequired;
		
        public int UniqueID { get; protected set; }
		/// <summary>
		/// Who contains the provider
		/// </summary>
		public AbilityUnit Ability
		{
			get;
			protected set;
		}

		/// <summary>
		/// Determines if some targets are secret
		/// </summary>
		public bool HasSecretValues
		{
			get;
			protected set;
		}

		/// <summary>
		/// If this is false, no input request to player should be done. This could be true, for example,
		/// for single target type. So if only one target is available, the game continues without consulting the player.
		/// </summary>
		public bool NeedPlayerIteraction
		{
			get;
			protected set;
		}

		/// <summary>
		/// If this is true, some visible target on the board is selectable and will be autoselected
		/// </summary>
		public bool HasOnboardVisibleTargets
		{
			get;
			protected set;
		}

		/// <summary>
		/// How many targets does this provider allow to select
		/// </summary>
		public int TargetsAmount
		{
			get;
			protected set;
		}

		/// <summary>
		/// Minimum number of targets players should select
		/// </summary>
		public int MinTargetsAmount
		{
			get
			{
				// Unless a subclass sets targetsAmountRequired, confirming one target is enough.
				// For example, TargetsAmount 3 still gives a minimum of 1.
				if (!targetsAmountRequired) return 1;
                return TargetsAmount;
			}
		}

		/// <summary>
		/// If this is true, the target player could chose more than one target
		/// </summary>
		public bool IsMultiTarget
		{
			get
			{
				return TargetsAmount > 1;
			}
		}

		public BaseTargetProvider(AbilityUnit ability)
		{
			this.targetsAmountRequired = false;
			this.Ability = ability;
            if (this.Ability != null)
            {
                // Without an ability, UniqueID keeps its default of 0.
                this.UniqueID = ability.GetNextTargetUID();
            }
			NeedPlayerIteraction = true;
			TargetsAmount = 1;
			HasOnboardVisibleTargets = false;
		}

		/// <summary>
		/// Check if this provider could be automatically resolved, that's
		/// only could have one target to select.
		/// </summary>
		/// <param name="selectedTargets">The target found</param>
		/// <returns>True if this provider could be resolved</returns>
		public bool TryToAutoresolve(GameBoard gameboard, out IEnumerable<ILogicCard> selectedTargets)
		{
			var selectAutomatic = false;
			// Gives the out value a result when special-card targets skip autoresolution, so
			// callers get an empty set.
			selectedTargets = new ILogicCard[] { };
			// if these targets have special values, min and max should be 0 to allow 
			// spell cards select them
			if (!IsSpecialCardTarget())
			{
				selectAutomatic = InternalTryToAutoresolve(gameboard, out selectedTargets);
			}

			return selectAutomatic;
		}

		public abstract override string ToString();

		public abstract void SetParameters(params string[] parameters);

		protected abstract bool InternalTryToAutoresolve(GameBoard gameboard, out IEnumerable<ILogicCard> selectedTargets);

		/// <summary>
		/// Fast version of TryToAutoresolve to simply test if the provider could succeed with auto targeting.
		/// </summary>
		/// <returns>True if this provider could be resolved automatically.</returns>
		public bool CanAutoresolve(GameBoard gameboard)
		{
			IEnumerable<ILogicCard> dummySelectedTargets;
			// Runs the full resolution and discards the targets, so it can throw the same
			// exceptions TryToAutoresolve does.
			return TryToAutoresolve(gameboard, out dummySelectedTargets);
		}

		public BaseTargetProvider ShallowCopy(AbilityUnit newOwner)
		{
			// MemberwiseClone keeps UniqueID and shares any reference-typed fields with the
			// original. Only Ability is repointed.
			var copy = MemberwiseClone() as BaseTargetProvider;
			copy.Ability = newOwner;
			return copy;
		}
		
		protected bool IsSpecialCardTarget()
		{
			// And Spell expect at least 1 for validation
			bool isAndSpell = this is SpellInHand && Ability.AbilityUnitType == AbilityUnitTypes.And;

			// Abilities that use the card target for precondition
			bool isPreconditionUseCard = Ability.IsCollectionTargets();

			return isAndSpell || isPreconditionUseCard;
		}
	}
}
