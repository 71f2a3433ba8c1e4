/*
 * Holds a count parsed from parameters and a fixed description text. It takes no targets, and
 * Execute, Undo and Clear do nothing.
 */
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class ChooseCardToDraw : BaseCommand
    {
        [RequiredParameter]
        public int Number;

        #region Constructors

        public ChooseCardToDraw(AbilityUnit ability)
            : base(ability)
        {
        }
        #endregion

        #region Public Methods

        public override string ToString()
        {
            return string.Format("Choose to draw Spell or Room");
        }

        public override void Undo(GameBoard gameboard)
        {
        }

        public override void Execute(GameBoard gameboard)
        {
        }

        public override void Clear()
        {
        }

        public override void SetParameters(string[] parameters)
        {
            // parameters[0] must be an integer string, otherwise int.Parse throws. No other member
            // here reads Number.
            this.Number = int.Parse(parameters[0]);
        }

        public override bool SetTarget(ILogicCard target)
        {
            return false;
        }

        #endregion
    }
}
