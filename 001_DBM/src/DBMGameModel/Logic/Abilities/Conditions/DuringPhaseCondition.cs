/*
 * Condition that holds while the board is in the build or the adventure part of a turn, with the
 * phase coming from the first text parameter.
 */
using DBMGameModel.Info;
using System;
namespace DBMGameModel.Logic.Abilities.Conditions
{
    public class DuringPhase : BaseCondition
    {
        [RequiredParameter]
        public GamePhases Phase;

        public DuringPhase(AbilityUnit ability) : base(ability)
        {
        }

        public override bool CheckCondition(GameBoard gameboard)
        {
            bool result;
            // Build matches only BuildPhase_a; every other Phase value is treated as the adventure
            // case and matches AdventurePhase_b or AdventurePhase_c.
            if (this.Phase == GamePhases.Build)
            {
                result = (gameboard.CurrentGamePhase == GameBoard.GamePhases.BuildPhase_a);
            }
            else
            {
                result = (gameboard.CurrentGamePhase == GameBoard.GamePhases.AdventurePhase_b || gameboard.CurrentGamePhase == GameBoard.GamePhases.AdventurePhase_c);
            }
            return result;
        }

        public override void Setup(string[] parameters)
        {
            this.Phase = (GamePhases)Enum.Parse(typeof(GamePhases), parameters[0]);
        }

        public override string ToString()
        {
            return string.Format("During [{0}] phase", this.Phase);
        }
    }
}
