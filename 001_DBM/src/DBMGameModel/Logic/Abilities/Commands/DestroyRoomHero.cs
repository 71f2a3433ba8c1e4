/*
 * Destroys one chosen room through the game board. SetTarget takes the first room offered, and
 * Execute hands it to gameboard.DestroyRoom with true as the second argument. Undo throws, so the
 * command cannot be reversed.
 */
using System;
using DBMGameModel.Info;

namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// Destroy Room [Target1]
    /// </summary>
    public class DestroyRoomHero : BaseCommand
    {
        /// <summary>
        /// Target Choosen Room
        /// </summary>
        [RequiredTarget]
        public Room Target1;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public DestroyRoomHero(AbilityUnit ability)
            : base(ability)
        {

        }

        public override bool SetTarget(ILogicCard target)
        {
            // Despite its name, true here means the room was accepted; a non-room or a second room
            // returns false.
            bool needMoreTargets = false;
            if (target is Room && Target1 == null)
            {
                this.Target1 = target as Room;
                needMoreTargets = true;
            }
            return needMoreTargets;
        }

        public override void Clear()
        {
            Target1 = null;
        }

        public override void Undo(GameBoard gameboard)
        {
            // Throws InvalidOperationException, so any caller that tries to undo the destruction
            // fails at once.
            throw new InvalidOperationException();
        }

        public override void Execute(GameBoard gameboard)
        {
            gameboard.DestroyRoom(this.Target1,true);
            
        }

        public override string ToString()
        {
            return string.Format("Destroyed room for hero {0}", LogicStrings.NameOrDefault(Target1));
        }

        public override void SetParameters(string[] parameters)
        {
            
        }
    }
}
