/*
 * Makes a boss build one specific room. Execute stores the room's card number in the boss's
 * ForcedToBuildRoom and queues the boss in the board's PendingExtraBuiltTurns. Undo is not
 * supported.
 */
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class BuildRoomBy : BaseCommand
    {
        [RequiredTarget]
        public Room Target1;

        [RequiredTarget]
        public Boss Target2;
        
        #region Constructors

        public BuildRoomBy(AbilityUnit ability)
            : base(ability)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Targets are filled by type, not by the order they arrive. A Room goes to Target1 and a
        /// Boss goes to Target2, each only once. A second card of an already filled type, or a card
        /// of any other type, returns false.
        /// </summary>
        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            if (target is Room)
            {
                if (this.Target1 == null)
                {
                    this.Target1 = target as Room;
                    ret = true;
                }
            }
            else if (target is Boss)
            {
                if (this.Target2 == null)
                {
                    this.Target2 = target as Boss;
                    ret = true;
                }
            }

            return ret;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.Target2 = null;
        }

        public override void Undo(GameBoard gameboard)
        {
            // Throws, so this command cannot be reverted. Neither the forced room nor the queued
            // turn is taken back.
            throw new System.NotSupportedException();
        }

        public override void Execute(GameBoard gameboard)
        {
            // Needs both targets set. The room is passed to the boss by card number, not by
            // reference.
            this.Target2.ForcedToBuildRoom = this.Target1.CardNumber;
            gameboard.PendingExtraBuiltTurns.Add(this.Target2);
        }

        public override string ToString()
        {
            return string.Format("Build [{0}] by [{1}]", LogicStrings.NameOrDefault(this.Target1, 1), LogicStrings.NameOrDefault(this.Target2, 2));
        }

        #region Neccessary Declaration

        public override void SetParameters(string[] parameters)
        {
        }

        #endregion

        #endregion
    }
}
