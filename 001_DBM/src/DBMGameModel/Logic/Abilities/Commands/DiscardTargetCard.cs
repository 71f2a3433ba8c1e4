/*
 * Two parallel commands discard one specific card from its owner's hand, one for a Spell and one
 * for a Room. Execute finds the owning boss through the board and asks the board to discard the
 * card, logging instead of throwing if the discard fails. Undo adds the card to the owner's hand
 * list and removes it from the matching discard pile. Each command takes one target and no
 * parameters.
 */
namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// The Spell version works with SpellsInHand and DiscardPileSpells.
    /// </summary>
    public class DiscardTargetSpellFromHand : BaseCommand
    {
        [RequiredTarget]
        public Spell Target1;

        #region Constructors
        public DiscardTargetSpellFromHand(AbilityUnit ability)
            : base(ability)
        {
        }

        #endregion

        #region Public Methods

        public override void SetParameters(string[] parameters)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            // Only the first Spell offered is kept. Later calls return false.
            if (target is Spell && this.Target1 == null)
            {
                this.Target1 = target as Spell;
                ret = true;
            }

            return ret;
        }

        public override void Clear()
        {
            this.Target1 = null;
        }

        public override void Undo(GameBoard gameboard)
        {
            // The owner is looked up again at Undo time. Undo does not know whether Execute's
            // discard succeeded, and Add places the spell at the end of the hand.
            gameboard.GetOwnerPlayer(Target1).SpellsInHand.Add(this.Target1);
            gameboard.DiscardPileSpells.Remove(this.Target1);
        }

        public override void Execute(GameBoard gameboard)
        {
            // GetOwnerPlayer sits outside the try, so a failure to find the owner still
            // propagates.
            Boss boss = gameboard.GetOwnerPlayer(Target1);
            // Any exception from DiscardFromHand is caught and logged under GameLogic, so a
            // missing card does not stop the transaction.
            try
            {
                gameboard.DiscardFromHand(boss, Target1, true);
            }
            catch
            {
                DBM.Services.Log.LogService.Instance.LogError(DBM.Services.Log.LogCategory.GameLogic, string.Format("Command DiscardTargetSpellFromHand did not found the card {0} in player's hand", Target1));
            }
        }

        public override string ToString()
        {
            return string.Format("Discard [{0}] from hand", LogicStrings.NameOrDefault(this.Target1));
        }
        #endregion
    }

    /// <summary>
    /// The Room version repeats the same steps with RoomsInHand and DiscardPileRooms.
    /// </summary>
    public class DiscardTargetRoomFromHand : BaseCommand
    {
        [RequiredTarget]
        public Room Target1;

        #region Constructors
        public DiscardTargetRoomFromHand(AbilityUnit ability)
            : base(ability)
        {
        }

        #endregion

        #region Public Methods

        public override void SetParameters(string[] parameters)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            if (target is Room && this.Target1 == null)
            {
                this.Target1 = target as Room;
                ret = true;
            }

            return ret;
        }

        public override void Clear()
        {
            this.Target1 = null;
        }

        public override void Undo(GameBoard gameboard)
        {
            // Mirrors the Spell version. The room is always added back and removed from the pile.
            gameboard.GetOwnerPlayer(Target1).RoomsInHand.Add(this.Target1);
            gameboard.DiscardPileRooms.Remove(this.Target1);
        }

        public override void Execute(GameBoard gameboard)
        {
            // As in the Spell version, only the discard call is inside the try.
            Boss boss = gameboard.GetOwnerPlayer(Target1);
            try
            {
                gameboard.DiscardFromHand(boss, Target1, true);
            }
            catch
            {
                DBM.Services.Log.LogService.Instance.LogError(DBM.Services.Log.LogCategory.GameLogic, string.Format("Command DiscardTargetRoomFromHand did not found the card {0} in player's hand", Target1));
            }
        }

        public override string ToString()
        {
            return string.Format("Discard [{0}] from hand", LogicStrings.NameOrDefault(this.Target1));
        }
        #endregion
    }
}
