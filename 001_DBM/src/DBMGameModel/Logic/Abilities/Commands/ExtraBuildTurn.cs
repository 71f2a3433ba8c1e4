/*
 * Grants a boss an extra build turn by adding the boss to the board's PendingExtraBuiltTurns on
 * Execute and removing it on Undo.
 */
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class ExtraBuildTurn : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        #region Constructors

        public ExtraBuildTurn(AbilityUnit ability)
            : base(ability)
        {
        }

        #endregion

        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            // Only the first Boss offered is kept. Later calls return false.
            if (target is Boss && this.Target1 == null)
            {
                this.Target1 = target as Boss;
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
            // Removes the boss that Execute added. The same boss may also have been queued by
            // other commands, such as BuildRoomBy.
            gameboard.PendingExtraBuiltTurns.Remove(this.Target1);
        }

        public override void Execute(GameBoard gameboard)
        {
            gameboard.PendingExtraBuiltTurns.Add(this.Target1);
        }

        public override string ToString()
        {
            return string.Format("[{0}] has an extra build turn", LogicStrings.NameOrDefault(this.Target1));
        }

        #region Necessary declaration

        public override void SetParameters(string[] parameters)
        {
        }

        #endregion
    }
}
