/*
 * Raises one boss's MaxBuildRoomLimit by one on Execute and lowers it by one on Undo, so a matched
 * Execute and Undo leave the limit where it was.
 */
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class BuildExtraRoom : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        #region Constructors

        public BuildExtraRoom(AbilityUnit ability)
            : base(ability)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only the first Boss offered is kept. A later call, or any non-Boss card, returns false.
        /// </summary>
        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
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
            this.Target1.MaxBuildRoomLimit--;
        }

        public override void Execute(GameBoard gameboard)
        {
            this.Target1.MaxBuildRoomLimit++;
        }

        public override string ToString()
        {
            return string.Format("[{0}] Build Extra Room", LogicStrings.NameOrDefault(this.Target1));
        }

        #region Neccessary Declaration

        /// <summary>
        /// Takes no parameters. The empty body satisfies the abstract member.
        /// </summary>
        public override void SetParameters(string[] parameters)
        {
        }

        #endregion

        #endregion
    }
}
