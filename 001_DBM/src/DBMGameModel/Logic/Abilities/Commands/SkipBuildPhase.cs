/*
 * Ability command with no targets or parameters that sets every player's MaxBuildRoomLimit to 0,
 * but only while the current phase is BuildPhase_a. SetTarget rejects every card, and Undo throws
 * NotSupportedException.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class SkipBuildPhase : BaseCommand
    {
        public SkipBuildPhase(AbilityUnit ability)
            : base(ability)
        {
        }
        public override void SetParameters(string[] parameters)
        {

        }

        public override bool SetTarget(ILogicCard target)
        {
            // Returning false for every card means no target is ever bound.
            return false;
        }

        public override void Clear()
        {
        }
        public override void Undo(GameBoard gameboard)
        {
            throw new System.NotSupportedException();
        }
        public override void Execute(GameBoard gameboard)
        {
            //Set the max build limit to zero for all players.
            if (gameboard.CurrentGamePhase == GameBoard.GamePhases.BuildPhase_a)
            {
                // Outside BuildPhase_a this loop is skipped and Execute changes nothing.
                foreach (var player in gameboard.Players)
                {
                    player.MaxBuildRoomLimit = 0;
                }
            }
        }


        public override string ToString()
        {

            return string.Format("Skip Build Phase");

        }
    }
}
