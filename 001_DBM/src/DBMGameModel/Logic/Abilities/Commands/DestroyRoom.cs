/*
 * Destroys one target room through the game board on Execute. Undo throws, so the destruction
 * cannot be reverted through this command.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DestroyRoom : BaseCommand
    {
        [RequiredTarget]
        public Room Target1;

        #region Constructors

        public DestroyRoom(AbilityUnit ability)
            : base(ability)
        {
        }
        #endregion

        #region Public Methods

        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            // Only the first Room offered is kept. Later calls return false.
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
            throw new InvalidOperationException();
        }

        public override void Execute(GameBoard gameboard)
        {
            gameboard.DestroyRoom(this.Target1, true);
        }

        public override string ToString()
        {
            return string.Format("Destroy {0}", LogicStrings.NameOrDefault(this.Target1));
        }

        #region Neccessary declaration

        public override void SetParameters(string[] parameters)
        {
        }

        #endregion

        #endregion
    }
}
